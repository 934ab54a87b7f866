/*
 * Runs a boss fight as three coroutines started together in Start. One checks health every frame
 * and starts the attack cycle whenever the previous cycle has finished. When health reaches zero,
 * it runs the death sequence. The attack cycle fires two aimed fireballs, spawns two rounds of
 * three critters, then pauses. The third coroutine heals the boss one point per intact arm after
 * each delay. When an arm object is destroyed, it interrupts the cycle, plays a pipe-loss
 * animation and restarts the cycle, and it stops once both arms are gone.
 */
using UnityEngine;
using System.Collections;

public class BossFourBehaviour : MonoBehaviour 
{
	public Enemy rightArm;
	public Enemy leftArm;
	/// <summary>
	/// Health captured in Awake; regeneration never raises health above this value.
	/// </summary>
	private int maxHealth;
	
	public GameObject fireballPrefab;
	public Vector3 fireballShootingPoint = Vector3.zero;
	
	public RandomSpawn randomSpawner;
	
	public StatScreen statScreenToEnableAfterDeath;
	public GameObject deathEffect;
	
	public float armHealthRegenerationDelay = 1.0f;
	public Vector3 deathEffectOffset = Vector3.up;
	
	private GameObject newProjectile;
	private Projectile newProjectileScript;
	public float deathSpeed = 0.45f;
	
	private bool behaviourComplete;
	private bool rightArmBroken;
	private bool leftArmBroken;
	
	private Enemy enemyScript;
	private SoundRandomiser soundPlayer;
	
	void Awake()
	{
		enemyScript = GetComponent<Enemy>();
		soundPlayer = GetComponent<SoundRandomiser>();
		
		maxHealth = enemyScript.health;
		
		// All boss clips share layer 1, so each CrossFade blends out whichever boss clip was
		// playing.
		animation[ "idle" ].layer = 1;
		animation[ "charge_shot" ].layer = 1;
		animation[ "generate_critter" ].layer = 1;
		animation[ "lost_right_pipe" ].layer = 1;
		animation[ "lost_left_pipe" ].layer = 1;
		animation[ "death" ].layer = 1;
		
		animation.Play("idle");
	}
	
	void Start () 
	{
		// Disables the player's slash for this fight.
		enemyScript.playerWeaponController.canSlash = false;
		StartCoroutine( RegenerateHealth() );
		StartCoroutine( DoInitialBehaviour() );
		StartCoroutine( DoMonitorHealth() );
	}
	
	IEnumerator DoMonitorHealth()
	{
		// Checked once per frame; health of 0 or below ends the loop and starts the death
		// sequence.
		while( enemyScript.health > 0 )
		{
			if( behaviourComplete )
			{
				// Started by name so the name-based StopCoroutine calls can end it. The cycle
				// clears behaviourComplete on its first step, so only one instance starts per
				// finished cycle.
				StartCoroutine( "DoBossFourBehaviour" );
			}
			yield return new WaitForEndOfFrame();
		}
		
		StopCoroutine( "DoBossFourBehaviour" );
		GameObject.Find( "GUI" ).SetActiveRecursively( false );
		randomSpawner.DestroyAllSpawns();
		StartCoroutine( DoStats() );
		yield return null;
	}
	
	IEnumerator DoInitialBehaviour()
	{
		behaviourComplete = true;
		yield return null;
	}
	
