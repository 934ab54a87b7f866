/*
 * Holds the shared state and damage handling for an enemy. It finds the player objects by tag,
 * counts hits and lowers health. On death it awards score, disables colliders, detaches from its
 * parent and schedules destruction. Behaviour scripts read health, numberOfTimesHit and the player
 * references from it, so its Awake must run before their Start uses them.
 */
using System;
using System.Collections;
using UnityEngine;

public class Enemy : MonoBehaviour {
	public GameObject	spawnEffect;
	public GameObject	afterEffect;
	public Renderer		rendererToFlash;
	public bool			oneHealthPerHit;

	[System.NonSerialized]
	public Transform			playerTransform;
	[System.NonSerialized]
	public Transform			playerFaceTransform;
	[System.NonSerialized]
	public WeaponController		playerWeaponController;
	[System.NonSerialized]
	public int					numberOfTimesHit;

	private Color		originalRendererColor;
	private Collider[]	childColliders;

	public int		health = 10;
	public int		scoreAmount = 100;
	public float	walkOverTimeAfterDeath = 0.5f;
	public float	deletionTimeAfterDeath = 3f;
	public Vector3	spawnEffectOffset = new Vector3(0f, 1f, 0.3f);
	public Vector3	afterEffectOffset = new Vector3(0f, 1f, 0.3f);
	public Color	flashColour = Color.white;
	public float	flashDuration = 0.1f;

	void Awake() {
		// Objects tagged Boss keep that tag; all others are retagged Enemy.
		if (gameObject.tag != "Boss") {
			gameObject.tag = "Enemy";
		}
		playerTransform = GameObject.FindWithTag("Player").transform;
		playerFaceTransform = GameObject.FindWithTag("Player Face").transform;
		playerWeaponController = playerTransform.GetComponent<WeaponController>();
		if (rendererToFlash != null) {
			originalRendererColor = rendererToFlash.material.color;
		}
	}

	void Start() {
		childColliders = gameObject.GetComponentsInChildren<Collider>();
		for (int i = 0; i < childColliders.Length; i++) {
			childColliders[i].enabled = true;
		}
		if (spawnEffect != null) {
			Instantiate(spawnEffect, transform.position + transform.TransformDirection(spawnEffectOffset), playerTransform.rotation);
		}
	}

	void OnDestroy() {
		if (afterEffect != null) {
			Instantiate(afterEffect, transform.position + transform.TransformDirection(afterEffectOffset), transform.rotation);
		}
	}

	public void HitDamage(int damageAmount) {
		// Comparing this to null catches a destroyed component, which Unity reports as null.
		if (this == null || !enabled) {
			return;
		}
		if (oneHealthPerHit) {
			// With oneHealthPerHit, each hit costs exactly one health whatever damageAmount is.
			health--;
		} else {
			health -= damageAmount;
		}
		playerWeaponController.AddPower(1);
		if (health < 1) {
			StartCoroutine(DelayedDetach(walkOverTimeAfterDeath));
			// Colliders are gathered again here so that children added since Start are disabled
			// too.
			childColliders = gameObject.GetComponentsInChildren<Collider>();
			for (int i = 0; i < childColliders.Length; i++) {
				childColliders[i].enabled = false;
			}
			playerWeaponController.AddScore(scoreAmount);
			// The object lingers for deletionTimeAfterDeath seconds, 3 by default, so the death
			// animation and the 0.5 second detach happen first.
			Destroy(gameObject, deletionTimeAfterDeath);
		}
		numberOfTimesHit++;
		if (rendererToFlash != null) {
			StartCoroutine(FlashRenderer(flashDuration));
		}
	}

	IEnumerator DelayedDetach(float detachTime) {
		yield return new WaitForSeconds(detachTime);
		transform.parent = null;
	}

	IEnumerator FlashRenderer(float duration) {
		rendererToFlash.material.color = flashColour;
		yield return new WaitForSeconds(duration);
		rendererToFlash.material.color = originalRendererColor;
		yield return null;
	}
}
