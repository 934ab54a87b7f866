/*
 * Drives an enemy in one of several modes chosen in Start: hopping to random spots near its start
 * and shooting (beAnnoying), shooting in place, crouching and standing up to shoot, or running at
 * the player to slash. Each frame, DoMonitorHealth checks the mode flags in that order and starts
 * the mode's coroutine whenever behaviourComplete is true. Each coroutine clears that flag first,
 * so only one cycle runs at once. After enough hits the hopping and shooting modes switch to
 * running; once health is gone, the mode's coroutine is stopped and the death animation plays.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Enemy))]
public class SlimmyBehaviour : MonoBehaviour {
	public Vector3		positionToFireFrom;
	public bool			beAnnoying;
	public bool			crouching;
	public GameObject	weaponPrefab;

	private Enemy		enemyScript;
	private Vector3		runVector;
	private Vector3		originalForwardVector;
	private Vector3		originalRightVector;
	private Vector3		originalPosition;
	private Vector3		targetPosition;
	private bool		reachedPlayer;

	public float	secondsBeforeFirstShot = 1f;
	public float	secondsWaitBetweenShots = 2f;
	public float	moveRadius = 2f;
	public float	moveSpeed = 3f;
	public bool		runAfterBeingHit = true;
	public int		hitsToTakeBeforeGoingCrazy = 2;
	public float	runSpeed = 6f;
	public float	distanceBeforeSlash = 2f;
	public int		slashDamage = 5;

	private bool	behaviourComplete = true;
	private bool	shooting = true;

	void Start() {
		enemyScript = GetComponent<Enemy>();
		animation["idle"].layer = 1;
		animation["shoot"].layer = 1;
		animation["slash"].layer = 1;
		animation["jump"].layer = 1;
		animation["dead"].layer = 1;
		animation["run"].layer = 1;
		// An enemy placed already dead just shows its death pose and starts no coroutines.
		if (enemyScript.health < 1) {
			animation.CrossFade("dead", 0.2f);
			return;
		}
		transform.LookAt(enemyScript.playerTransform);
		runVector = Vector3.forward * runSpeed;
		// Without a weapon, or when hopping or crouching, shooting is cleared so DoMonitorHealth
		// skips the plain shooting branch; with no weapon and neither flag set, the enemy only
		// runs.
		if (weaponPrefab == null || beAnnoying || crouching) {
			shooting = false;
			if (crouching) {
				animation["stand"].layer = 1;
				animation["sit"].layer = 1;
				animation["sit_idle"].layer = 1;
				animation.CrossFade("sit");
				StartCoroutine(InitialIdleWait());
			} else if (beAnnoying) {
				originalForwardVector = transform.forward;
				originalRightVector = transform.right;
				originalPosition = transform.position;
				// Flattening the saved axes keeps hop targets at the starting height.
				originalRightVector.y = 0f;
				originalForwardVector.y = 0f;
				animation.Play("idle");
			} else {
				animation.Play("run");
			}
		} else {
			StartCoroutine(InitialIdleWait());
		}
		StartCoroutine(DoMonitorHealth());
	}

	IEnumerator DoMonitorHealth() {
		while (enemyScript.health > 0) {
			if (beAnnoying) {
				// With the defaults, the second hit turns this hopper into a runner: clearing
				// beAnnoying and shooting sends the next frame to the running branch.
				if (runAfterBeingHit && enemyScript.numberOfTimesHit >= hitsToTakeBeforeGoingCrazy) {
					StopCoroutine("BehaveAnnoying");
					transform.LookAt(enemyScript.playerTransform);
					animation.CrossFade("run", 0.1f);
					shooting = false;
					beAnnoying = false;
				} else if (behaviourComplete) {
					StartCoroutine("BehaveAnnoying");
				}
			} else if (shooting) {
				if (runAfterBeingHit && enemyScript.numberOfTimesHit >= hitsToTakeBeforeGoingCrazy) {
					StopCoroutine("ShootLikeASlimmy");
					transform.LookAt(enemyScript.playerTransform);
					animation.CrossFade("run", 0.1f);
					shooting = false;
				} else if (behaviourComplete) {
					StartCoroutine("ShootLikeASlimmy");
				}
			} else if (crouching) {
				if (behaviourComplete) {
					StartCoroutine("CrouchLikeASlimmy");
				}
			} else if (!reachedPlayer) {
				// Moves along local forward, which the LookAt above aimed at the player, at
				// runSpeed units per second.
				transform.Translate(runVector * Time.deltaTime);
				if (Vector3.Distance(transform.position, enemyScript.playerTransform.position) < distanceBeforeSlash) {
					reachedPlayer = true;
					StartCoroutine("KamikazeLikeASlimmy");
				}
			}
			yield return new WaitForEndOfFrame();
		}
		// The stops are keyed to the mode flags, since these coroutines were started by name.
		if (beAnnoying) {
			StopCoroutine("BehaveAnnoying");
		}
		if (weaponPrefab != null) {
			StopCoroutine("ShootLikeASlimmy");
		}
		if (crouching) {
			StopCoroutine("CrouchLikeASlimmy");
		}
		if (reachedPlayer) {
			StopCoroutine("KamikazeLikeASlimmy");
		}
		animation.CrossFade("dead", 0.2f);
		yield return null;
	}

	IEnumerator InitialIdleWait() {
		behaviourComplete = false;
		if (crouching) {
			// Waits for the sit clip to finish before switching to the sitting idle loop.
			yield return new WaitForSeconds(animation["sit"].length);
			animation.CrossFade("sit_idle");
		} else {
			animation.Play("idle");
		}
		yield return new WaitForSeconds(secondsBeforeFirstShot);
		behaviourComplete = true;
		yield return null;
	}

	IEnumerator CrouchLikeASlimmy() {
		behaviourComplete = false;
		yield return new WaitForSeconds(secondsWaitBetweenShots);
		// The object's own collider is enabled only while the enemy is standing up, and is
		// disabled again after it sits.
		collider.enabled = true;
		animation.CrossFade("stand", 0.1f);
		yield return new WaitForSeconds(animation["stand"].length);
		animation.CrossFade("shoot", 0.1f);
		yield return new WaitForSeconds(0.12f);
		GameObject newProjectile = Instantiate(weaponPrefab, transform.TransformPoint(positionToFireFrom), Quaternion.identity) as GameObject;
		Projectile newProjectileScript = newProjectile.GetComponent<Projectile>();
		newProjectileScript.source = ProjectileSource.EnemyProjectile;
		newProjectileScript.targetPoint = enemyScript.playerFaceTransform.position;
		yield return new WaitForSeconds(0.5f);
		animation.CrossFade("sit", 0.1f);
		yield return new WaitForSeconds(animation["sit"].length);
		collider.enabled = false;
		behaviourComplete = true;
		yield return null;
	}

	IEnumerator BehaveAnnoying() {
		behaviourComplete = false;
		// The target lies up to half moveRadius behind the start along the saved forward axis and
		// up to moveRadius to either side; moveRadius 2 gives -1 to 0 forward and -2 to 2
		// sideways.
		targetPosition = originalPosition + originalForwardVector * UnityEngine.Random.Range(-moveRadius / 2f, 0f) + originalRightVector * UnityEngine.Random.Range(-moveRadius, moveRadius);
		// Targets farther than 1.5 times moveRadius from the current position are redrawn, which
		// keeps each hop short.
		while (Vector3.Distance(transform.position, targetPosition) > moveRadius * 1.5f) {
			targetPosition = originalPosition + originalForwardVector * UnityEngine.Random.Range(-moveRadius / 2f, 0f) + originalRightVector * UnityEngine.Random.Range(-moveRadius, moveRadius);
		}
		while (Vector3.Distance(transform.position, targetPosition) > 0.1f) {
			// Lerp covers a fixed fraction of the remaining distance each frame, 5 percent with
			// moveSpeed 3 at 60 frames per second, so the hop eases out and ends within 0.1 units.
			transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * moveSpeed);
			transform.LookAt(enemyScript.playerTransform);
			animation.Play("jump");
			yield return new WaitForEndOfFrame();
		}
		// Sampling the jump clip at time 0 and then disabling it snaps the pose out of the jump
		// before the shot.
		animation["jump"].time = 0f;
		animation["jump"].enabled = true;
		animation.Sample();
		animation["jump"].enabled = false;
		animation.CrossFade("shoot", 0.1f);
		yield return new WaitForSeconds(0.12f);
		GameObject newProjectile = Instantiate(weaponPrefab, transform.TransformPoint(positionToFireFrom), Quaternion.identity) as GameObject;
		Projectile newProjectileScript = newProjectile.GetComponent<Projectile>();
		newProjectileScript.source = ProjectileSource.EnemyProjectile;
		newProjectileScript.targetPoint = enemyScript.playerFaceTransform.position;
		animation.CrossFadeQueued("idle", 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		yield return new WaitForSeconds(secondsWaitBetweenShots);
		behaviourComplete = true;
		yield return null;
	}

	IEnumerator ShootLikeASlimmy() {
		behaviourComplete = false;
		animation.CrossFade("shoot", 0.1f);
		yield return new WaitForSeconds(0.12f);
		GameObject newProjectile = Instantiate(weaponPrefab, transform.TransformPoint(positionToFireFrom), Quaternion.identity) as GameObject;
		Projectile newProjectileScript = newProjectile.GetComponent<Projectile>();
		newProjectileScript.source = ProjectileSource.EnemyProjectile;
		newProjectileScript.targetPoint = enemyScript.playerFaceTransform.position;
		animation.CrossFadeQueued("idle", 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		yield return new WaitForSeconds(secondsWaitBetweenShots);
		behaviourComplete = true;
		yield return null;
	}

	IEnumerator KamikazeLikeASlimmy() {
		animation.CrossFade("slash", 0.1f);
		SoundEffectPlayerSource.reference.PlaySoundEffect(6);
		yield return new WaitForSeconds(0.5f);
		enemyScript.playerWeaponController.AddPower(-slashDamage);
		Destroy(gameObject);
		yield return null;
	}
}