	IEnumerator DoBossFourBehaviour()
	{
		// Cleared at once so the monitor loop does not start a second cycle on the next frame.
		behaviourComplete = false;
		
		animation.CrossFade("charge_shot");
		yield return new WaitForSeconds(2.2f);
		newProjectile = Instantiate( fireballPrefab, transform.TransformPoint( fireballShootingPoint ), Quaternion.identity ) as GameObject;
		newProjectileScript = newProjectile.GetComponent<Projectile>();
		newProjectileScript.source = ProjectileSource.EnemyProjectile;
		// Copies the player's face position at spawn time as the fireball's target.
		newProjectileScript.targetPoint = enemyScript.playerFaceTransform.position;
		
		while( animation.IsPlaying( "charge_shot" ) )
		{
			yield return new WaitForEndOfFrame();	
		}
		
		animation.CrossFade("charge_shot");
		yield return new WaitForSeconds(2.2f);
		newProjectile = Instantiate( fireballPrefab, transform.TransformPoint( fireballShootingPoint ), Quaternion.identity ) as GameObject;
		newProjectileScript = newProjectile.GetComponent<Projectile>();
		newProjectileScript.source = ProjectileSource.EnemyProjectile;
		newProjectileScript.targetPoint = enemyScript.playerFaceTransform.position;
		
		while( animation.IsPlaying( "charge_shot" ) )
		{
			yield return new WaitForEndOfFrame();	
		}
		
		animation.CrossFade("generate_critter");
		soundPlayer.PlaySFXByID(0);
		// Spawns follow at gaps of 1.35, 1.45 and 1.65 s, so the third appears 4.45 s after the
		// crossfade.
		yield return new WaitForSeconds(1.35f);
		randomSpawner.SpawnAtPoint(0,1);
		soundPlayer.PlaySFXByID(0);
		yield return new WaitForSeconds(1.45f);
		randomSpawner.SpawnAtPoint(0,2);
		soundPlayer.PlaySFXByID(0);
		yield return new WaitForSeconds(1.65f);
		randomSpawner.SpawnAtPoint(0,3);
		
		while( animation.IsPlaying( "generate_critter" ) )
		{
			yield return new WaitForEndOfFrame();	
		}
		
		animation.CrossFade("generate_critter");
		soundPlayer.PlaySFXByID(0);
		yield return new WaitForSeconds(1.35f);
		randomSpawner.SpawnAtPoint(0,1);
		soundPlayer.PlaySFXByID(0);
		yield return new WaitForSeconds(1.45f);
		randomSpawner.SpawnAtPoint(0,2);
		soundPlayer.PlaySFXByID(0);
		yield return new WaitForSeconds(1.65f);
		randomSpawner.SpawnAtPoint(0,3);
		
		while( animation.IsPlaying( "generate_critter" ) )
		{
			yield return new WaitForEndOfFrame();	
		}
		
		// One second of rest before the cycle is marked done and the monitor starts it again.
		yield return new WaitForSeconds(1.0f);
		behaviourComplete = true;
		yield return null;
	}
	
	IEnumerator RegenerateHealth()
	{
		// Each pass heals one point per intact arm. With both arms it gains 2 health every
		// armHealthRegenerationDelay seconds, capped at maxHealth.
		while( true )
		{
			if( !rightArmBroken )
			{
				if( rightArm != null )
				{
					if( enemyScript.health < maxHealth )
					{
						enemyScript.health += 1;	
					}
				}
				else
				{
					// A destroyed arm compares equal to null in Unity, which is how the break is
					// detected; the flag lets this branch run once per arm.
					rightArmBroken = true;
					
					StopCoroutine( "DoBossFourBehaviour" );
					// Kept false during the pipe animation so the monitor cannot restart the cycle
					// early; the cycle is restarted here instead.
					behaviourComplete = false;
					
					animation.CrossFade("lost_left_pipe");
					yield return new WaitForSeconds(animation[ "lost_left_pipe" ].length);
					StartCoroutine( "DoBossFourBehaviour" );
				}
			}
			
			if( !leftArmBroken )
			{
				if( leftArm != null )
				{
					if( enemyScript.health < maxHealth )
					{
						enemyScript.health += 1;	
					}
				}
				else
				{
					leftArmBroken = true;
					
					StopCoroutine( "DoBossFourBehaviour" );
					behaviourComplete = false;
					
					animation.CrossFade("lost_right_pipe");
					yield return new WaitForSeconds(animation[ "lost_right_pipe" ].length);
					StartCoroutine( "DoBossFourBehaviour" );
				}
			}
			
			// With both arms gone the loop exits and health no longer regenerates.
			if( rightArmBroken && leftArmBroken )
			{
				break;
			}
			
			yield return new WaitForSeconds(armHealthRegenerationDelay);
		}

		yield return null;
	}
	
	IEnumerator DoStats()
	{
		if( deathEffect != null )
		{
			GameObject dObject = Instantiate( deathEffect, transform.position + transform.TransformDirection( deathEffectOffset ), transform.rotation ) as GameObject;
			// Parented so the effect follows the boss during the death animation.
			dObject.transform.parent = transform;
		}
		
		yield return new WaitForSeconds(0.25f);
		
		animation.Stop();
		animation[ "death" ].speed = deathSpeed;
		// Blends into death over 0.3 s and stops every other clip.
		animation.CrossFade( "death",0.3f, PlayMode.StopAll );
		
		yield return new WaitForSeconds(animation[ "death" ].length);
		
		if( statScreenToEnableAfterDeath != null )
		{
			statScreenToEnableAfterDeath.enabled = true;
		}
		yield return null;
	}
}
