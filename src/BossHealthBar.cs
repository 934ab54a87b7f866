/*
 * Draws a boss portrait beside a health bar that shrinks with the linked Enemy's health. The bar
 * fades in at start, then fades out and removes itself after the boss dies. Awake sizes every rect
 * from the screen width, stores the starting health and disables the component, so Start and OnGUI
 * wait until it is enabled elsewhere. DoUpdateHealth resizes the bar each frame, and the fading
 * flag it shares with the fade coroutines decides when alpha is applied and blocks a second
 * fade-out.
 */
using System.Collections;
using UnityEngine;

public class BossHealthBar : MonoBehaviour {
	public Texture2D	bossPortraitImage;
	public Texture2D	bossHealthBarImage;
	public Texture2D	bossHealthBarHolderImage;
	public Enemy		bossEnemyScript;

	private Rect	bossPortraitRect;
	private Rect	bossHealthBarImageRect;
	private Rect	bossHealthBarImageInternalRect;
	private Rect	bossHealthBarHolderImageRect;
	private Color	fadeColor;
	private float	fadeValue;
	private float	scaleFactor;
	private int		maxHealth;

	public float	referenceResolutionWidth = 1024f;

	private bool	fading = true;

	void Awake() {
		IntialiseRects();
		maxHealth = bossEnemyScript.health;
		enabled = false;
	}

	void Start() {
		StartCoroutine(DoFadeIn());
		StartCoroutine(DoUpdateHealth());
	}

	IEnumerator DoUpdateHealth() {
		while (true) {
			// The group rect narrows while the inner texture keeps its full width, so the group
			// crops it; internal width 300, max health 20 and health 5 give 75.
			bossHealthBarImageRect.width = bossHealthBarImageInternalRect.width / maxHealth * bossEnemyScript.health;
			if (!fading && bossEnemyScript.health < 1) {
				StartCoroutine(DoFadeOut());
			}
			yield return new WaitForEndOfFrame();
		}
	}

	void OnGUI() {
		GUI.depth = 3;
		if (fading) {
			fadeColor = GUI.color;
			fadeColor.a = fadeValue;
			GUI.color = fadeColor;
		}
		GUI.DrawTexture(bossHealthBarHolderImageRect, bossHealthBarHolderImage);
		GUI.BeginGroup(bossHealthBarImageRect);
		GUI.DrawTexture(bossHealthBarImageInternalRect, bossHealthBarImage);
		GUI.EndGroup();
		GUI.DrawTexture(bossPortraitRect, bossPortraitImage);
	}

	void IntialiseRects() {
		// Layout is authored for referenceResolutionWidth; a 2048-wide screen gives a factor of 2.
		scaleFactor = Screen.width / referenceResolutionWidth;
		bossPortraitRect = new Rect(0f, 0f, bossPortraitImage.width * scaleFactor * 0.33f, bossPortraitImage.height * scaleFactor * 0.33f);
		bossPortraitRect.x = 30f * scaleFactor;
		bossPortraitRect.y = 20f * scaleFactor;
		bossHealthBarImageRect = new Rect(0f, 0f, bossHealthBarImage.width * scaleFactor, bossHealthBarImage.height * scaleFactor);
		bossHealthBarImageRect.x = bossPortraitRect.x + bossPortraitRect.width;
		bossHealthBarImageRect.y = bossPortraitRect.y + bossPortraitRect.height / 2f - bossHealthBarImageRect.height / 2f;
		bossHealthBarImageInternalRect = new Rect(0f, 0f, bossHealthBarImage.width * scaleFactor, bossHealthBarImage.height * scaleFactor);
		// Rect is a struct, so the holder keeps the full width when the bar rect is shrunk later.
		bossHealthBarHolderImageRect = bossHealthBarImageRect;
	}

	IEnumerator DoFadeIn() {
		fading = true;
		while (fadeValue < 1f) {
			// At 2 per second, a full fade takes about half a second.
			fadeValue += 2f * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		fadeValue = 1f;
		yield return new WaitForEndOfFrame();
		fading = false;
		yield return null;
	}

	IEnumerator DoFadeOut() {
		fading = true;
		while (fadeValue > 0f) {
			fadeValue -= 2f * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		Destroy(this);
		yield return null;
	}
}
