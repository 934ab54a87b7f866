/*
 * Draws a Unity immediate-mode main menu and sends the player from it into gameplay scenes. Awake
 * reads saved settings from PersistentGameData, bakes a 1x1 background texture, sizes every
 * rectangle and font once for the current screen width, and starts a fade-in coroutine. OnGUI then
 * runs every frame and uses currentMenu to pick one of five panels; buttons either change
 * currentMenu or write PersistentGameData and add a FadeOut component carrying the next level
 * number. The chapter panel hands arrow presses to a coroutine that slides the chapter image and
 * swaps the shown chapter midway, with switchingChapter blocking input until it ends. GUI.skin is
 * shared, so each panel sets the skin styles it needs before drawing.
 */
using UnityEngine;
using System.Collections;


public class MainMenu : MonoBehaviour {
	
	/// <summary>
	/// Gate for DoFadeIn: the menu stays fully transparent until this is true, after which the fade
	/// starts.
	/// </summary>
	public bool fadeInAtStart;
	
	public Texture2D logoImage;
	
	public Texture2D shurikenButtonImage;
	public Texture2D chapterLeftButtonImage;
	public Texture2D chapterRightButtonImage;
	public Texture2D chapterLockedImage;
	/// <summary>
	/// Chapters in the order the arrows step through them; element 0 must exist and have a
	/// levelSelectionImage because CalculateInterfaceSize takes the chapter image size from it.
	/// </summary>
	public levelOption[] chapters;
	
	public Texture2D horizontalSliderImage;
	public Texture2D horizontalSliderThumb;
	
	public Texture2D highScoresButtonImage;
	
	/// <summary>
	/// Full-width darkened band behind every sub-panel; the content rect equals it and is used as
	/// the GUI group, so panel rects computed after it are measured from the band's top-left
	/// corner.
	/// </summary>
	private Rect selectionMenuBackgroundRect;
	private Rect selectionMenuContentRect;
	
	private Rect logoRect;
	
	private Rect playButtonRect;
	private Rect playButtonTextRect;
	
	private Rect chapterButtonRect;
	private Rect chapterButtonTextRect;
	
	private Rect settingsButtonRect;
	private Rect settingsButtonTextRect;
	
	private Rect highScoresButtonRect;
	
	private Rect trainingTitleRect;
	private Rect trainingButtonYesRect;
	private Rect trainingButtonYesTextRect;
	private Rect trainingButtonNoRect;
	private Rect trainingButtonNoTextRect;
	
	private Rect nameEntryTitleRect;
	private Rect nameEntryFieldRect;
	private Rect nameEntryContinueButtonRect;
	
	private Rect settingsSensitivityTextRect;
	private Rect settingsSensitivitySliderRect;
	private Rect settingsSoundFxTextRect;
	private Rect settingsSoundFxSliderRect;
	private Rect settingsMusicTextRect;
	private Rect settingsMusicSliderRect;
	private Rect settingsBackButtonRect;
	private Rect settingsDefaultsButtonRect;
	private Rect settingsDoneButtonRect;
	
	private Rect chapterImageRect; 
	private Rect chapterLeftButtonRect;
	private Rect chapterRightButtonRect;
	private Rect chapterBackButtonRect;
	
	/// <summary>
	/// Screen width divided by referenceResolutionWidth and applied to every authored pixel size,
	/// e.g. 1.5 on a 1536 px wide screen with the default 1024 reference.
	/// </summary>
	private float scaleFactor;
	/// <summary>
	/// GUI alpha during the fade, rising from 0 to 1; it is applied only while fading is true.
	/// </summary>
	private float fadeValue;
	
	/// <summary>
	/// Resting x of the chapter image inside the band, restored at the end of each slide.
	/// </summary>
	private float originalChapterImageRectX;
	/// <summary>
	/// selectedChapter changes as soon as an arrow is pressed and decides which arrows appear;
	/// displayChapterIndex catches up only while the sliding image is off screen, so the old
	/// chapter keeps showing as it leaves.
	/// </summary>
	private int selectedChapter;
	private int displayChapterIndex;

	/// <summary>
	/// Panel OnGUI draws: 0 main buttons, 1 chapters, 2 settings, 3 training prompt, 4 name entry.
	/// </summary>
	private int currentMenu;
	
	/// <summary>
	/// True when the screen is wider than 1000 px; it widens the sensitivity slider range to 1–8
	/// instead of 1–4.
	/// </summary>
	private bool tablet;
	private bool hasSavedGame;
	/// <summary>
	/// Starts true so the first OnGUI frames use the fade alpha, which begins at 0, instead of
	/// drawing fully opaque.
	/// </summary>
	private bool fading = true;
	/// <summary>
	/// True for the whole run of DoSwitchChapter; arrow clicks are ignored and the chapter image is
	/// not clickable while it is set.
	/// </summary>
	private bool switchingChapter;
	
	private Font textFont;
	private Font buttonFont;
	private Font nameFieldFont;
	
