/*
 * Keeps a debug button alive across scene loads that fades out and loads level 1 when pressed.
 */
using UnityEngine;

public class DebugInterface : MonoBehaviour {
    public Texture2D debugButtonImage;
    public float referenceResolutionWidth = 1024;

    private Rect debugButtonRect;
    private float scaleFactor;

    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }

    private void Start() {
        // The button scales with screen width against 1024, so at 2048 pixels wide it draws at
        // twice the image size.
        scaleFactor = Screen.width / referenceResolutionWidth;
        debugButtonRect = new Rect(0, 0, debugButtonImage.width * scaleFactor, debugButtonImage.height * scaleFactor);
    }

    private void OnGUI() {
        // These lines change the shared GUI skin, so any default button drawn afterward uses this
        // image too.
        GUI.skin.button.normal.background = debugButtonImage;
        GUI.skin.button.hover.background = debugButtonImage;
        GUI.skin.button.active.background = debugButtonImage;

        if (GUI.Button(debugButtonRect, string.Empty)) {
            GameObject go = new GameObject("Debug Fader");
            FadeOut fadeOutInstance = go.AddComponent<FadeOut>();
            fadeOutInstance.levelNumberToSwitchTo = 1;
        }
    }
}
