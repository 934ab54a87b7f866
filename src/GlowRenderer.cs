/*
 * Pulses the renderer's material colour from its starting colour to glowColour and back, forever.
 * Each half runs timeCount from 0 to 1, scaled by glowSpeed, so with glowSpeed 1 each direction
 * takes about one second.
 */
using System.Collections;
using UnityEngine;

public class GlowRenderer : MonoBehaviour {
	private Color	originalColour;
	private Color	currentColour;
	private float	timeCount;

	public Color	glowColour = Color.white;
	public float	glowSpeed = 1f;

	void Awake() {
		originalColour = renderer.material.color;
		currentColour = originalColour;
	}

	void Start() {
		StartCoroutine(DoColorChange());
	}

	IEnumerator DoColorChange() {
		while (true) {
			while (timeCount < 1f) {
				currentColour = Color.Lerp(originalColour, glowColour, timeCount);
				timeCount += Time.deltaTime * glowSpeed;
				renderer.material.color = currentColour;
				yield return new WaitForEndOfFrame();
			}
			// Resetting between halves makes the reverse blend start from the colour just reached.
			timeCount = 0f;
			yield return new WaitForEndOfFrame();
			while (timeCount < 1f) {
				currentColour = Color.Lerp(glowColour, originalColour, timeCount);
				timeCount += Time.deltaTime * glowSpeed;
				renderer.material.color = currentColour;
				yield return new WaitForEndOfFrame();
			}
			timeCount = 0f;
			yield return new WaitForEndOfFrame();
		}
	}
}
