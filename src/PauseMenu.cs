/*
 * Draws a darkened pause overlay with a Main Menu icon button and a Resume icon button. The
 * component's enabled flag is the pause switch. Awake caches the camera script, the weapons
 * interface and two audio sources, lays out every rectangle once, then disables the component.
 * Enabling it runs OnEnable, which freezes time, mutes audio and blocks camera rotation and
 * weapons. Disabling it, which the Resume button does, runs OnDisable to undo those changes.
 * PersistentGameData.paused tracks the same state.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
	public Texture2D gamePausedTextImage;
	public Texture2D shurikenIconImage;
	public float referenceResolutionWidth = 1024;
	public Color backgroundColor = new Color (0, 0, 0, 0.6f);
	
	private Rect backgroundRect;
	private Texture2D backgroundImage;
	private Rect gamePausedRect;
	private Rect resumeIconRect;
	private Rect resumeTextRect;
	private Rect mainMenuIconRect;
	private Rect mainMenuTextRect;
	private float scaleFactor;
	private Font textFont;
	private CameraControl cameraScript;
	private WeaponsInterface weaponInterfaceScript;
	private AudioSource musicPlayer;
	private AudioSource soundEffectsPlayer;
	
	
	void Awake()
	{
		cameraScript = Camera.main.GetComponent<CameraControl>();
		weaponInterfaceScript = transform.root.GetComponentInChildren<WeaponsInterface>();
		// These scene paths must exist, or Find returns null and the .audio access throws.
		musicPlayer = GameObject.Find("Audio/Music Track").audio;
		soundEffectsPlayer = GameObject.Find("Audio/Sound FX").audio;
		Initialise();
		// The shared paused flag is cleared before the component disables itself, so play starts
		// unpaused.
		PersistentGameData.paused = false;
		enabled = false;
	}
	
	void OnGUI ()
	{
		// Lower depth draws on top, so this menu covers ReadyFight (2) and SpeechBubble (3).
		GUI.depth = 1;
		
		// Background
		GUI.DrawTexture(backgroundRect, backgroundImage);
		
		// Paused text
		GUI.DrawTexture(gamePausedRect, gamePausedTextImage);

		// Icons
		GUI.skin.button.normal.background = shurikenIconImage;
        GUI.skin.button.hover.background = shurikenIconImage;
        GUI.skin.button.active.background = shurikenIconImage;
						
        // GUI.skin is shared, so the icon backgrounds set above also apply to any GUI drawn later.
        // Buttons with empty labels show only the icon.
        if (GUI.Button(mainMenuIconRect, string.Empty))
		{
			FadeOut fadeScript = gameObject.AddComponent<FadeOut>();
			fadeScript.levelNumberToSwitchTo = 0;
			// OnEnable set timeScale to 0, and this path leaves the component enabled, so
			// OnDisable will not restore time here.
			Time.timeScale = 1;
        }
		
		if (GUI.Button(resumeIconRect, string.Empty))
		{		
			PersistentGameData.paused = false;
			// Disabling triggers OnDisable, which undoes everything OnEnable did.
			enabled = false;
        }

		
		// Text
		GUI.skin.label.font = textFont;
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		
		GUI.Label(mainMenuTextRect, "Main Menu");	
		GUI.Label(resumeTextRect, "Resume");
	}
	
	void OnEnable()
	{
		cameraScript.canRotateCamera = false;
		weaponInterfaceScript.enabled = false;

		PersistentGameData.paused = true;
		// Volumes are zeroed, not paused. OnDisable restores them from the saved settings, not
		// from their previous values.
		musicPlayer.volume = 0;
		soundEffectsPlayer.volume = 0;
		Time.timeScale = 0;
	}
	
	void OnDisable()
	{
		// The null checks let OnDisable run safely when the cached objects have already been
		// destroyed.
		if (cameraScript != null)
			cameraScript.canRotateCamera = true;
		
		if (weaponInterfaceScript != null)
			weaponInterfaceScript.enabled = true;
		
		if (musicPlayer != null)
			musicPlayer.volume = PersistentGameData.musicVolume;
		
		if (soundEffectsPlayer != null)
			soundEffectsPlayer.volume = PersistentGameData.sfxVolume;
		
		Time.timeScale = 1;
	}

	void Initialise()
	{
		// Example: a 1280-wide screen gives 1.25, so the font size is 45. A 640-wide screen gives
		// 0.625, so 22. A 2048-wide screen would give 72, clamped to 45. A 320-wide screen would
		// give 11, raised to 16.
		scaleFactor = Screen.width / referenceResolutionWidth;
		
		int fontSizeToUse = (int) (36 * scaleFactor);
		if (fontSizeToUse < 16)
			fontSizeToUse = 16;
		if (fontSizeToUse > 45)
			fontSizeToUse = 45;

		// The resource name is fontBase, a space, then the size, so a font asset must exist for
		// every size from 16 to 45.
		textFont = Resources.Load(PersistentGameData.fontBase + " " + System.Convert.ToString(fontSizeToUse), typeof(Font)) as Font;
		
		if (textFont == null)
			Debug.LogError("Font size not found!");
		
		// A one-pixel texture in the tint colour, stretched by DrawTexture across the band.
		backgroundImage = new Texture2D(1, 1);
		backgroundImage.SetPixel(0, 0, backgroundColor);
		backgroundImage.Apply(false, true); // Last parameter true makes texture non-readable, reducing memory usage
		
		// The band is two-thirds of the screen height, centred vertically. For a height of 768 it
		// is 512 tall, with y = 384 - 256 = 128.
		backgroundRect = new Rect(0, 0, Screen.width, Screen.height / 1.5f);
		backgroundRect.y = Screen.height / 2 - backgroundRect.height / 2;
		
		gamePausedRect = new Rect(0, 0, gamePausedTextImage.width * scaleFactor, gamePausedTextImage.height * scaleFactor);
		gamePausedRect.x = Screen.width / 2 - gamePausedRect.width / 2;
		gamePausedRect.y = backgroundRect.y + 40 * scaleFactor;
		
		mainMenuIconRect = new Rect(0, gamePausedRect.y + gamePausedRect.height + 80 * scaleFactor, shurikenIconImage.width * scaleFactor, shurikenIconImage.height * scaleFactor);
		// The Main Menu icon's right edge sits 80*scale left of centre. The Resume icon's left
		// edge sits 80*scale right of centre, so the gap between them is 160*scale.
		mainMenuIconRect.x = Screen.width / 2 - mainMenuIconRect.width - 80 * scaleFactor;
		
		resumeIconRect = mainMenuIconRect;
		resumeIconRect.x = Screen.width / 2 + 80 * scaleFactor;
		
		// Each label sits under its icon and is 40*scale wider on both sides, so the centred text
		// lines up with the icon.
		mainMenuTextRect = mainMenuIconRect;
		mainMenuTextRect.y += mainMenuTextRect.height;
		mainMenuTextRect.x -= 40 * scaleFactor;
		mainMenuTextRect.width += 80 * scaleFactor;
		
		resumeTextRect = resumeIconRect;
		resumeTextRect.y += resumeIconRect.height;
		resumeTextRect.x -= 40 * scaleFactor;
		resumeTextRect.width += 80 * scaleFactor;
	}
}
