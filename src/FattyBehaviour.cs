/*
 * Drives a stationary enemy that faces the player and repeatedly fires a projectile at the
 * player's face. DoMonitorHealth polls each frame and starts BehaveLikeAFatty whenever the shared
 * behaviourComplete flag is true. Each run clears that flag at once, so only one firing cycle runs
 * at a time. InitialIdleWait holds the flag false for the first delay.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Enemy))]
public class FattyBehaviour : MonoBehaviour {
	public Vector3		positionToFireFrom;
	public GameObject	weaponPrefab;

	private Enemy		enemyScript;

	public float	secondsWaitBetweenShots = 2f;

	private bool	behaviourComplete = true;

	void Start() {
		enemyScript = GetComponent<Enemy>();
		animation["idle"].layer = 1;
		animation["shoot"].layer = 1;
		animation["dead"].layer = 1;
		transform.LookAt(enemyScript.playerTransform);
		StartCoroutine(InitialIdleWait());
		StartCoroutine(DoMonitorHealth());
	}

	IEnumerator DoMonitorHealth() {
		while (enemyScript.health > 0) {
			if (behaviourComplete) {
				StartCoroutine("BehaveLikeAFatty");
			}
			yield return new WaitForEndOfFrame();
		}
		StopCoroutine("BehaveLikeAFatty");
		animation.CrossFade("dead", 0.2f);
		yield return null;
	}

	IEnumerator InitialIdleWait() {
		behaviourComplete = false;
		animation.Play("idle");
		yield return new WaitForSeconds(secondsWaitBetweenShots);
		behaviourComplete = true;
		yield return null;
	}

	IEnumerator BehaveLikeAFatty() {
		behaviourComplete = false;
		animation.CrossFade("shoot", 0.1f);
		// The projectile spawns 0.4 seconds into the shoot animation; with the default wait, one
		// shot comes about every 2.4 seconds.
		yield return new WaitForSeconds(0.4f);
		GameObject newProjectile = Instantiate(weaponPrefab, transform.TransformPoint(positionToFireFrom), Quaternion.identity) as GameObject;
		Projectile newProjectileScript = newProjectile.GetComponent<Projectile>();
		newProjectileScript.source = ProjectileSource.EnemyProjectile;
		newProjectileScript.targetPoint = enemyScript.playerFaceTransform.position;
		animation.CrossFadeQueued("idle", 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		yield return new WaitForSeconds(secondsWaitBetweenShots);
		behaviourComplete = true;
		yield return null;
	}
}
