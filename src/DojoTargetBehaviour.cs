/*
 * Controls a practice target that starts lying flat and may slide in from an offset before it pops
 * up. It may throw an attached watermelon at the player, and then either stands still or shuttles
 * between its start point and movementDirection. The Enemy component stays disabled until the
 * popup sequence ends. Update reacts to health dropping below 1 by stopping movement and playing
 * the hit clip once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DojoTargetBehaviour : MonoBehaviour
{
	public bool move						= false;
	public float delayBeforeMovement		= 0.5f;
	public float movementSpeed				= 3;
	public Vector3 movementDirection 		= new Vector3(8.5f, 0, 0);
	public bool preFireMovement;
	public float preFireMovementSpeed		= 0.3f;
	public Vector3 preFireVector			= new Vector3(-1f, 0, 0);
	public GameObject watermelonToThrow;
	
	private Vector3		originalPosition;
	private Vector3		destinationPosition;
	private float		timeCount;
	private bool		hit;
	private Enemy		enemyScript;
	
	
	void Awake()
	{
		enemyScript = GetComponent<Enemy>();
		
		animation["idle"].layer = 1;
		animation["popup"].layer = 1;
		animation["hit"].layer = 1;
		animation["flat"].layer = 1;
		animation.Play("flat");
		
		enemyScript.enabled = false;
		originalPosition = transform.position;
		// movementDirection is local, so the travel axis follows the target's facing.
		destinationPosition = transform.position + transform.TransformDirection(movementDirection);
		
		// Overwrites the local offset with a world position; from here on preFireVector is a
		// point, not a direction.
		preFireVector = transform.position + transform.TransformDirection(preFireVector);
		if (preFireMovement)
		{
			transform.position = preFireVector;
		}
	}
	
	/// <summary>
	/// Runs as a coroutine; the slide-in takes 1 / preFireMovementSpeed seconds, about 3.3 s at the
	/// default 0.3.
	/// </summary>
	IEnumerator Start () 
	{	
		if (preFireMovement)
		{
			timeCount = 0f;
			while (timeCount < 1)
			{
				yield return new WaitForEndOfFrame();
				transform.position = Vector3.Lerp(preFireVector, originalPosition, timeCount);
				
				timeCount += Time.deltaTime * preFireMovementSpeed;
			}
			timeCount = 1;
		}
		animation.Play("popup");
		
		if (watermelonToThrow != null)
		{
			// Releases the melon half a second before the popup clip ends; with the 0.5 s wait
			// after the throw, the total matches the clip length.
			yield return new WaitForSeconds(animation["popup"].length - 0.5f);
			watermelonToThrow.transform.parent = null;
			watermelonToThrow.collider.enabled = true;
			watermelonToThrow.GetComponent<ObjectSpin>().enabled = true;
			Projectile projectileScript = watermelonToThrow.GetComponent<Projectile>();
			projectileScript.source = ProjectileSource.EnemyProjectile;
			projectileScript.targetPoint = enemyScript.playerFaceTransform.position;
			projectileScript.enabled = true;
			SoundEffectPlayerSource.reference.PlaySoundEffect(7);
			yield return new WaitForSeconds(0.5f);
		}
		else
		{
			yield return new WaitForSeconds(animation["popup"].length);
		}
			
		if (move)
		{
			// Started by name so Update can stop it with the same string.
			StartCoroutine("DoMovement");
		}
		enemyScript.enabled = true;
	}
	
	/// <summary>
	/// Moves back and forth forever: each leg lasts 1 / movementSpeed seconds (about 0.33 s at 3),
	/// with a 0.1 s pause at both ends.
	/// </summary>
	private IEnumerator DoMovement()
	{
		while(true)
		{
			timeCount = 0f;
			while (timeCount < 1)
			{
				yield return new WaitForEndOfFrame();
				transform.position = Vector3.Lerp(originalPosition, destinationPosition, timeCount);
				
				timeCount += Time.deltaTime * movementSpeed;
			}
			timeCount = 1;
			yield return new WaitForSeconds(0.1f);
			while (timeCount > 0)
			{
				yield return new WaitForEndOfFrame();
				transform.position = Vector3.Lerp(originalPosition, destinationPosition, timeCount);
				timeCount -= Time.deltaTime * movementSpeed;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	private void Update()
	{
		// hit keeps the clip from restarting on later frames.
		if (enemyScript.health < 1 && !hit)
		{
			StopCoroutine("DoMovement");
			animation.Play("hit");
			hit = true;
		}
	} 
}
