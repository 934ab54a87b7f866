/*
 * Runs a flying boss loop: it rises from initialPosition to a random hover point, fires four
 * rockets a second apart and drifts to flyoverPosition. It then sweeps between the two flyby
 * points in a random direction while a burst of rockets fires and randomSpawner spawns once. After
 * waiting for the spawner to finish, it sets behaviourComplete so that Update restarts the loop.
 * When Enemy.health drops below 1, Update stops the loop and any running burst, both started by
 * name. DoStats then turns the boss toward deathPosition and flies it there before enabling the
 * stat screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BossTwoBehaviour : MonoBehaviour
{
	public GameObject rocketWeaponPrefab;
	public Vector3 initialPosition			= Vector3.zero;
	public float hoverHeight				= 30;
	public float hoverLeftRightLimit		= 40;
	public float flightSpeed				= 1;
	public RandomSpawn randomSpawner;
	
	public float flyoverSpeed				= 1;
	public Vector3 flyoverPosition			= Vector3.zero;
	
	public float flybySpeed					= 2;
	public Vector3 flybyRightPosition		= Vector3.zero;
	public Vector3 flybyLeftPosition		= Vector3.zero;
	public int numberOfFlybyRockets 		= 4;
	public Vector3 rocketFiringPositionA	= Vector3.zero;
	public Vector3 rocketFiringPositionB	= Vector3.zero;
	
	public Vector3 deathPosition			= Vector3.zero;
	public StatScreen statScreenToEnableAfterDeath;
	public GameObject deathEffect;
	
	/// <summary>
	/// Recomputed at the start of every loop, so a value set from outside is overwritten.
	/// </summary>
	[System.NonSerialized]
	public Vector3 hoverPosition			= Vector3.zero;
	
	private float		timeCount	= 0f;
	private int			random		= 0;
	private	bool		behaviourComplete;
	private bool		startedStats;
	private bool		spawned;
	/// <summary>
	/// Set on the first line of ShootRockets and cleared after the sweep; it keeps the sweep from
	/// starting more than one burst.
	/// </summary>
	private bool		shootingRockets;
	private Enemy		enemyScript;
	
	private GameObject	newProjectile;
	private Projectile	newProjectileScript;
	private SoundRandomiser				soundPlayer;
	
	
	void Awake()
	{
		enemyScript = GetComponent<Enemy>();
		soundPlayer = GetComponent<SoundRandomiser>();
		
		// Needs an AudioSource on this GameObject; its volume is set once here from the stored SFX
		// setting.
		GetComponent<AudioSource>().volume = PersistentGameData.sfxVolume;
		
		animation["idle"].layer		= 1;
		
		transform.LookAt(enemyScript.playerTransform);
		animation.Play("idle");
		// Position is set after LookAt, so the first facing is taken from where the object was
		// placed in the scene.
		transform.position 			= initialPosition;
	}
	
	
	void Start () 
	{
		StartCoroutine( DoInitialBehaviour() );

	}
	
	/// <summary>
	/// TransformPoint turns the local firing offset into world space, so the muzzle moves and turns
	/// with the boss; the target is the player's face position taken at the moment of firing.
	/// </summary>
	private void ShootRocketA()
	{
		soundPlayer.PlaySFXByID(0);
		newProjectile	= Instantiate(rocketWeaponPrefab, transform.TransformPoint(rocketFiringPositionA), Quaternion.identity) as GameObject;
		newProjectileScript = newProjectile.GetComponent<Projectile>();
		newProjectileScript.source = ProjectileSource.EnemyProjectile;
		newProjectileScript.targetPoint = enemyScript.playerFaceTransform.position;
	}
	
	private void ShootRocketB()
	{
		soundPlayer.PlaySFXByID(0);
		newProjectile	= Instantiate(rocketWeaponPrefab, transform.TransformPoint(rocketFiringPositionB), Quaternion.identity) as GameObject;
		newProjectileScript = newProjectile.GetComponent<Projectile>();
		newProjectileScript.source = ProjectileSource.EnemyProjectile;
		newProjectileScript.targetPoint = enemyScript.playerFaceTransform.position;
	}
	
	/// <summary>
	/// Only raises behaviourComplete so the first Update launches the main loop.
	/// </summary>
	private IEnumerator DoInitialBehaviour()
	{
		behaviourComplete = true;
		yield return null;
	}

	private IEnumerator DoBossTwoBehaviour()
	{
		behaviourComplete = false;
		
		// The offset runs along world Z within plus or minus hoverLeftRightLimit, plus hoverHeight
		// upward; with the defaults 40 and 30 one result is initialPosition + (0, 30, -12.5).
		hoverPosition = initialPosition + (Vector3.forward * Random.Range(-hoverLeftRightLimit, hoverLeftRightLimit)) + new Vector3(0, hoverHeight, 0);
		// Each loop snaps back to initialPosition before rising, wherever the last sweep left the
		// boss.
		transform.position = initialPosition;
		while (Vector3.Distance(transform.position, hoverPosition) > 0.5f)
		{
			// Moves a fixed fraction of the remaining distance each frame, so the climb slows near
			// the target; at 60 fps and flightSpeed 1 that is about 1.7 percent per frame, and it
			// stops within 0.5 units.
			transform.position = Vector3.Lerp(transform.position, hoverPosition, Time.deltaTime * flightSpeed);
			transform.LookAt(enemyScript.playerTransform);
			yield return new WaitForEndOfFrame();
		}
		
		// Always four rockets here; numberOfFlybyRockets affects only the flyby burst.
		for (int i = 0; i < 4; i++)
		{
			random = Random.Range(0, 2);
			if (random == 0)
			{
				ShootRocketA();
			}
			else
			{
				ShootRocketB();
			}
			yield return new WaitForSeconds(1);
		}
		
		// Same easing as the climb, but it stops within 3 units and does not snap, so the boss
		// pauses slightly short of flyoverPosition.
		while (Vector3.Distance(transform.position, flyoverPosition) > 3)
		{
			transform.position = Vector3.Lerp(transform.position, flyoverPosition, Time.deltaTime * flyoverSpeed);
			yield return new WaitForEndOfFrame();
		}
		
		
		yield return new WaitForSeconds(1);
		// 0 sweeps left to right, 1 right to left.
		random = Random.Range(0, 2);
		if (random == 0)
		{
			transform.position = flybyLeftPosition;
			transform.LookAt(enemyScript.playerTransform);
			timeCount = 0f;
			while (timeCount < 1)
			{
				transform.position = Vector3.Lerp(flybyLeftPosition, flybyRightPosition, timeCount);
				transform.LookAt(enemyScript.playerTransform);
				
				// ShootRockets sets shootingRockets before its first yield, so this condition
				// starts only one burst per sweep.
				if (timeCount > 0.35f && !shootingRockets)
				{
					StartCoroutine("ShootRockets");
				}
				
				if (!spawned && timeCount > 0.5f)
				{
					if (randomSpawner != null)
					{
						randomSpawner.Spawn();
					}
					spawned = true;
				}
				
				// The sweep lasts 1 / flybySpeed seconds; at 2 it takes half a second.
				timeCount += Time.deltaTime * flybySpeed;
				yield return new WaitForEndOfFrame();
			}
			// The burst is timed to end inside the sweep: it starts past 0.35 and its waits add up
			// to 0.3 / flybySpeed seconds, less than the remaining 0.65 / flybySpeed.
			shootingRockets = false;
		}
		else
		{
			transform.position = flybyRightPosition;
			transform.LookAt(enemyScript.playerTransform);
			timeCount = 0f;
			while (timeCount < 1)
			{
				transform.position = Vector3.Lerp(flybyRightPosition, flybyLeftPosition, timeCount);
				transform.LookAt(enemyScript.playerTransform);
				
				if (timeCount > 0.35f && !shootingRockets)
				{
					StartCoroutine("ShootRockets");
				}
				if (!spawned && timeCount > 0.5f)
				{
					if (randomSpawner != null)
					{
						randomSpawner.Spawn();
					}
					spawned = true;
				}
				
				timeCount += Time.deltaTime * flybySpeed;
				yield return new WaitForEndOfFrame();
			}
			shootingRockets = false;
		}
		yield return new WaitForSeconds(1);
		
		if (randomSpawner != null)
		{	
			while (!randomSpawner.finished)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		// Reset here rather than at the start of the loop, so the next sweep can spawn again.
		spawned = false;
		behaviourComplete = true;
		yield return null;
	}
	
	/// <summary>
	/// Spreads numberOfFlybyRockets shots over 0.3 / flybySpeed seconds; with 4 rockets and
	/// flybySpeed 2 each gap is 0.0375 s, and in practice every gap lasts at least one frame.
	/// </summary>
	private IEnumerator ShootRockets()
	{
		shootingRockets = true;
		for (int i = 0; i < numberOfFlybyRockets; i++)
		{
			random = Random.Range(0, 2);
			if (random == 0)
			{
				ShootRocketA();
			}
			else
			{
				ShootRocketB();
			}
			yield return new WaitForSeconds(0.3f / flybySpeed/ numberOfFlybyRockets);
		}
		yield return null;
	}
	
	private IEnumerator DoStats()
	{
		if (deathEffect != null)
		{
			// The effect object is switched on rather than created, so it has to exist already.
			deathEffect.SetActiveRecursively(true);
		}
		
		yield return new WaitForSeconds(1.5f);
		
		float timeCount = 0f;
		// Keeps only the yaw toward deathPosition, so the boss turns level without pitching.
		Quaternion lookRotation = Quaternion.Euler(0,Quaternion.LookRotation(deathPosition - transform.position).eulerAngles.y, 0);
		Quaternion currentRotation = transform.rotation;
		// Both the turn and the move take about two seconds, because timeCount advances at half
		// real time.
		while (timeCount < 1)
		{
			transform.rotation = Quaternion.Lerp(currentRotation, lookRotation, timeCount);
			yield return new WaitForEndOfFrame();
			timeCount += Time.deltaTime * 0.5f;
		}
		
		timeCount = 0f;
		Vector3 currentPosition = transform.position;
		while (timeCount < 1)
		{
			transform.position = Vector3.Lerp(currentPosition, deathPosition, timeCount);
			yield return new WaitForEndOfFrame();
			timeCount += Time.deltaTime * 0.5f;
		}
		
		
		if (statScreenToEnableAfterDeath != null)
		{
			statScreenToEnableAfterDeath.enabled = true;
		}
		
		yield return null;
	}
	
	private void Update()
	{		
		if (enemyScript.health < 1)
		{
			if (!startedStats)
			{
				GameObject.Find("GUI").SetActiveRecursively(false);
				StopCoroutine("DoBossTwoBehaviour");
				// A burst may still be firing at death; it is stopped too, so no rockets fire
				// afterwards.
				if (shootingRockets)
				{
					StopCoroutine("ShootRockets");
				}
				StartCoroutine( DoStats() );
				startedStats = true;
			}
		}
		else if (behaviourComplete)
		{
			StartCoroutine("DoBossTwoBehaviour");
		}
	} 
}
