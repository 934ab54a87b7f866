/*
 * Moves a dragonfly through a set number of random hops around its spawn point, then sends it
 * straight at the player's face. DoTheDragonfly performs the hops and then sets behaviourComplete.
 * DoMonitorHealth runs alongside it from Start and charges only after that flag is set. On contact
 * it damages the player and destroys itself, and it also destroys the dragonfly as soon as health
 * reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DragonflyBehaviour : MonoBehaviour
{
	public AnimationCurve flyingSpeed;
	public Vector3 flyingVariation			= new Vector3(2, 2, 2);
	public int flyingCycles					= 2;
	public float pauseBetweenFlyingCycles	= 1;
	public float flyTowardPlayerSpeed		= 2;
	public int damageWhenHittingPlayer		= 5;
	
	private bool		behaviourComplete;
	private float		flyingDuration;
	private float		timeCount;
	private Vector3		originalPosition;
	private Vector3		destinationPosition;
	private Vector3		sourcePosition;
	private Enemy		enemyScript;
	


	void Start()
	{
		enemyScript = GetComponent<Enemy>();
		animation["Fly"].layer = 1;
		animation["Fly"].speed = 1.75f;
		transform.LookAt(enemyScript.playerTransform);
		animation.Play("Fly");
		// Indexing the last key needs at least one key; its time sets how long each hop lasts.
		flyingDuration = flyingSpeed[flyingSpeed.length - 1].time;
		originalPosition = transform.position;
		StartCoroutine( DoTheDragonfly() );
		StartCoroutine(DoMonitorHealth());
	}
	
	private IEnumerator DoMonitorHealth()
	{
		while (enemyScript.health > 0)
		{
			if (behaviourComplete)
			{
				transform.LookAt(enemyScript.playerFaceTransform);
				// Translate works in local space by default, so after LookAt this moves straight
				// at the face.
				transform.Translate(Vector3.forward * flyTowardPlayerSpeed * Time.deltaTime);
				if (Vector3.Distance(transform.position, enemyScript.playerFaceTransform.position) < 1)
				{
					enemyScript.playerWeaponController.AddPower(-damageWhenHittingPlayer);
					Destroy(gameObject);
				}
			}
			yield return new WaitForEndOfFrame();
		}
		Destroy(gameObject);
		yield return null;
	}
	
	private IEnumerator DoTheDragonfly()
	{
		behaviourComplete = false;
		for (int i = 0; i < flyingCycles; i++)
		{
			sourcePosition = transform.position;
			// Each axis gets its own offset within plus or minus flyingVariation, measured from
			// the spawn point, not from the previous hop.
			destinationPosition = originalPosition + new Vector3(flyingVariation.x * Random.Range(-1.0f, 1.0f), flyingVariation.y * Random.Range(-1.0f, 1.0f), flyingVariation.z * Random.Range(-1.0f, 1.0f));
			timeCount = 0f;
			while (timeCount < flyingDuration)
			{
				yield return new WaitForEndOfFrame();
				// The curve value is the blend fraction; Vector3.Lerp clamps it to 0..1, so the
				// curve shapes how speed varies along the hop.
				transform.position = Vector3.Lerp(sourcePosition, destinationPosition, flyingSpeed.Evaluate(timeCount));
				transform.LookAt(enemyScript.playerFaceTransform);
				
				timeCount += Time.deltaTime;
			}
			yield return new WaitForSeconds(pauseBetweenFlyingCycles);
		}
		behaviourComplete = true;
		yield return null;
	}
}
