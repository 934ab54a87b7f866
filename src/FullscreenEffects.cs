/*
 * Flashes a full-screen hit or shield image that fades out, triggered by other code through the
 * static reference.
 */
using UnityEngine;
using System.Collections;

public class FullscreenEffects : MonoBehaviour {
    public Texture2D hitEffectImage;
    public Texture2D shieldEffectImage;

    /// <summary>
    /// Holds the instance from the most recent Awake.
    /// </summary>
    public static FullscreenEffects reference;

    public float effectFadeSpeed = 1.0f;

    private Rect screenRect;
    private bool drawing;
    private bool hitEffect; //Different background drawing for hit.
    private float effectAlpha;
    private Color fadeColour;

    private void Awake() {
        screenRect = new Rect(0, 0, Screen.width, Screen.height);
        reference = this;
    }

    private void OnGUI() {
        // Depth 4 draws behind any GUI with a lower depth value.
        GUI.depth = 4;
        if (drawing) {
            fadeColour = GUI.color;
            fadeColour.a = effectAlpha;
            GUI.color = fadeColour;
            if (hitEffect) {
                GUI.DrawTexture(screenRect, hitEffectImage);
            }
            else {
                GUI.DrawTexture(screenRect, shieldEffectImage);
            }
        }
    }

    public void ShieldEffect(float alpha, float fadeSpeed) {
        hitEffect = false;
        effectFadeSpeed = fadeSpeed;
        // Nothing starts while the GameObject is inactive, though the chosen image and speed are
        // still stored.
        if (gameObject.active) {
            StartCoroutine(DoFadeEffect(alpha));
        }
    }

    public void HitEffect(float alpha, float fadeSpeed) {
        hitEffect = true;
        effectFadeSpeed = fadeSpeed;
        if (gameObject.active) {
            StartCoroutine(DoFadeEffect(alpha));
        }
    }

    private IEnumerator DoFadeEffect(float startAlpha) {
        effectAlpha = startAlpha;
        drawing = true;
        // Alpha drops by effectFadeSpeed per second, so starting at 0.8 with speed 2 the effect
        // lasts about 0.4 seconds.
        while (effectAlpha > 0.0f) {
            effectAlpha -= Time.deltaTime * effectFadeSpeed;
            yield return new WaitForEndOfFrame();
        }
        drawing = false;
        yield return null;
    }
}
