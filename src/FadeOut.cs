using UnityEngine;
using System.Collections;

public class FadeOut : MonoBehaviour {
    public Color fadeColour = Color.black;      // the color that the screen will fade to.
    public float fadeSpeed = 2.0f;              // the speed that the screen fades to black.

    public int levelNumberToSwitchTo = -1;      // the number of the level to be loaded after fade out completes.
    public string levelNameToSwitchTo = string.Empty; //Name of level to load next.
    public bool showLoading = true;             //Whether to show "Loading..."
    public bool endOfChapter;                   //Decides whether to return to chapter select screen after this level.

    public float referenceResolutionWidth = 1024;

    private float scaleFactor = 1.0f;           //Adjust the text size according to the screen resolution.
    private float alphaValue;                   // the current alpha value that the screen effect uses to fade in or out.
    private Texture2D fadeImage;                // the texture to draw over the players field of vision.
    private Rect loadingRect;                   // rectangle for the "loading.." text.
    private Color tempColor;
    private Font textFont;                      //Current font.

    private AudioSource soundEffectsPlayer;     //Sound effect fades.
    private AudioSource musicPlayer;            //Music fades.
    private bool fadingSound;

    private void Awake() {
        // If no music object is found, no volumes are faded. When it exists, the Sound FX object
        // must exist too.
        GameObject musicObject = GameObject.Find("Audio/Music Track");
        if (musicObject != null) {
            musicPlayer = musicObject.audio;
            soundEffectsPlayer = GameObject.Find("Audio/Sound FX").audio;
            fadingSound = true;
        }
        else {
            fadingSound = false;
        }
    }

    private void Start() {
        fadeImage = new Texture2D(1, 1);                    //Draw fade image.
        fadeImage.SetPixel(0, 0, fadeColour);
        fadeImage.Apply(false, true);

        //Determine appropriate font size.
        scaleFactor = (Screen.width / referenceResolutionWidth);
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

        loadingRect = new Rect(0, (Screen.height / 2) - 30, Screen.width, 60);
        StartCoroutine(DoFadeOut());
    }

    //This process will fade out the screen. Loads new level.
    private IEnumerator DoFadeOut() {
        while (alphaValue < 1.0f) {
            alphaValue += Time.deltaTime * fadeSpeed;

            //Fade out sounds.
            if (fadingSound) {
                // Volumes fall at the same rate as the fade, reaching 0 after about 1 / fadeSpeed
                // seconds, and are not restored.
                musicPlayer.volume -= Time.deltaTime * fadeSpeed;
                soundEffectsPlayer.volume -= Time.deltaTime * fadeSpeed;
            }
            yield return new WaitForEndOfFrame();
        }
        alphaValue = 1.0f;

        if (InkNet.reference != null) {
            InkNet.reference.SubmitLevel();
        }

        // In chapter play the target is worked out again here, which overrides the level number
        // the caller set.
        if (PersistentGameData.chapterPlay) {
            if (endOfChapter) { //End of chapter play.
                levelNumberToSwitchTo = 0;
                PersistentGameData.chapterPlay = false;
            }
            else if (Application.loadedLevel != 0) { //If this is a normal chapter play level.
                if (PersistentGameData.paused) {
                    levelNumberToSwitchTo = 0;
                }
                else if (PersistentGameData.playerDead) {
                    levelNumberToSwitchTo = Application.loadedLevel;
                }
                else {//Going to next level.
                    // The next level is the next scene in build order.
                    levelNumberToSwitchTo = (Application.loadedLevel + 1);
                }
            }
        }

        //Load a level.
        if (levelNameToSwitchTo != string.Empty) {
            // If both a name and a number are set, both loads are requested.
            Application.LoadLevel(levelNameToSwitchTo);
        }
        if (levelNumberToSwitchTo != -1) {
            Application.LoadLevel(levelNumberToSwitchTo);
        }

        yield return null;
    }

    private void OnGUI() {
        //Draw the alpha texture.
        GUI.depth = 0;
        tempColor = GUI.color;
        tempColor.a = alphaValue;
        GUI.color = tempColor;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeImage);
        if (showLoading) {
            GUI.skin.label.font = textFont;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            GUI.Label(loadingRect, "Loading...");
        }
    }
}
