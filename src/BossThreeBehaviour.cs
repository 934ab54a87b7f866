/*
 * Drives a boss loop that hides the boss and slides it along a chain of five waypoints, A to E or
 * E to A picked at random, with one spawn per leg through randomSpawner. It then waits for the
 * spawner to finish, reappears at positionC and makes two melee strikes against the player's
 * power. Update restarts the loop whenever behaviourComplete is set, and switches to the death
 * sequence in DoStats once Enemy.health drops below 1. The Enemy component on the same GameObject
 * supplies the player transform and weapon controller, and is disabled during the slide. The loop
 * is started by name so that StopCoroutine with the same string can halt it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BossThreeBehaviour : MonoBehaviour
{
	public RandomSpawn randomSpawner;
	public StatScreen statScreenToEnableAfterDeath;
	public GameObject deathEffect;
	/// <summary>
	/// Five world-space waypoints; each leg snaps to its exact start point, so small per-leg
	/// shortfalls never build up.
	/// </summary>
	public Vector3 positionA = Vector3.zero;
	public Vector3 positionB = Vector3.zero;
	public Vector3 positionC = Vector3.zero;
	public Vector3 positionD = Vector3.zero;
	public Vector3 positionE = Vector3.zero;
	/// <summary>
	/// Power removed from the player by each of the two strikes at the end of a loop.
	/// </summary>
	public int damagePerHit = 10;
	/// <summary>
	/// Local-space offset; TransformDirection turns it into world space so the effect follows the
	/// boss's facing.
	/// </summary>
	public Vector3 deathEffectOffset	= Vector3.up;
	public float deathSpeed				= 0.45f;
	
	private float		timeCount	= 0f;
	private int			random		= 0;
	/// <summary>
	/// True while no loop is running; Update starts a new loop on every frame it sees this set.
	/// </summary>
	private	bool		behaviourComplete;
	private bool		startedStats;
	/// <summary>
	/// Guards each slide leg so Spawn is called at most once per leg.
	/// </summary>
	private bool		spawned;
	private Enemy		enemyScript;
	private SoundRandomiser				soundPlayer;
	
	
	void Awake()
	{
		enemyScript = GetComponent<Enemy>();
		soundPlayer = GetComponent<SoundRandomiser>();
		// All clips share layer 1 so that CrossFade, whose default mode stops other clips on the
		// same layer, replaces whatever was playing instead of blending on top of it.
		animation["slide"].layer		= 1;
		animation["appear"].layer		= 1;
		animation["attack_success"].layer = 1;
		animation["attack_bad"].layer	= 1;
		animation["hide"].layer			= 1;
		animation["death"].layer		= 1;
		animation["idle"].layer			= 1;
		animation["attack_common"].layer= 1;
		animation["hide_static"].layer 	= 1;	
		
		// Needs an Enemy component on the same GameObject; without one this line throws.
		transform.LookAt(enemyScript.playerTransform);
		animation.Play("idle");

	}
	
	
	void Start () 
	{
		// Turns off the player's slash when the fight starts; nothing in this class turns it back
		// on.
		enemyScript.playerWeaponController.canSlash = false;
		StartCoroutine( DoInitialBehaviour() );
	}
	
	/// <summary>
	/// Only raises behaviourComplete, so the first Update after Start launches the main loop.
	/// </summary>
	private IEnumerator DoInitialBehaviour()
	{
		behaviourComplete = true;
		yield return null;
	}
	
	/// <summary>
	/// The first statement runs synchronously inside StartCoroutine, so clearing behaviourComplete
	/// here stops Update from starting a second copy on the next frame.
	/// </summary>
	private IEnumerator DoBossThreeBehaviour()
	{
		behaviourComplete = false;
				
		animation.CrossFade("hide");
		yield return new WaitForSeconds(animation["hide"].length);
		
		// The full hide clip plus one extra second pass before the slide begins.
		yield return new WaitForSeconds(1);
		animation.CrossFade("slide");
		soundPlayer.PlaySFXByID(1);
		// Enemy stays disabled for the whole slide and is enabled again only when the boss
		// reappears.
		enemyScript.enabled = false;
		// Integer Random.Range excludes the upper bound, so this yields 0 (A to E) or 1 (E to A)
		// with equal odds.
		random = Random.Range(0, 2);
		if (random == 0)
		{
			timeCount = 0f;
			spawned = false;
			transform.position = positionA;
			transform.LookAt(positionB);
			animation.CrossFade("slide");
			soundPlayer.PlaySFXByID(1);
			// timeCount grows by real frame time, so each leg lasts about one second; the last
			// Lerp runs with t just under 1, which is why the next leg snaps to its start point.
			while (timeCount < 1)
			{
				transform.position = Vector3.Lerp(positionA, positionB, timeCount);
				
				// Fires on the first frame past the halfway mark; at 60 fps that is around the
				// 31st frame of the leg.
				if (!spawned && timeCount > 0.5f)
				{
					if (randomSpawner != null)
					{
						randomSpawner.Spawn();
					}
					spawned = true;
				}
				
				timeCount += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			
			// The next leg waits for the slide clip to end, so a leg can take longer than one
			// second if the clip is longer.
			while (animation.IsPlaying("slide"))
			{
				yield return new WaitForEndOfFrame();
			}
			
			timeCount = 0f;
			spawned = false;
			transform.position = positionB;
			transform.LookAt(positionC);
			animation.CrossFade("slide");
			soundPlayer.PlaySFXByID(1);
			while (timeCount < 1)
			{
				transform.position = Vector3.Lerp(positionB, positionC, timeCount);
				
				if (!spawned && timeCount > 0.5f)
				{
					if (randomSpawner != null)
					{
						randomSpawner.Spawn();
					}
					spawned = true;
				}
				
				timeCount += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			
			while (animation.IsPlaying("slide"))
			{
				yield return new WaitForEndOfFrame();
			}
			
			timeCount = 0f;
			spawned = false;
			transform.position = positionC;
			transform.LookAt(positionD);
			animation.CrossFade("slide");
			soundPlayer.PlaySFXByID(1);
			while (timeCount < 1)
			{
				transform.position = Vector3.Lerp(positionC, positionD, timeCount);
				
				if (!spawned && timeCount > 0.5f)
				{
					if (randomSpawner != null)
					{
						randomSpawner.Spawn();
					}
					spawned = true;
				}
				
				timeCount += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			
			while (animation.IsPlaying("slide"))
			{
				yield return new WaitForEndOfFrame();
			}
			
			// The final leg has no wait for the slide clip; hide_static is played straight after
			// it.
			timeCount = 0f;
			spawned = false;
			transform.position = positionD;
			transform.LookAt(positionE);
			animation.CrossFade("slide");
			soundPlayer.PlaySFXByID(1);
			while (timeCount < 1)
			{
				transform.position = Vector3.Lerp(positionD, positionE, timeCount);
				
				if (!spawned && timeCount > 0.5f)
				{
					if (randomSpawner != null)
					{
						randomSpawner.Spawn();
					}
					spawned = true;
				}
				
				timeCount += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			// Reverse route: the same four legs walked from E back to A.
			timeCount = 0f;
			spawned = false;
			transform.position = positionE;
			transform.LookAt(positionD);
			animation.CrossFade("slide");
			soundPlayer.PlaySFXByID(1);
			while (timeCount < 1)
			{
				transform.position = Vector3.Lerp(positionE, positionD, timeCount);
				
				if (!spawned && timeCount > 0.5f)
				{
					if (randomSpawner != null)
					{
						randomSpawner.Spawn();
					}
					spawned = true;
				}
				
				timeCount += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			
			while (animation.IsPlaying("slide"))
			{
				yield return new WaitForEndOfFrame();
			}
			
			timeCount = 0f;
			spawned = false;
			transform.position = positionD;
			transform.LookAt(positionC);
			animation.CrossFade("slide");
			soundPlayer.PlaySFXByID(1);
			while (timeCount < 1)
			{
				transform.position = Vector3.Lerp(positionD, positionC, timeCount);
				
				if (!spawned && timeCount > 0.5f)
				{
					if (randomSpawner != null)
					{
						randomSpawner.Spawn();
					}
					spawned = true;
				}
				
				timeCount += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			
			while (animation.IsPlaying("slide"))
			{
				yield return new WaitForEndOfFrame();
			}
			
			timeCount = 0f;
			spawned = false;
			transform.position = positionC;
			transform.LookAt(positionB);
			animation.CrossFade("slide");
			soundPlayer.PlaySFXByID(1);
			while (timeCount < 1)
			{
				transform.position = Vector3.Lerp(positionC, positionB, timeCount);
				
				if (!spawned && timeCount > 0.5f)
				{
					if (randomSpawner != null)
					{
						randomSpawner.Spawn();
					}
					spawned = true;
				}
				
				timeCount += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			
			while (animation.IsPlaying("slide"))
			{
				yield return new WaitForEndOfFrame();
			}
			
			timeCount = 0f;
			spawned = false;
			transform.position = positionB;
			transform.LookAt(positionA);
			animation.CrossFade("slide");
			soundPlayer.PlaySFXByID(1);
			while (timeCount < 1)
			{
				transform.position = Vector3.Lerp(positionB, positionA, timeCount);
				
				if (!spawned && timeCount > 0.5f)
				{
					if (randomSpawner != null)
					{
						randomSpawner.Spawn();
					}
					spawned = true;
				}
				
				timeCount += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}
		
		// hide_static plays even with no spawner; only the wait below is skipped.
		animation.Play("hide_static");
		if (randomSpawner != null)
		{	
			// Keeps the boss hidden until RandomSpawn reports finished; until that flag turns true
			// the loop stays here and Update starts no new one.
			while (!randomSpawner.finished)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		
		// Reappears at the middle waypoint whichever direction the slide took.
		transform.position = positionC;
		transform.LookAt(enemyScript.playerTransform);
		enemyScript.enabled = true;
		animation.CrossFade("appear");
		soundPlayer.PlaySFXByID(2);
		yield return new WaitForSeconds(animation["appear"].length);
		animation.CrossFade("idle");
		yield return new WaitForSeconds(1);
		animation.CrossFade("attack_common");
		yield return new WaitForSeconds(animation["attack_common"].length);
		// The blocking flag is read once, right after the windup clip ends, and chooses between
		// attack_bad and attack_success.
		if (enemyScript.playerWeaponController.blocking)
		{
			animation.CrossFade("attack_bad");
			soundPlayer.PlaySFXByID(0);
			enemyScript.playerWeaponController.AddPower(-damagePerHit);
			yield return new WaitForSeconds(animation["attack_bad"].length);
		}
		else
		{
			animation.CrossFade("attack_success");
			soundPlayer.PlaySFXByID(0);
			enemyScript.playerWeaponController.AddPower(-damagePerHit);
			yield return new WaitForSeconds(animation["attack_success"].length);
		}
		animation.CrossFade("attack_common");
		yield return new WaitForSeconds(animation["attack_common"].length);
		if (enemyScript.playerWeaponController.blocking)
		{
			animation.CrossFade("attack_bad");
			soundPlayer.PlaySFXByID(0);
			enemyScript.playerWeaponController.AddPower(-damagePerHit);
			yield return new WaitForSeconds(animation["attack_bad"].length);
		}
		else
		{
			animation.CrossFade("attack_success");
			soundPlayer.PlaySFXByID(0);
			enemyScript.playerWeaponController.AddPower(-damagePerHit);
			yield return new WaitForSeconds(animation["attack_success"].length);
		}
		
		
		
		// Lets Update start the next loop on a following frame.
		behaviourComplete = true;
		yield return null;
	}
	
	private IEnumerator DoStats()
	{
		if (deathEffect != null)
		{
			// Parented to the boss so the effect moves with the body while the death clip plays.
			GameObject dObject  = Instantiate(deathEffect, transform.position + transform.TransformDirection(deathEffectOffset), transform.rotation) as GameObject;
			dObject.transform.parent  = transform;
		}
		
		yield return new WaitForSeconds(0.25f);

		// Stop together with PlayMode.StopAll clears every layer, so no hide or attack clip keeps
		// blending into the death pose.
		animation.Stop();
		animation["death"].speed = deathSpeed;
		animation.CrossFade("death", 0.3f, PlayMode.StopAll);
		
		yield return new WaitForSeconds(animation["death"].length + 1.0f);
		
		if (statScreenToEnableAfterDeath != null)
		{
			statScreenToEnableAfterDeath.enabled = true;
		}
		
		yield return null;
	}
	
	private void Update()
	{
		// The death branch runs once thanks to startedStats; after it the loop is never restarted,
		// because behaviourComplete is only checked while health is 1 or more.
		if (enemyScript.health < 1)
		{
			if (!startedStats)
			{
				// Find returns null when no object is named GUI, and this call would then throw.
				GameObject.Find("GUI").SetActiveRecursively(false);
				// A coroutine started by name can only be stopped by name, so this string matches
				// the StartCoroutine call below.
				StopCoroutine("DoBossThreeBehaviour");
				StartCoroutine( DoStats() );
				startedStats = true;
			}
		}
		else if (behaviourComplete)
		{
			StartCoroutine("DoBossThreeBehaviour");
		}
	} 
	

}
