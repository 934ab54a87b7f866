/*
 * Shows frames per second near the bottom-left corner as a single instance kept across scene
 * loads.
 */
using UnityEngine;

public class FrameRateCounter : MonoBehaviour {
    public static bool existsAlready = false;

    private Rect frameRateCounterPosition;
    private int lastFrameCount;
    private int currentFrameRate;
    private float timeCount;

    private void Awake() {
        // The static flag makes any later copy destroy itself, so only the first one survives.
        if (existsAlready) {
            Destroy(gameObject);
        }
        else {
            existsAlready = true;
            DontDestroyOnLoad(gameObject);
            lastFrameCount = Time.frameCount;
            frameRateCounterPosition = new Rect(25, Screen.height - 60, Screen.width, 50);
        }
    }

    private void Update() {
        timeCount += Time.deltaTime;
        // Counts frames over each window of at least one second; if 58 frames pass before
        // timeCount reaches 1, it shows 58.
        if (timeCount >= 1.0f) {
            currentFrameRate = Time.frameCount - lastFrameCount;
            lastFrameCount = Time.frameCount;
            timeCount = 0;
        }
    }

    private void OnGUI() {
        GUI.depth = 0;
        GUI.skin.label.alignment = TextAnchor.UpperLeft;
        GUI.Label(frameRateCounterPosition, "FPS: " + currentFrameRate);
    }
}