	private Color fadeColor;
	
	public float referenceResolutionWidth = 1024;
	public float fadeInSpeed = 1.0f;
	
	public Vector2 logoPositionOffset = Vector2.zero;
	
	/// <summary>
	/// Both spacings are used as raw pixels and are not multiplied by scaleFactor.
	/// </summary>
	public float spacingBetweenMenuButtons = 20.0f;
	public float spacingOfButtonsFromScreenBottom = 40.0f;
	
	/// <summary>
	/// Half the band height, in reference pixels.
	/// </summary>
	public float selectionMenuBackgroundSize = 200.0f;
	public Color selectionMenuBackgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.85f);
	private Texture2D selectionMenuBackgroundImage;
	
	private SoundRandomiser soundPlayer;
	private AudioSource musicAudioSource;
	
	/// <summary>
	/// Slide speed in screen widths per second.
	/// </summary>
	public float chapterAnimationSpeed = 2.0f;
	
	
	void Awake(){
		PersistentGameData.InitialSensitivitySetup();
		Screen.sleepTimeout = 120.0f;
		soundPlayer = GetComponent<SoundRandomiser>();
		musicAudioSource = GameObject.FindWithTag("Music").audio;
		// The band colour is baked into this texture once, so later changes to
		// selectionMenuBackgroundColor have no effect; passing true as Apply's second argument
		// also makes the texture unreadable from script afterwards.
		selectionMenuBackgroundImage = new Texture2D(1,1);
		selectionMenuBackgroundImage.SetPixel(0, 0, selectionMenuBackgroundColor);
		selectionMenuBackgroundImage.Apply(false, true);
		
		// Cleared on each menu load; only the chapter panel sets it back to true.
		PersistentGameData.chapterPlay = false;

		// Read once; it decides both the play caption and whether the play button resumes or
		// starts fresh.
		hasSavedGame = PersistentGameData.GameWasSaved();
		
		audio.volume = PersistentGameData.sfxVolume;
		musicAudioSource.volume = PersistentGameData.musicVolume;
		
		if ( Screen.width > 1000 ){
			tablet = true;
		} else {
			tablet = false;
		}
		
		// make sure the interface appears regardless of aspect ratio
		CalculateInterfaceSize();
		
		// start the fade in
		StartCoroutine(DoFadeIn());
	}
	
	/// <summary>
	/// Fade in from black and begin menu interaction
	/// </summary>
	
	private IEnumerator DoFadeIn(){
		// Waits a frame at a time until fadeInAtStart is set, with fadeValue still 0 so nothing is
		// visible.
		while(!fadeInAtStart){ 
			yield return new WaitForEndOfFrame();
		}
		while(fadeValue < 1.0f){
			// At fadeInSpeed 1 the fade takes about one second, at 2 about half a second.
			fadeValue += Time.deltaTime * fadeInSpeed;
			yield return new WaitForEndOfFrame();
		}
			
		// Clamped because the last step usually overshoots, e.g. 0.99 plus 0.02 gives 1.01.
		fadeValue = 1.0f;
		// From here on OnGUI leaves GUI.color alone.
		fading = false;
	}
	
	/// <summary>
	/// Main menu ui calls
	/// </summary>
	
	private void OnGUI(){
		
		// GUI drawn by other scripts with a lower depth value appears over this menu.
		GUI.depth = 2;
		
		// if we are doing a fade in/out we need to modify the alpha of the gui to create that effect
		if(fading){
			// Only the alpha of the current GUI.color is replaced, so any tint is kept.
			fadeColor = GUI.color;
			fadeColor.a = fadeValue;
			GUI.color = fadeColor;
		}
		
		// draw the logo
		GUI.DrawTexture(logoRect, logoImage);
		
		// show the main menu
		if( currentMenu == 0){
			DrawMenuIcons();
		}
		
		// show the chapter selection menu
		else if ( currentMenu == 1 ){
			DrawChapterMenu();
		}
		
		// show the settings menu
		else if ( currentMenu == 2 ){
			DrawSettingsMenu();
		}
		
		// show the training level menu
		else if ( currentMenu == 3 ){
			DrawTrainingMenu();
		}
		
		// show the player name entry screen
		else if ( currentMenu == 4 ){
			DrawNameEntryScreen();
		}
	}
	
	/// <summary>
	/// This function is used to calculate interface sizes to ensure it appears as the same relative size
	/// on any screen resolution.
	/// </summary>
	
	private void CalculateInterfaceSize(){
		
		// find the scale factor of the screen
		scaleFactor = ((float)Screen.width / referenceResolutionWidth);

		// calculate the ui display elements
		logoRect = new Rect(0,0,logoImage.width*scaleFactor, logoImage.height*scaleFactor);
		// Centres the logo, then shifts it by the scaled offset; a 512 px logo at scale 1 on a
		// 1024 px screen gets x = 512 - 256 = 256. Screen.width/2 is integer division, so odd
		// widths lose half a pixel.
		logoRect.x = (Screen.width/2)-(logoRect.width/2) + logoPositionOffset.x * scaleFactor;
		logoRect.y = (Screen.height/2) - (logoRect.height/2) + logoPositionOffset.y * scaleFactor;
		
		playButtonRect = new Rect(0, 0, shurikenButtonImage.width * scaleFactor, shurikenButtonImage.height * scaleFactor);
		// The unscaled bottom gap keeps the buttons 40 px above the screen bottom at every
		// resolution with the default.
		playButtonRect.y = Screen.height - playButtonRect.height - spacingOfButtonsFromScreenBottom;
		// Copied before x is set so all three buttons share size and y.
		chapterButtonRect = playButtonRect;
		settingsButtonRect = playButtonRect;
		
		// Centres three buttons and two gaps: with 100 px buttons, 20 px spacing and a 1024 px
		// screen the row is 340 px wide, so play starts at 342, chapter at 462 and settings at
		// 582.
		playButtonRect.x = (Screen.width/2) - ((playButtonRect.width * 3) + (2 * spacingBetweenMenuButtons))/2;
		chapterButtonRect.x = playButtonRect.x + playButtonRect.width + spacingBetweenMenuButtons;
		settingsButtonRect.x = chapterButtonRect.x + chapterButtonRect.width + spacingBetweenMenuButtons;
		
		playButtonTextRect = playButtonRect;
		// Each caption sits directly below its button and is widened equally on both sides so it
		// stays centred; the play caption gets 30 scaled pixels a side, the others 10.
		playButtonTextRect.y += playButtonRect.height;
		playButtonTextRect.x -= (30 * scaleFactor);
		playButtonTextRect.width += (30 * scaleFactor) * 2;
		
		chapterButtonTextRect = chapterButtonRect;
		chapterButtonTextRect.y += chapterButtonRect.height;
		chapterButtonTextRect.x -= (10 * scaleFactor);
		chapterButtonTextRect.width += (10 * scaleFactor) * 2;
		
		settingsButtonTextRect = settingsButtonRect;
		settingsButtonTextRect.y += settingsButtonRect.height;
		settingsButtonTextRect.x -= (10 * scaleFactor);
		settingsButtonTextRect.width += (10 * scaleFactor) * 2;
		
		highScoresButtonRect = new Rect(0, 0, highScoresButtonImage.width * scaleFactor, highScoresButtonImage.height * scaleFactor);
		// Flush with the right screen edge, at the same bottom gap as the main buttons.
		highScoresButtonRect.x = Screen.width - highScoresButtonRect.width;
		highScoresButtonRect.y = Screen.height - highScoresButtonRect.height - spacingOfButtonsFromScreenBottom;
		
		// Full-width band centred vertically: on a 1024x768 screen at scale 1 with size 200 it
		// runs from y 184 to 584.
		selectionMenuBackgroundRect = new Rect(0, (Screen.height/2) - (selectionMenuBackgroundSize * scaleFactor), Screen.width, (selectionMenuBackgroundSize * 2) * scaleFactor);
		selectionMenuContentRect = selectionMenuBackgroundRect;
		
		// Rects from here on are relative to the band, because the panels draw them inside
		// GUI.BeginGroup on the content rect.
		trainingTitleRect = new Rect(0, (selectionMenuContentRect.height/2) - (125 * scaleFactor), selectionMenuContentRect.width, selectionMenuContentRect.height);
		trainingButtonYesRect = new Rect(0, (selectionMenuContentRect.height/2) - (50 * scaleFactor), shurikenButtonImage.width * scaleFactor, shurikenButtonImage.height * scaleFactor);
		// Yes and No mirror each other about the band's centre, each 40 scaled pixels from it.
		trainingButtonYesRect.x = selectionMenuContentRect.width/2 - trainingButtonYesRect.width - (40 * scaleFactor);
		trainingButtonNoRect = new Rect(selectionMenuContentRect.width/2 + (40 * scaleFactor), trainingButtonYesRect.y, shurikenButtonImage.width * scaleFactor, shurikenButtonImage.height * scaleFactor);
		
		trainingButtonYesTextRect = trainingButtonYesRect;
		trainingButtonYesTextRect.y += trainingButtonYesRect.height;
		trainingButtonNoTextRect = trainingButtonNoRect;
		trainingButtonNoTextRect.y += trainingButtonNoRect.height;
		
		nameEntryTitleRect = new Rect(0, 0, 800 * scaleFactor, 50 * scaleFactor);
		nameEntryTitleRect.x = selectionMenuContentRect.width/2 - (nameEntryTitleRect.width / 2);
		nameEntryTitleRect.y = 80 * scaleFactor;
		// The name field is half the title's width and centred under it.
		nameEntryFieldRect = new Rect(0, 0, nameEntryTitleRect.width/2, 65 * scaleFactor);
		nameEntryFieldRect.x = selectionMenuContentRect.width/2 - (nameEntryFieldRect.width / 2);
		nameEntryFieldRect.y = nameEntryTitleRect.y + nameEntryTitleRect.height + (30 * scaleFactor);
		
		nameEntryContinueButtonRect = nameEntryFieldRect;
		nameEntryContinueButtonRect.y = nameEntryFieldRect.y + nameEntryFieldRect.height + (40 * scaleFactor);
		
		// Every chapter image is drawn at the size of the first chapter's image.
		chapterImageRect = new Rect(0, 0, chapters[0].levelSelectionImage.width * scaleFactor, chapters[0].levelSelectionImage.height * scaleFactor );
		chapterImageRect.x = selectionMenuContentRect.width / 2 - chapterImageRect.width / 2;
		chapterImageRect.y = selectionMenuContentRect.height / 2 - chapterImageRect.height / 2;
		originalChapterImageRectX = chapterImageRect.x;
		
		// The back button copies the image rect so it has the same width, and sits 20 scaled
		// pixels under it.
		chapterBackButtonRect = chapterImageRect;
		chapterBackButtonRect.y += chapterImageRect.height + (20 * scaleFactor);
		
		chapterLeftButtonRect = new Rect(0, 0, chapterLeftButtonImage.width * scaleFactor, chapterLeftButtonImage.height * scaleFactor);
		// The arrows are drawn after GUI.EndGroup in screen coordinates, so the band's y is added;
		// x needs no offset because the band starts at screen x 0.
		chapterLeftButtonRect.y = selectionMenuContentRect.y + (selectionMenuContentRect.height / 2) - (chapterLeftButtonRect.height / 2);
		chapterLeftButtonRect.x = chapterImageRect.x - chapterLeftButtonRect.width - (30 * scaleFactor);
		
		chapterRightButtonRect = new Rect(0, 0, chapterRightButtonImage.width * scaleFactor, chapterRightButtonImage.height * scaleFactor);
		chapterRightButtonRect.y = selectionMenuContentRect.y + (selectionMenuContentRect.height / 2) - (chapterRightButtonRect.height / 2);
		chapterRightButtonRect.x = chapterImageRect.x + chapterImageRect.width + (30 * scaleFactor);
		
		settingsSensitivityTextRect = new Rect(0, 0, selectionMenuContentRect.width, 45 * scaleFactor);
		settingsSensitivityTextRect.y = 30 * scaleFactor;
		// Each settings row is a 45 px label line with a 397x42 slider centred right under it,
		// rows 20 px apart, all scaled.
		settingsSensitivitySliderRect = new Rect(0, 0, 397 * scaleFactor, 42 * scaleFactor);
		settingsSensitivitySliderRect.x = selectionMenuContentRect.width / 2 - (settingsSensitivitySliderRect.width / 2);
		settingsSensitivitySliderRect.y = settingsSensitivityTextRect.y + settingsSensitivityTextRect.height;
		
		settingsSoundFxTextRect = new Rect(0, 0, selectionMenuContentRect.width, 45 * scaleFactor);
		settingsSoundFxTextRect.y = settingsSensitivitySliderRect.y + settingsSensitivitySliderRect.height + 20 * scaleFactor;
		settingsSoundFxSliderRect = new Rect(0, 0, 397 * scaleFactor, 42 * scaleFactor);
		settingsSoundFxSliderRect.x = selectionMenuContentRect.width / 2 - (settingsSoundFxSliderRect.width / 2);
		settingsSoundFxSliderRect.y = settingsSoundFxTextRect.y + settingsSoundFxTextRect.height;
		
		settingsMusicTextRect = new Rect(0, 0, selectionMenuContentRect.width, 45 * scaleFactor);
		settingsMusicTextRect.y = settingsSoundFxSliderRect.y + settingsSoundFxSliderRect.height + 20 * scaleFactor;
		settingsMusicSliderRect = new Rect(0, 0, 397 * scaleFactor, 42 * scaleFactor);
		settingsMusicSliderRect.x = selectionMenuContentRect.width / 2 - (settingsMusicSliderRect.width / 2);
		settingsMusicSliderRect.y = settingsMusicTextRect.y + settingsMusicTextRect.height;
		
		settingsDefaultsButtonRect = new Rect(0, 0, 120 * scaleFactor, 50 * scaleFactor);
		settingsDefaultsButtonRect.x = settingsMusicSliderRect.x;
		settingsDefaultsButtonRect.y = settingsMusicSliderRect.y + settingsMusicSliderRect.height + (20 * scaleFactor);
		
		settingsDoneButtonRect = new Rect(0, 0, 120 * scaleFactor, 50 * scaleFactor);
		settingsDoneButtonRect.x = (settingsMusicSliderRect.x + settingsMusicSliderRect.width) - settingsDoneButtonRect.width;
		settingsDoneButtonRect.y = settingsDefaultsButtonRect.y;
		
		settingsBackButtonRect = new Rect(0, 0, 120 * scaleFactor, 50 * scaleFactor);
		// Centred under the music slider; it uses the done button's width, which is the same 120
		// scaled pixels.
		settingsBackButtonRect.x = (settingsMusicSliderRect.x + settingsMusicSliderRect.width/2) - (settingsDoneButtonRect.width/2);
		settingsBackButtonRect.y = settingsDoneButtonRect.y;
		
		// load in fonts
		int fontSize = (int)(26.0f * scaleFactor);
		// Sizes are clamped to 16–45 and the font is loaded from Resources by the name fontBase, a
		// space and the size, so an asset must exist for each size that can result; at scale 0.5
		// the text font comes out 13 and is raised to 16.
		if ( fontSize < 16 ){
			fontSize = 16;
		}
		if ( fontSize > 45 ){
			fontSize = 45;
		}
		textFont = Resources.Load(PersistentGameData.fontBase + " " + System.Convert.ToString(fontSize), typeof(Font)) as Font;
		// A missing font is only logged; the menu still draws.
		if ( textFont == null ){
			Debug.LogError("Font size not found!");
		}
		
		fontSize = (int)(30.0f * scaleFactor);
		if ( fontSize < 16 ){
			fontSize = 16;
		}
		if ( fontSize > 45 ){
			fontSize = 45;
		}
		buttonFont = Resources.Load(PersistentGameData.fontBase + " " + System.Convert.ToString(fontSize), typeof(Font)) as Font;
		if ( buttonFont == null ){
			Debug.LogError("Font size not found!");
		}	
		
		// At scale 1 this already reaches the 45 cap, so wider screens reuse the same name field
		// font.
		fontSize = (int)(45.0f * scaleFactor);
		if ( fontSize < 16 ){
			fontSize = 16;
		}
		if ( fontSize > 45 ){
			fontSize = 45;
		}
		nameFieldFont = Resources.Load(PersistentGameData.fontBase + " " + System.Convert.ToString(fontSize), typeof(Font)) as Font;
		if ( nameFieldFont == null ){
			Debug.LogError("Font size not found!");
		}	
	}
	
	/// <summary>
	/// Draw the first menu options
	/// </summary>
	
	private void DrawMenuIcons(){
		
		// The skin is shared by every OnGUI, so button backgrounds are set here each frame,
		// overriding what other panels left.
		GUI.skin.button.normal.background = shurikenButtonImage;
		GUI.skin.button.hover.background = shurikenButtonImage;
		GUI.skin.button.active.background = shurikenButtonImage;
		
		GUI.skin.label.font = textFont;
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		// Buttons have no text; their captions are separate labels drawn below them.
		if ( GUI.Button(playButtonRect, string.Empty) ){
			soundPlayer.PlayRandomAudioAsSFX();
			// With a save, stored data is loaded and its level handed to a new FadeOut. Without
			// one, players who finished the game get the training prompt and everyone else must
			// enter a name first.
			if ( hasSavedGame ){
				PersistentGameData.chapterPlay = false;
				PersistentGameData.LoadGameData();
				// Adding FadeOut is what leaves the menu; the target level is set right after
				// AddComponent returns.
				FadeOut g = gameObject.AddComponent<FadeOut>();
				g.levelNumberToSwitchTo = PersistentGameData.level;
			} else {
				if ( PersistentGameData.gameCompleted == true ){
					currentMenu = 3;
				} else {
					currentMenu = 4;
				}
			}
		}
			
		if ( hasSavedGame ){
			GUI.Label(playButtonTextRect, "Resume");
		} else {
			GUI.Label(playButtonTextRect, "New Game");
		}
		
		if ( GUI.Button(chapterButtonRect, string.Empty)){
			soundPlayer.PlayRandomAudioAsSFX();
			currentMenu = 1;
		}
		GUI.Label (chapterButtonTextRect, "Chapter");
		
		if ( GUI.Button(settingsButtonRect, string.Empty) ){
			soundPlayer.PlayRandomAudioAsSFX();
			currentMenu = 2;
		}
		GUI.Label(settingsButtonTextRect, "Settings");

		// display our high scores button
		GUI.skin.button.normal.background = highScoresButtonImage;
		GUI.skin.button.hover.background = highScoresButtonImage;
		GUI.skin.button.active.background = highScoresButtonImage;
		if ( GUI.Button(highScoresButtonRect, string.Empty) ){
			soundPlayer.PlayRandomAudioAsSFX();
			// Looked up by exact object name; the leaderboard component is enabled while this menu
			// stays on panel 0.
			LeaderBoard lBoard = GameObject.Find("1 Leader Board").GetComponent<LeaderBoard>();
			lBoard.enabled = true;
		}
	}
	
	/// <summary>
	/// Draw the settings menu.
	/// </summary>
	
	private void DrawSettingsMenu(){
		
		// Background is drawn in screen coordinates, before the group starts.
		GUI.DrawTexture(selectionMenuBackgroundRect, selectionMenuBackgroundImage);
		
		GUI.BeginGroup(selectionMenuContentRect);
		
			GUI.skin.label.font = textFont;
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
		
			// Sensitivity
			GUI.skin.horizontalSlider.normal.background = horizontalSliderImage;
			GUI.skin.horizontalSlider.stretchWidth = true;
			GUI.skin.horizontalSlider.stretchHeight = true;
			GUI.skin.horizontalSlider.fixedWidth = 0.0f;
			GUI.skin.horizontalSlider.fixedHeight = 0.0f;
			GUI.skin.horizontalSliderThumb.normal.background = horizontalSliderThumb;
			GUI.skin.horizontalSliderThumb.hover.background = horizontalSliderThumb;
			GUI.skin.horizontalSliderThumb.active.background = horizontalSliderThumb;
			GUI.skin.horizontalSliderThumb.stretchWidth = true;
			GUI.skin.horizontalSliderThumb.stretchHeight = true;
			GUI.skin.horizontalSliderThumb.fixedWidth = 0.0f;
			GUI.skin.horizontalSliderThumb.fixedHeight = 0.0f;
			// The thumb has no fixed width, so its left padding sets its width, here equal to the
			// slider's height.
			GUI.skin.horizontalSliderThumb.padding = new RectOffset((int)(settingsSensitivitySliderRect.height), 0, 0, 0);
			GUI.skin.horizontalSliderThumb.border = new RectOffset(0, 0, 0, 0);
			GUI.skin.horizontalSliderThumb.margin = new RectOffset(0, 0, 0, 0);
			GUI.skin.horizontalSliderThumb.overflow = new RectOffset(0, 0, 0, 0);
			GUI.Label(settingsSensitivityTextRect, "SENSITIVITY");	
			// Sensitivity range depends on the tablet flag set in Awake.
			if ( tablet ){
				PersistentGameData.controlSensitivity = GUI.HorizontalSlider(settingsSensitivitySliderRect, PersistentGameData.controlSensitivity, 1.0f, 8.0f);
			} else {
				PersistentGameData.controlSensitivity = GUI.HorizontalSlider(settingsSensitivitySliderRect, PersistentGameData.controlSensitivity, 1.0f, 4.0f);
			}
			// SFX
			GUI.Label(settingsSoundFxTextRect, "SOUND FX");	
			// The stored SFX volume changes while dragging, but the audio source only takes it
			// when Back is pressed.
			PersistentGameData.sfxVolume = GUI.HorizontalSlider(settingsSoundFxSliderRect, PersistentGameData.sfxVolume, 0, 1.0f);
		
			// Music
			GUI.Label(settingsMusicTextRect, "MUSIC");	
			// Music range is 0–0.5 and is applied to the music source every frame, so changes are
			// heard while dragging.
			PersistentGameData.musicVolume = GUI.HorizontalSlider(settingsMusicSliderRect, PersistentGameData.musicVolume, 0, 0.5f);
			musicAudioSource.volume = PersistentGameData.musicVolume;
		
			GUI.skin.button.font = buttonFont;
			GUI.skin.button.alignment = TextAnchor.UpperCenter;
			// Null backgrounds make these text-only buttons.
			GUI.skin.button.normal.background = null;
			GUI.skin.button.hover.background = null;
			GUI.skin.button.active.background = null;
			
			if ( GUI.Button(settingsBackButtonRect, "Back") ){
				// Settings are saved and the SFX volume applied before the click sound, so the
				// click plays at the new volume.
				PersistentGameData.SaveGameSettings();
				currentMenu = 0;
				audio.volume = PersistentGameData.sfxVolume;
				soundPlayer.PlayRandomAudioAsSFX();
			}
			
		GUI.EndGroup();
		
		
	}
	
	/// <summary>
	/// Draw the training menu.
	/// </summary>
	
	private void DrawTrainingMenu(){
		
		GUI.DrawTexture(selectionMenuBackgroundRect, selectionMenuBackgroundImage);
		
		GUI.BeginGroup(selectionMenuContentRect);
		
			GUI.skin.label.font = textFont;
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			GUI.Label(trainingTitleRect, "PLAY TRAINING LEVEL?");
		
			GUI.skin.button.normal.background = shurikenButtonImage;
			GUI.skin.button.hover.background = shurikenButtonImage;
			GUI.skin.button.active.background = shurikenButtonImage;
			// Yes starts scene 2 and No starts scene 1; both clear chapter play and comic and save
			// game data before fading.
			if ( GUI.Button(trainingButtonYesRect, string.Empty ) ){
				PersistentGameData.chapterPlay = false;
				PersistentGameData.comic = 0;
				PersistentGameData.level = 2;
				PersistentGameData.SaveGameData();
				FadeOut fout = gameObject.AddComponent<FadeOut>();
				fout.levelNumberToSwitchTo = PersistentGameData.level;
			}
			GUI.Label(trainingButtonYesTextRect, "Yes");
			if ( GUI.Button(trainingButtonNoRect, string.Empty) ){
				PersistentGameData.chapterPlay = false;
				PersistentGameData.comic = 0;
				PersistentGameData.level = 1;
				PersistentGameData.SaveGameData();
				FadeOut fout = gameObject.AddComponent<FadeOut>();
				fout.levelNumberToSwitchTo = PersistentGameData.level;
			}
			GUI.Label(trainingButtonNoTextRect, "No");
			
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Draw the name entry screen.
	/// </summary>
	
	private void DrawNameEntryScreen(){
		
		GUI.DrawTexture(selectionMenuBackgroundRect, selectionMenuBackgroundImage);
		
		GUI.BeginGroup(selectionMenuContentRect);
		
			GUI.skin.label.font = textFont;
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			GUI.Label(nameEntryTitleRect, "ENTER YOUR NAME FOR THE LEADERBOARD");
			
			GUI.skin.textField.font = nameFieldFont;
			GUI.skin.textField.alignment = TextAnchor.MiddleLeft;
			// TextField returns the edited string each frame, written straight back into
			// PersistentGameData.
			PersistentGameData.playerName = GUI.TextField(nameEntryFieldRect, PersistentGameData.playerName);
			
			// Trimmed every frame, so characters typed past 15 never stay.
			if ( PersistentGameData.playerName.Length > 15 ){
				PersistentGameData.playerName = PersistentGameData.playerName.Substring(0, 15);
			}
			
			GUI.skin.button.normal.background = null;
			GUI.skin.button.hover.background = null;
			GUI.skin.button.active.background = null;
			GUI.skin.button.font = textFont;
			GUI.skin.button.alignment = TextAnchor.UpperCenter;
			if ( GUI.Button(nameEntryContinueButtonRect, "Continue") ){
				// A name that is empty, under three characters or holding anything but letters,
				// digits and spaces is replaced by Ninja plus a random number from 0 to 9999998,
				// and the screen stays open; that name passes every check, so a second Continue
				// accepts it. 'Al' becomes, for example, 'Ninja 42'.
				if ( PersistentGameData.playerName == string.Empty || PersistentGameData.playerName.Length < 3 || !VerifyNameString(PersistentGameData.playerName)){
					PersistentGameData.playerName = "Ninja " + System.Convert.ToString(Random.Range(0, 9999999));
				} else {
					soundPlayer.PlayRandomAudioAsSFX();
					PersistentGameData.chapterPlay = false;
					PersistentGameData.comic = 0;
					// An accepted name starts scene 2 with comic 0, saving analytics settings and
					// game data before the fade.
					PersistentGameData.level = 2;
					PersistentGameData.SaveAnalyticsSettings();
					PersistentGameData.SaveGameData();
					
					FadeOut fout = gameObject.AddComponent<FadeOut>();
					fout.levelNumberToSwitchTo = PersistentGameData.level;
				}
			}
			
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Draw the chapter menu
	/// </summary>
	
	private void DrawChapterMenu(){

		GUI.DrawTexture(selectionMenuBackgroundRect, selectionMenuBackgroundImage);
		
		GUI.BeginGroup(selectionMenuContentRect);
		
			GUI.skin.label.font = textFont;
			GUI.skin.label.alignment = TextAnchor.LowerCenter;
			
			// A chapter is playable only when its sceneIdentifier is below highestCompletedLevel:
			// with 5, scenes up to 4 are open and scene 5 is locked. The label numbers chapters
			// from 1 by array position.
			if ( chapters[displayChapterIndex].sceneIdentifier >= PersistentGameData.highestCompletedLevel ){
				GUI.DrawTexture(chapterImageRect, chapterLockedImage);
				GUI.Label(chapterImageRect, "Level " + System.Convert.ToString(displayChapterIndex+1) + (" Locked"));
			} else {
				
				GUI.skin.button.normal.background = chapters[displayChapterIndex].levelSelectionImage;
				GUI.skin.button.hover.background = chapters[displayChapterIndex].levelSelectionImage;
				GUI.skin.button.active.background = chapters[displayChapterIndex].levelSelectionImage;
				
				// During a slide the image is drawn as a plain texture, so it cannot be clicked.
				if ( switchingChapter ){
					GUI.DrawTexture(chapterImageRect, chapters[displayChapterIndex].levelSelectionImage);
				} else {
					if ( GUI.Button(chapterImageRect, string.Empty) ){
						soundPlayer.PlayRandomAudioAsSFX();
						// Chapter play resets the run's score, hit counts, power, combo and
						// waypoint, then takes level and comic from the chapter entry.
						PersistentGameData.chapterPlay = true;
						PersistentGameData.score = 0;
						PersistentGameData.hits = 0;
						PersistentGameData.misses = 0;
						PersistentGameData.powerLevel = 0;
						PersistentGameData.comboScore = 0;
						PersistentGameData.waypoint = string.Empty;
						PersistentGameData.level = chapters[displayChapterIndex].sceneIdentifier;
						PersistentGameData.comic = chapters[displayChapterIndex].comicIdentifier;
						
						FadeOut fout = gameObject.AddComponent<FadeOut>();
						fout.levelNumberToSwitchTo = chapters[displayChapterIndex].sceneIdentifier;
					}
				}
				
			}
			
			GUI.skin.button.normal.background = null;
			GUI.skin.button.hover.background = null;
			GUI.skin.button.active.background = null;
			GUI.skin.button.font = textFont;
			GUI.skin.button.alignment = TextAnchor.UpperCenter;
			if ( GUI.Button(chapterBackButtonRect, "Back") ){
				soundPlayer.PlayRandomAudioAsSFX();
				currentMenu = 0;
			}
			
		GUI.EndGroup();
		
		// Arrows are shown by selectedChapter, not the displayed one: no left arrow at index 0 and
		// no right arrow at the last index.
		if ( selectedChapter - 1 > -1 ){
			GUI.skin.button.normal.background = chapterLeftButtonImage;
			GUI.skin.button.hover.background = chapterLeftButtonImage;
			GUI.skin.button.active.background = chapterLeftButtonImage;
			if ( GUI.Button(chapterLeftButtonRect, string.Empty) ){
				// Presses during a slide are dropped, so when the coroutine starts selectedChapter
				// differs from displayChapterIndex by exactly one.
				if ( !switchingChapter){
					soundPlayer.PlayRandomAudioAsSFX();
					selectedChapter--;
					StartCoroutine(DoSwitchChapter());
				}
			}
		}
		
		if ( selectedChapter + 1 < chapters.Length ){
			GUI.skin.button.normal.background = chapterRightButtonImage;
			GUI.skin.button.hover.background = chapterRightButtonImage;
			GUI.skin.button.active.background = chapterRightButtonImage;
			if ( GUI.Button(chapterRightButtonRect, string.Empty) ){
				if ( !switchingChapter){
					soundPlayer.PlayRandomAudioAsSFX();
					selectedChapter++;
					StartCoroutine(DoSwitchChapter());
				}
			}
		}
			
	}
	
	/// <summary>
	/// Move left or right through chapters.
	/// </summary>
	
	private IEnumerator DoSwitchChapter(){
		switchingChapter = true;
		
		// A higher selected index moves the image out to the left and brings the new one in from
		// the right; otherwise the mirror image.
		if ( selectedChapter > displayChapterIndex ){
			// going right
			while ( chapterImageRect.x > -chapterImageRect.width ){
				yield return new WaitForEndOfFrame();
				// The speed is in screen widths per second. At chapterAnimationSpeed 2 on a 1024 px
				// screen, each frame at 60 frames per second moves about 34 pixels.
				chapterImageRect.x -= Time.deltaTime * chapterAnimationSpeed * Screen.width;
			}
		
			chapterImageRect.x = -chapterImageRect.width;
			// The shown chapter is swapped while the image is off screen, then it restarts at the
			// right edge; the group clips drawing to the band.
			displayChapterIndex = selectedChapter;
			chapterImageRect.x = (float)Screen.width;
		
			while ( chapterImageRect.x > originalChapterImageRectX ){
				yield return new WaitForEndOfFrame();
				chapterImageRect.x -= Time.deltaTime * chapterAnimationSpeed * Screen.width;
			}
			// Snapped back because the last step usually overshoots the resting x.
			chapterImageRect.x = originalChapterImageRectX;
		} else {
			// going left
			while ( chapterImageRect.x < Screen.width ){
				yield return new WaitForEndOfFrame();
				chapterImageRect.x += Time.deltaTime * chapterAnimationSpeed * Screen.width;
			}
		
			chapterImageRect.x = (float)Screen.width;
			displayChapterIndex = selectedChapter;
			chapterImageRect.x = -chapterImageRect.width;
		
			while ( chapterImageRect.x < originalChapterImageRectX ){
				yield return new WaitForEndOfFrame();
				chapterImageRect.x += Time.deltaTime * chapterAnimationSpeed * Screen.width;
			}
			chapterImageRect.x = originalChapterImageRectX;
		}
		
		// Arrow presses and chapter clicks are accepted again.
		switchingChapter = false;
		
		yield return null;
		
	}
	
	/// <summary>
	/// Verifies the name string.
	/// </summary>
	/// <returns><c>true</c> if this instance is only made up of valid characters; otherwise, <c>false</c>.</returns>
	/// <param name="nameString">Name string.</param>
	
	private bool VerifyNameString(string nameString){
		// Starts valid and fails on the first character not found in the list; an empty string is
		// never looped over and returns true, though the caller rejects empty names first.
		bool isValid = true;
		bool charValid = false;
		
		string validList = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789" + " ";
		
		// Each character is searched for linearly in the list, so 'Ann 2' passes while 'Ann_2'
		// fails at the underscore.
		for ( int j = 0; j < nameString.Length; j++){
			charValid = false;
			for ( int k = 0; k < validList.Length; k++){
				if ( nameString[j] == validList[k]){
					charValid = true;
					break;
				}
			}
			if ( !charValid ){
				isValid = false;
				break;
			}
		}
		
		return isValid;
	}
	
}
