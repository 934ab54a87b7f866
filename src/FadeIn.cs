using UnityEngine;
using System.Collections;

public class FadeIn : MonoBehaviour {
    public Color fadeColour = Color.black;      // the color that the screen will fade from.
    public float fadeSpeed = 0.75f;             // the speed that the screen fades in.
    public string levelEntryText = string.Empty;  //The text to show on the screen as we load in.
    public float pauseBeforeTextShow = 1.0f;
    public float textFadeSpeed = 3.0f;          //Fade speed of the level entry text.
    public float textShowDuration = 2.0f;       //How long to show the text before fading out.
    public float pauseBeforeFadeIn = 0.5f;
    public MonoBehaviour[] behavioursToEnableAfterFadeIn;  //The different behaviour scripts to enable once fade in is completed.

    public float referenceResolutionWidth = 1024;

    private float scaleFactor = 1.0f;           //Adjust the text size according to the screen resolution.
    private float textAlphaValue;
    private float alphaValue = 1.0f;            //The current alpha value that the screen effect uses to fade in or out.
    private Texture2D fadeImage;                //The texture to draw over the player's field of vision.
    private Color tempColor;
    private Rect levelEntryTextRect;            //The position of the level entry text.
    private Font textFont;                      //Current font.
    private bool showText;                      //Whether to show the level entry text.

    //Perform initialisations then start a fade in.
    private IEnumerator Start() {
        fadeImage = new Texture2D(1, 1);                    //Draw fade image.
        fadeImage.SetPixel(0, 0, fadeColour);
        fadeImage.Apply(false, true);
        // The text, font load and waits happen only when entry text is set. Otherwise the screen
        // fades in straight away.
        if (levelEntryText != string.Empty) {
            //Determine appropriate font size.
            scaleFactor = Screen.width / referenceResolutionWidth;
            // Font size is 46 scaled to screen width, kept within 16 to 45. A 512 px wide screen
            // gives 23. A font resource named with fontBase and that size must exist.
            int fontNumber = (int)(46 * scaleFactor);
            if (fontNumber < 16) {
                fontNumber = 16;
            }
            if (fontNumber > 45) {
                fontNumber = 45;
            }
            textFont = Resources.Load(PersistentGameData.fontBase + " " + System.Convert.ToString(fontNumber), typeof(Font)) as Font;
            if (textFont == null) {
                Debug.LogError("Font size not found!");
            }

            levelEntryTextRect = new Rect(0, (Screen.height / 2) - 30, Screen.width, 60);
            yield return new WaitForSeconds(pauseBeforeTextShow);
            showText = true;

            // Each fade step takes about 1 / textFadeSpeed seconds. The value is snapped
            // afterwards because the last step overshoots.
            while (textAlphaValue < 1.0f) {
                textAlphaValue += Time.deltaTime * textFadeSpeed;
                yield return new WaitForEndOfFrame();
            }
            textAlphaValue = 1.0f;
            yield return new WaitForSeconds(textShowDuration);

            while (textAlphaValue > 0.0f) {
                textAlphaValue -= Time.deltaTime * textFadeSpeed;
                yield return new WaitForEndOfFrame();
            }
            textAlphaValue = 0.0f;
            showText = false;
            yield return new WaitForSeconds(pauseBeforeFadeIn);

            //Initiate the fade in effect.
            StartCoroutine(DoFadeIn());
        }
        else {
            showText = false;
            StartCoroutine(DoFadeIn());
        }
    }

    //This process will fade in the screen.
    private IEnumerator DoFadeIn() {
        while (alphaValue > 0.0f) {
            alphaValue -= Time.deltaTime * fadeSpeed;
            yield return new WaitForEndOfFrame();
        }
        alphaValue = 0.0f;

        //Enable other scripts.
        for (int i = 0; i < behavioursToEnableAfterFadeIn.Length; i++) {
            // These behaviours stay disabled until the screen is fully visible. A null entry
            // throws here and stops the remaining steps.
            behavioursToEnableAfterFadeIn[i].enabled = true;
        }

        // Only the component is destroyed, not its GameObject. OnGUI stops drawing with it.
        Destroy(this); //Destroy fade in script. It's job is done.
    }

    private void OnGUI() {
        GUI.depth = 0;

        tempColor = GUI.color;
        // GUI.color keeps this alpha for the label drawn after it, so the label's alpha replaces
        // it.
        tempColor.a = alphaValue;
        GUI.color = tempColor;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeImage);

        if (showText) {
            tempColor = GUI.color;
            tempColor.a = textAlphaValue;
            GUI.color = tempColor;
            GUI.skin.label.font = textFont;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            GUI.Label(levelEntryTextRect, levelEntryText);
        }
    }
}
