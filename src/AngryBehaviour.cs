/*
 * Drives an enemy that stands to fire a projectile at the player's face, walks toward the player,
 * and slashes once it is close. BehaveAngry runs the shoot-then-walk cycle and clears the shared
 * shooting flag for each walk window. DoMonitorHealth moves the enemy only while that flag is
 * false, and switches to KamikazeLikeYoureAngry once within distanceBeforeSlash. When the Enemy's
 * health reaches zero, it plays the death animation.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Enemy))]
public class AngryBehaviour : MonoBehaviour {
	public Vector3		positionToFireFrom;
	public GameObject	weaponPrefab;

	private Enemy		enemyScript;
	private Vector3		walkVector;
	private bool		reachedPlayer;

	public float	secondsWaitBetweenShots = 2f;
	public float	walkSpeed = 1f;
	public float	secondsToWalkBetweenShots = 1f;
	public float	distanceBeforeSlash = 2f;
	public int		slashDamage = 5;

	private bool	shooting = true;

	void Start() {
		enemyScript = GetComponent<Enemy>();
		// All clips share layer 1, so each CrossFade, which stops other clips on the same layer,
		// replaces whatever was playing.
		animation["idle"].layer = 1;
		animation["shoot"].layer = 1;
		animation["slash"].layer = 1;
		animation["dead"].layer = 1;
		animation["walk"].layer = 1;
		transform.LookAt(enemyScript.playerTransform);
		animation.Play("idle");
		walkVector = Vector3.forward * walkSpeed;
		// Started by name so that StopCoroutine("BehaveAngry") can end it later.
		StartCoroutine("BehaveAngry");
		StartCoroutine(DoMonitorHealth());
	}

	IEnumerator DoMonitorHealth() {
		while (enemyScript.health > 0) {
			if (!shooting) {
				// Translate works in local space, so after the LookAt in Start this walks toward
				// the player; walkSpeed 1 over a 1 second walk window covers about 1 unit.
				transform.Translate(walkVector * Time.deltaTime);
				if (Vector3.Distance(transform.position, enemyScript.playerTransform.position) < distanceBeforeSlash) {
					shooting = true;
					reachedPlayer = true;
					StopCoroutine("BehaveAngry");
					StartCoroutine("KamikazeLikeYoureAngry");
				}
			}
			yield return new WaitForEndOfFrame();
		}
		StopCoroutine("BehaveAngry");
		animation.CrossFade("dead", 0.2f);
		yield return null;
	}

	IEnumerator BehaveAngry() {
		while (!reachedPlayer) {
			shooting = true;
			animation.CrossFade("idle", 0.3f);
			yield return new WaitForSeconds(secondsWaitBetweenShots);
			animation.CrossFade("shoot", 0.1f);
			yield return new WaitForSeconds(0.3f);
			GameObject newProjectile = Instantiate(weaponPrefab, transform.TransformPoint(positionToFireFrom), Quaternion.identity) as GameObject;
			Projectile newProjectileScript = newProjectile.GetComponent<Projectile>();
			newProjectileScript.source = ProjectileSource.EnemyProjectile;
			newProjectileScript.targetPoint = enemyScript.playerFaceTransform.position;
			animation.CrossFade("walk", 0.3f);
			shooting = false;
			yield return new WaitForSeconds(secondsToWalkBetweenShots);
		}
		yield return null;
	}

	IEnumerator KamikazeLikeYoureAngry() {
		animation.CrossFade("slash", 0.1f);
		yield return new WaitForSeconds(1f);
		enemyScript.playerWeaponController.AddPower(-slashDamage);
		Destroy(gameObject);
		yield return null;
	}
}
