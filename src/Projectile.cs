/*
 * Flies a shot either straight along its facing or as a gravity arc toward targetPoint, and
 * decides what each collision means by the shot's source. A shot passes through shots and
 * characters of its own side. A player shot that damages an enemy or shoots down an enemy shot
 * registers a hit, while one that strikes anything else or expires registers a miss. The hit flag
 * links OnCollisionEnter to OnDestroy so each player shot is counted once.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (Rigidbody))]
public class Projectile : MonoBehaviour
{
	public bool arced;
	public bool arcedFacePlayer;
	public float travelSpeed = 20f;
	public int damageAmount = 1;
	public ProjectileSource source;
	public float timeToLiveInSeconds = 3f;
	public GameObject afterEffect;
	[System.NonSerialized]
	public Vector3 targetPoint = Vector3.zero;
	[System.NonSerialized]
	public WeaponController weaponControllerReference;
	private bool hit;
	
	private void Start()
	{
		transform.LookAt(targetPoint);
		
		if(arced)
		{
			rigidbody.useGravity = true;
			// The launch velocity is the offset to the target scaled by travelSpeed, plus a small
			// lift that shrinks as speed grows: at travelSpeed 20 the lift is 0.25 upward.
			rigidbody.velocity = ((targetPoint - transform.position)*travelSpeed) + (new Vector3(0, 5f, 0) * (1f/travelSpeed));
		}
		else
		{
			rigidbody.useGravity = false;
			targetPoint = Vector3.forward*travelSpeed;
		}
		
		Destroy(gameObject, timeToLiveInSeconds);
		StartCoroutine(DoMovement());
	}    
	
	IEnumerator DoMovement()
	{
		while(true)
		{
			if(!arced)
			{
				// Translate works in local space, so the shot moves travelSpeed units per second
				// along its own forward axis.
				transform.Translate(targetPoint * Time.deltaTime);
			}
			else if(arcedFacePlayer)
			{
				transform.LookAt(targetPoint);
			}
			
			yield return new WaitForFixedUpdate();
		}
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		if(collision.gameObject.tag == "Enemy")
		{
			if(source == ProjectileSource.EnemyProjectile)
			{
				// From here on the two colliders no longer collide, so friendly shots keep flying.
				if(collision.contacts[0].thisCollider.enabled && collision.contacts[0].otherCollider.enabled)
					Physics.IgnoreCollision(collision.contacts[0].thisCollider, collision.contacts[0].otherCollider);
			}
			else
			{
				if(afterEffect != null)
				{
					Instantiate(afterEffect, collision.contacts[0].point - transform.forward*0.3f, transform.rotation);
				}
				
				Enemy enemy = collision.gameObject.GetComponent<Enemy>();
				
				// The lookup falls back from the struck object to its parent, and then to a
				// BossTarget that points at the enemy.
				if(enemy == null)
				{
					enemy = collision.gameObject.transform.parent.GetComponent<Enemy>();
					
					if(enemy == null)
					{
						enemy = collision.gameObject.GetComponent<BossTarget>().enemyReference;
					}
				}
	
				enemy.HitDamage(damageAmount);

				weaponControllerReference.RegisterHit();
				
				hit = true;
				
				Destroy(gameObject);
			}
		}
		else if(collision.gameObject.tag == "Player")
		{
			if(source == ProjectileSource.PlayerProjectile)
			{
				if(collision.contacts[0].thisCollider.enabled && collision.contacts[0].otherCollider.enabled)
					Physics.IgnoreCollision(collision.contacts[0].thisCollider, collision.contacts[0].otherCollider);
			}
			else
			{
				weaponControllerReference = GameObject.FindWithTag("Player").GetComponent<WeaponController>();
				
				// Damage from an enemy shot is taken out of the player's power.
				weaponControllerReference.AddPower(-damageAmount);
				
				if(arced && afterEffect != null)
				{
					Instantiate(afterEffect, collision.contacts[0].point - transform.forward*0.3f, Quaternion.LookRotation(collision.contacts[0].normal));
				}
								
				Destroy(gameObject);
			}
		}
		else
		{
			Projectile hitProjectile = collision.gameObject.GetComponent<Projectile>();
			
			if(hitProjectile != null)
			{
				if(hitProjectile.source == source)
				{
					if(collision.contacts[0].thisCollider.enabled && collision.contacts[0].otherCollider.enabled)
						Physics.IgnoreCollision(collision.contacts[0].thisCollider, collision.contacts[0].otherCollider);
				}
				else
				{
					// Shooting down an enemy projectile counts as a hit; hit is set so that
					// OnDestroy does not also record a miss.
					if(source == ProjectileSource.PlayerProjectile)
						weaponControllerReference.RegisterHit();
					
					hit = true;
					
					if(arced && afterEffect != null)
					{
						Instantiate(afterEffect, collision.contacts[0].point - transform.forward*0.3f, Camera.main.transform.rotation);
					}
									
					Destroy(gameObject);
				}
			}
			else
			{
				if(afterEffect != null)
				{
					Instantiate(afterEffect, collision.contacts[0].point - transform.forward*0.3f, transform.rotation);
				}
				
				// Only player shots track accuracy; hit is still set so OnDestroy does not count
				// the miss a second time.
				if(source == ProjectileSource.PlayerProjectile)
				{
					weaponControllerReference.RegisterMiss();
				}

				hit = true;
				
				Destroy(gameObject);
			}
		}
	}
	
	void OnDestroy()
	{
		// This catches shots that expired through the timed Destroy in Start without striking
		// anything.
		if(!hit && source == ProjectileSource.PlayerProjectile)
		{
			weaponControllerReference.RegisterMiss();
		}
	}
}
