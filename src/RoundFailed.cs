/*
 * Shows a round-failed screen. After pauseBeforeFade seconds it fades a full-screen black overlay
 * in while lowering both audio sources, waits one second, then plays this object's own sound.
 * OnGUI then shows the failed image with Main Menu and Continue icon buttons. Awake caches
 * references, lays out rects and disables the component. Unity calls Start only once the component
 * is enabled, so the whole sequence waits until another script enables it. The fading flag
 * switches OnGUI from the overlay alone to the full menu.
 */
using UnityEngine;
using System.Collections;

public class RoundFailed : MonoBehaviour
{
	public Texture2D roundFailedImage;
	public Texture2D shurikenIconImage;
	public float referenceResolutionWidth = 1024;
	public float pauseBeforeFade = 1;
	public float fadeSpeed = 1;

	private Rect screenRect;
	private Texture2D blackPixel;
	private Rect roundFailedRect;
	private Rect mainMenuIconRect;
	private Rect mainMenuTextRect;
	private Rect continueIconRect;
	private Rect continueTextRect;
	private float scaleFactor;
	private float fadeAlphaValue;
	private Font textFont;
	private bool fading = true;
	private Color tempColor;
	private CameraControl cameraScript;
	private WeaponsInterface weaponInterfaceScript;
	private AudioSource soundEffectsPlayer;
	private AudioSource musicPlayer;
	

	void Awake()
	{
		cameraScript = Camera.main.GetComponent<CameraControl>();
		weaponInterfaceScript = transform.root.GetComponentInChildren<WeaponsInterface>();
		musicPlayer = GameObject.Find("Audio/Music Track").audio;
		soundEffectsPlayer = GameObject.Find("Audio/Sound FX").audio;
		
		Initialise();
		enabled = false;
	}
	
	IEnumerator Start()
	{
		// This disables the whole camera component, not only its rotation flag as PauseMenu does.
		cameraScript.enabled = false;
		weaponInterfaceScript.enabled = false;
		
		yield return new WaitForSeconds(pauseBeforeFade);
		
		while(fadeAlphaValue < 1)
		{
			// With fadeSpeed 1, alpha reaches 1 after about one second. Each volume drops by the
			// same amount per frame.
			fadeAlphaValue += Time.deltaTime * fadeSpeed;
			musicPlayer.volume -= Time.deltaTime * fadeSpeed;
			soundEffectsPlayer.volume -= Time.deltaTime * fadeSpeed;
			yield return new WaitForEndOfFrame();
		}
		
		// The last step can overshoot, so alpha is set to exactly 1.
		fadeAlphaValue = 1;
		yield return new WaitForSeconds(1);
		fading = false;

		// The object needs its own AudioSource. Its volume comes from the saved sfx setting
		// because the shared players were faded down.
		audio.volume = PersistentGameData.sfxVolume;
		audio.Play();
		
		yield return null;
	}
	
	void OnGUI ()
	{
		GUI.depth = 1;
		
		if (fading)
		{
			// The GUI colour's alpha controls how opaque the stretched black pixel is.
			tempColor = GUI.color;
			tempColor.a = fadeAlphaValue;
			GUI.color = tempColor;
			
			GUI.DrawTexture(screenRect, blackPixel);
		}
		else
		{
			GUI.DrawTexture(screenRect, blackPixel);
			
			GUI.DrawTexture(roundFailedRect, roundFailedImage);			
			
			GUI.skin.button.normal.background = shurikenIconImage;
	        GUI.skin.button.hover.background = shurikenIconImage;
	        GUI.skin.button.active.background = shurikenIconImage;
			
	        if (GUI.Button(mainMenuIconRect, string.Empty))
			{
				FadeOut fadeScript = gameObject.AddComponent<FadeOut>();
				fadeScript.levelNumberToSwitchTo = 0;
				PersistentGameData.chapterPlay = false;
	        }
			
			if (GUI.Button(continueIconRect, string.Empty))
			{		
				// Saved data is reloaded before reading level, so the fade loads the saved level.
				PersistentGameData.LoadGameData();
				FadeOut fadeScript = gameObject.AddComponent<FadeOut>();
				fadeScript.levelNumberToSwitchTo = PersistentGameData.level;
	        }
			
	        // Text
			GUI.skin.label.font = textFont;
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			
			GUI.Label(mainMenuTextRect, "Main Menu");	
			GUI.Label(continueTextRect, "Continue");
		}
	}

	void Initialise()
	{
		scaleFactor = Screen.width / referenceResolutionWidth;

		int fontSizeToUse = (int) (36 * scaleFactor);
		if (fontSizeToUse < 16)
			fontSizeToUse = 16;
		if (fontSizeToUse > 45)
			fontSizeToUse = 45;
		
		textFont = Resources.Load(PersistentGameData.fontBase + " " + System.Convert.ToString(fontSizeToUse), typeof(Font)) as Font;
		
		if (textFont == null)
			Debug.LogError("Font size not found!");

		blackPixel = new Texture2D(1, 1);
		blackPixel.SetPixel(0, 0, Color.black);
		blackPixel.Apply(false, true); // Last parameter true makes texture non-readable, reducing memory usage
		screenRect = new Rect(0, 0, Screen.width, Screen.height);
		
		roundFailedRect = new Rect(0, 0, roundFailedImage.width * scaleFactor, roundFailedImage.height * scaleFactor);
		roundFailedRect.x = Screen.width / 2 - roundFailedRect.width / 2;
		// The image sits a little above centre. With a height of 200 on a 768-pixel screen, y =
		// 384 - 166.7, so its bottom is about 33 pixels below the middle.
		roundFailedRect.y = Screen.height / 2 - roundFailedRect.height / 1.2f;
		
		// Icons start directly under the image, with no extra gap.
		mainMenuIconRect = new Rect(0, roundFailedRect.y + roundFailedRect.height, shurikenIconImage.width * scaleFactor, shurikenIconImage.height * scaleFactor);
		mainMenuIconRect.x = Screen.width / 2 - mainMenuIconRect.width - 80 * scaleFactor;

		continueIconRect = mainMenuIconRect;
		continueIconRect.x = Screen.width / 2 + 80 * scaleFactor;
		
		mainMenuTextRect = mainMenuIconRect;
		mainMenuTextRect.y += mainMenuTextRect.height;
		mainMenuTextRect.x -= 40 * scaleFactor;
		mainMenuTextRect.width += 80 * scaleFactor;

		continueTextRect = continueIconRect;
		continueTextRect.y += continueIconRect.height;
		continueTextRect.x -= 40 * scaleFactor;
		continueTextRect.width += 80 * scaleFactor;
	}
}
