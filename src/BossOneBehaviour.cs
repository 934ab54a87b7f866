/*
 * Drives a melee boss. Update starts the attack cycle whenever the previous one has finished. Once
 * health drops below 1, it stops the cycle and runs the death sequence a single time. Each cycle
 * turns to face the player, holds a block pose, opens, attacks twice and returns to block, waiting
 * on clip lengths between steps.
 */
using UnityEngine;
using System.Collections;

public class BossOneBehaviour : MonoBehaviour 
{
	private Enemy enemyScript;
	private SoundRandomiser soundPlayer;
	public int damagePerHit = 10;
	
	private bool behaviourComplete;
	private bool startedStats;
	public float pauseBeforeAttackingAfterBlock = 2.0f;
	public Vector3 deathEffectOffset = Vector3.up;
	public float deathSpeed = 0.45f;
	public StatScreen statScreenToEnableAfterDeath;
	
	public GameObject deathEffect;
	
	void Awake()
	{
		enemyScript = GetComponent<Enemy>();
		soundPlayer = GetComponent<SoundRandomiser>();
		
		animation[ "idle_block" ].layer = 1;
		animation[ "open_block" ].layer = 1;
		animation[ "idle_open" ].layer = 1;
		animation[ "back_to_block" ].layer = 1;
		animation[ "attack_to_Pose" ].layer = 1;
		animation[ "attack_successfull" ].layer = 1;
		animation[ "attack_unsuccessfull" ].layer = 1;	
		animation[ "death" ].layer = 1;
		
		// Faces the player before the first cycle begins.
		transform.LookAt( enemyScript.playerTransform );
		animation.Play("idle_open");
	}
	
	void Start()
	{
		// Set true so the first Update starts the first cycle.
		behaviourComplete = true;
	}
	
	void Update()
	{
		if( enemyScript.health < 1 )
		{
			// Guards the death sequence so it starts only on the first frame that health is below
			// 1.
			if( !startedStats )
			{
				GameObject.Find( "GUI" ).SetActiveRecursively( false );
				StopCoroutine( "DoBossOneBehaviour" );
				StartCoroutine( DoStats() );
				startedStats = true;
			}
		}
		else
		{
			if( behaviourComplete )
			{
				StartCoroutine( "DoBossOneBehaviour" );
			}			
		}
	}
	
	IEnumerator DoBossOneBehaviour()
	{
		// Cleared immediately so Update, which runs every frame, cannot start another cycle while
		// this one waits.
		behaviourComplete = false;
		
		transform.LookAt( enemyScript.playerTransform );
		
		animation.CrossFade("idle_block");
		soundPlayer.PlaySFXByID(1);
		
		yield return new WaitForSeconds( pauseBeforeAttackingAfterBlock );
		
		animation.CrossFade("open_block");
		yield return new WaitForSeconds(animation["open_block"].length);
		
		animation.CrossFade("attack_to_Pose");
		soundPlayer.PlaySFXByID(0);
		yield return new WaitForSeconds(animation["attack_to_Pose"].length);
		
		// Blocking is read once the wind-up wait ends. It only picks the failed or successful
		// attack animation, since both branches take damagePerHit from the player's power.
		if( enemyScript.playerWeaponController.blocking )
		{
			animation.CrossFade("attack_unsuccessfull");
			enemyScript.playerWeaponController.AddPower(-damagePerHit);
			yield return new WaitForSeconds(animation["attack_unsuccessfull"].length);
		}
		else
		{
			animation.CrossFade("attack_successfull");
			enemyScript.playerWeaponController.AddPower(-damagePerHit);
			yield return new WaitForSeconds(animation["attack_successfull"].length);
		}
		
		animation.CrossFade("attack_to_Pose");
		soundPlayer.PlaySFXByID(0);
		yield return new WaitForSeconds(animation["attack_to_Pose"].length);
		
		if( enemyScript.playerWeaponController.blocking )
		{
			animation.CrossFade("attack_unsuccessfull");
			enemyScript.playerWeaponController.AddPower(-damagePerHit);
			yield return new WaitForSeconds(animation["attack_unsuccessfull"].length);
		}
		else
		{
			animation.CrossFade("attack_successfull");
			enemyScript.playerWeaponController.AddPower(-damagePerHit);
			yield return new WaitForSeconds(animation["attack_successfull"].length);
		}
		
		animation.CrossFade("back_to_block");
		soundPlayer.PlaySFXByID(1);
		yield return new WaitForSeconds(animation["back_to_block"].length);
		
		behaviourComplete = true;
		yield return null;
	}
	
	IEnumerator DoStats()
	{
		if( deathEffect != null )
		{
			GameObject dObject = Instantiate( deathEffect, transform.position + transform.TransformDirection( deathEffectOffset ), transform.rotation ) as GameObject;
			dObject.transform.parent = transform;
		}
		
		yield return new WaitForSeconds(0.15f);
		
		animation[ "death" ].speed = deathSpeed;
		animation.CrossFade("death");
		
		// Waits 0.3 s less than the clip's length before showing stats, for example 1.7 s for a 2
		// s clip.
		yield return new WaitForSeconds( (animation[ "death" ].length)-0.3f );
		
		if( statScreenToEnableAfterDeath != null )
		{
			statScreenToEnableAfterDeath.enabled = true;
		}
		yield return null;
	}
}
