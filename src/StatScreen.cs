/*
 * Runs an end-of-round results sequence drawn entirely with immediate-mode GUI. A white flash
 * fades out the game and its audio, the main camera is turned off, two background images
 * cross-fade, and a second flash reveals a score panel whose four lines count up one after
 * another. Start reads the totals from PersistentGameData and launches DoStatScreenSequence, which
 * advances the alpha and display fields that OnGUI reads every frame. Update and the coroutine
 * share breakCount: a first tap after the panel appears skips the counting, and a later tap
 * enables endObjectToEnable once.
 */
using UnityEngine;
using System;
using System.Collections;

public class StatScreen : MonoBehaviour
{
	//=============================================================================================================================
	// VARIABLES
	//=============================================================================================================================
	
	// PUBLIC -----------------------------------------------------------------------------------------------------------------
	public Texture2D backgroundImageA;
	public Texture2D backgroundImageB;
	public Texture2D roundClearImage;
	
	/// <summary>
	/// Activated by a tap once counting is finished or skipped; Update guards it with switching so
	/// it is enabled only once.
	/// </summary>
	public GameObject endObjectToEnable;
	
	/// <summary>
	/// Screen width divided by this gives scaleFactor, so at 2048 pixels wide every scaled size and
	/// offset doubles.
	/// </summary>
	public float referenceResolutionWidth = 1024f;
	
	public float musicFadeOutSpeed = 2.0f;
	/// <summary>
	/// Seconds held with the camera off before the results backgrounds appear.
	/// </summary>
	public float musicSilenceWait = 1.0f;
	/// <summary>
	/// Alpha units per second for the first flash and the matching drop in music and effects
	/// volume; at 2 the flash takes about half a second.
	/// </summary>
	public float fadeOutOfGameSpeed = 2.0f;
	/// <summary>
	/// Rate for fading the first flash away and raising this object's own audio volume.
	/// </summary>
	public float fadeIntoStatsScreenSpeed = 3.0f;
	
	public float pauseBeforeBackgroundTransition = 1.0f;
	public float backgroundTransitionSpeed = 1.0f;
	public float pauseBeforeSecondFlash = 1.0f;
	public float secondFlashSpeed = 2.0f;
	/// <summary>
	/// Alpha that background B is cut to while the second flash is fully white, so it sits dimmed
	/// behind the score text.
	/// </summary>
	public float backgroundAlphaAfterFlash = 0.4f;
	public float secondsToCountEachScore = 0.5f;
	
	// PRIVATE ----------------------------------------------------------------------------------------------------------------
	
	// Textures
	
	private Texture2D whitePixel;
	private Texture2D blackPixel;
	
	private Touch t;
	
	private Font textFont;
	
	private Color tempColor;
	
	// Rects
	
	private Rect imageRect;
	private Rect screenRect;
	private Rect roundClearImageRect;
	private Rect scoreRect;
	private Rect comboRect;
	private Rect accuracyBonusRect;
	private Rect totalRect;
	
	// Variables
	private float scaleFactor = 1;
	/// <summary>
	/// Drawn last in OnGUI, so at 1 it covers everything; the sequence raises and lowers it twice.
	/// </summary>
	private float whiteFlashAlpha = 0.0f;
	private float backgroundAlphaA = 0.0f;
	private float backgroundAlphaB = 0.0f;
	private float statsAlpha = 0.0f;
	
	/// <summary>
	/// Values OnGUI prints; they climb toward the fields below while counting.
	/// </summary>
	private int scoreDisplay = 0;
	private int comboBonusDisplay = 0;
	private int accuracyBonusDisplay = 0;
	private int totalDisplay = 0;
	
	/// <summary>
	/// Final values, set once in Start.
	/// </summary>
	private int score = 0;
	private int comboBonus = 0;
	private int accuracyBonus = 0;
	private int total = 0;
	
	/// <summary>
	/// Per-second increment for the line being counted, recomputed before each line.
	/// </summary>
	private float valuesIncreaseSpeed = 5000;
	
	/// <summary>
	/// Turned on after the camera is disabled, so black shows wherever the backgrounds don't cover.
	/// </summary>
	private bool drawBlackBackground = false;
	/// <summary>
	/// Set by the first qualifying tap or at the end of the coroutine; the counting loops stop when
	/// it is true, and Update then treats the next tap as the request to move on.
	/// </summary>
	private bool breakCount = false;
	private bool switching = false;
	
	/// <summary>
	/// True once the second flash has faded; Update ignores touches before then.
	/// </summary>
	private bool comicFinished = false;
	
	// Sounds
	private AudioSource soundEffectsPlayer;
	private AudioSource musicPlayer;
	
	
	
	//=============================================================================================================================
	// MONO BEHAVIOUR FUNCTIONS
	//=============================================================================================================================
	
	void Awake()
	{
		// Both players are looked up by scene path; the sequence fades their volume out.
		musicPlayer = GameObject.Find("Audio/Music Track").audio;
		soundEffectsPlayer = GameObject.Find("Audio/Sound FX").audio;
		
		// Layout and textures are built here, so the rects exist before the first OnGUI call.
		Initialise();
	}
	
	void Start()
	{
		// Get score values
		
		score = PersistentGameData.score;
		
		comboBonus = PersistentGameData.comboScore;
		
		// Ratio of hits to misses (at least one), times 1000, truncated to int. For example, 30 hits
		// and 10 misses give 3000.
		accuracyBonus = (int)(((float)PersistentGameData.hits / (float)Mathf.Max(1, PersistentGameData.misses)) * 1000);
		
		total = score + comboBonus + accuracyBonus;
		
		StartCoroutine(DoStatScreenSequence());
	}
	
	void Update()
	{
		if(comicFinished)
		{
			// Only a single finger counts, and only on the frame it lifts.
			if(Input.touchCount == 1)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					// The first qualifying tap only sets breakCount, which the coroutine reads to
					// jump every remaining line to its final value; the next tap enables the end
					// object.
					if(breakCount)
					{
						if(!switching)
						{
							endObjectToEnable.SetActiveRecursively(true);
							
							switching = true;
						}
					}
					else
					{
						breakCount = true;
					}
				}
			}
		}
	}
	
	void OnGUI()
	{
		// A lower depth draws above a higher one, so GUI scripts with depth below 2 render over
		// this screen.
		GUI.depth = 2;
		
		if(drawBlackBackground)
		{
			GUI.DrawTexture(screenRect, blackPixel);
		}
		
		// Draw backgrounds
		tempColor = GUI.color;
		// Each layer overwrites the alpha of GUI.color rather than multiplying it, so draw order
		// alone decides what shows on top.
		tempColor.a = backgroundAlphaA;
		GUI.color = tempColor;
		
		// Wide screens draw the image at its scaled pixel size, centred; narrower ones fit it to
		// the whole screen keeping its aspect.
		if(Screen.width > 1000)
		{
			GUI.DrawTexture(imageRect, backgroundImageA);
		}
		else
		{
			GUI.DrawTexture(screenRect, backgroundImageA, ScaleMode.ScaleToFit);
		}
		
		tempColor = GUI.color;
		tempColor.a = backgroundAlphaB;
		GUI.color = tempColor;
		
		if(Screen.width > 1000)
		{
			GUI.DrawTexture(imageRect, backgroundImageB);
		}
		else
		{
			GUI.DrawTexture(screenRect, backgroundImageB, ScaleMode.ScaleToFit);
		}
		
		tempColor = GUI.color;
		tempColor.a = statsAlpha;
		GUI.color = tempColor;
		
		// The panel image and all label text share statsAlpha, which jumps from 0 to 1 under the
		// second flash.
		GUI.DrawTexture(roundClearImageRect, roundClearImage);
		
		// Set font
		GUI.skin.label.font = textFont;
		
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		
		// Each row draws twice into the same rect, the caption left-aligned and the number
		// right-aligned, so they sit at opposite ends.
		GUI.Label(scoreRect, "Score");
		
		GUI.skin.label.alignment = TextAnchor.UpperRight;
		
		GUI.Label(scoreRect, Convert.ToString(scoreDisplay));
		
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		
		GUI.Label(comboRect, "Combo Bonus");
		
		GUI.skin.label.alignment = TextAnchor.UpperRight;
		
		GUI.Label(comboRect, Convert.ToString(comboBonusDisplay));
		
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		
		GUI.Label(accuracyBonusRect, "Accuracy Bonus");
		
		GUI.skin.label.alignment = TextAnchor.UpperRight;
		
		GUI.Label(accuracyBonusRect, Convert.ToString(accuracyBonusDisplay));
		
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		
		GUI.Label(totalRect, "Total");
		
		GUI.skin.label.alignment = TextAnchor.UpperRight;
		
		GUI.Label(totalRect, Convert.ToString(totalDisplay));
		
		// Draw white flash screen
		
		tempColor = GUI.color;
		tempColor.a = whiteFlashAlpha;
		GUI.color = tempColor;
		
		// Drawn last so the flash covers every layer.
		GUI.DrawTexture(screenRect, whitePixel);
	}
	
	
	
	//=============================================================================================================================
	// CUSTOM FUNCTIONS
	//=============================================================================================================================
	
	void Initialise()
	{
		// Screen width over the reference width; at 768 pixels with a 1024 reference this is 0.75.
		scaleFactor = Screen.width / referenceResolutionWidth;
		
		// Textures
		
		whitePixel = new Texture2D(1, 1);
		whitePixel.SetPixel(0,0, Color.white);
		// Apply with makeNoLongerReadable true uploads the pixel and drops the CPU copy.
		whitePixel.Apply(false, true);
		
		blackPixel = new Texture2D(1, 1);
		blackPixel.SetPixel(0,0, Color.black);
		blackPixel.Apply(false, true);	
		
		// Rects
		
		screenRect = new Rect(0, 0, Screen.width, Screen.height);
		
		// Above 1000 pixels wide the panel is laid out under a centred background rect; otherwise
		// the panel image is doubled in size.
		if(Screen.width > 1000)
		{
			imageRect = new Rect(0, 0, backgroundImageA.width * scaleFactor, backgroundImageA.height * scaleFactor);
			imageRect.x = Screen.width/2 - imageRect.width/2;
			imageRect.y = Screen.height/2 - imageRect.height/2;
			
			roundClearImageRect = new Rect(0, 0, roundClearImage.width * scaleFactor, roundClearImage.height * scaleFactor);
			roundClearImageRect.x = Screen.width/2f - roundClearImageRect.width/2;
			// The panel starts 80 scaled pixels below the top of the background image.
			roundClearImageRect.y = imageRect.y + 80 * scaleFactor;
			
			scoreRect = roundClearImageRect;
			// Rows follow the panel image: score 25 scaled pixels below it and inset 15 on each
			// side, then combo and accuracy 2 pixels apart, then total after a 25 pixel gap.
			scoreRect.y += roundClearImageRect.height + 25 * scaleFactor;
			scoreRect.x += 15 * scaleFactor;
			scoreRect.width -= 30 * scaleFactor;
			scoreRect.height = 35 * scaleFactor;
			
			comboRect = scoreRect;
			comboRect.y += scoreRect.height + 2 * scaleFactor;
			
			accuracyBonusRect = comboRect;
			accuracyBonusRect.y += comboRect.height + 2 * scaleFactor;
			
			totalRect = accuracyBonusRect;
			totalRect.y += accuracyBonusRect.height + 25 * scaleFactor;
			
			// Font size scales from 26 and is clamped to 16..45, e.g. 1280 wide gives scaleFactor
			// 1.25 and size 32; the font is loaded by fontBase plus that number, so one must exist
			// for every size reached.
			int fontSize = (int)(26f * scaleFactor);
			
			if(fontSize < 16)
			{
				fontSize = 16;
			}
			
			if(fontSize > 45)
			{
				fontSize = 45;
			}
			
			textFont = Resources.Load(PersistentGameData.fontBase + " " + Convert.ToString(fontSize), typeof(Font)) as Font;
			
			if(textFont == null)
			{
				Debug.LogError("Font size not found!");
			}
		}
		else
		{
			roundClearImageRect = new Rect(0, 0, roundClearImage.width * 2 * scaleFactor, roundClearImage.height * 2  * scaleFactor);
			roundClearImageRect.x = Screen.width/2 - roundClearImageRect.width/2;
			// imageRect is not assigned on this path, so it is still the zero rect and the panel
			// starts 80 scaled pixels from the top of the screen.
			roundClearImageRect.y = imageRect.y + 80 * scaleFactor;
			
			scoreRect = roundClearImageRect;
			scoreRect.y += roundClearImageRect.height + 25 * scaleFactor;
			scoreRect.x += 15 * scaleFactor;
			scoreRect.width -= 30 * scaleFactor;
			scoreRect.height = 70 * scaleFactor;
			
			comboRect = scoreRect;
			comboRect.y += scoreRect.height + 2 * scaleFactor;
			
			accuracyBonusRect = comboRect;
			accuracyBonusRect.y += comboRect.height + 2 * scaleFactor;
			
			totalRect = accuracyBonusRect;
			totalRect.y += accuracyBonusRect.height + 25 * scaleFactor;
			
			// Double base size for the doubled layout; 800 wide gives 0.78125 * 52 = 40.625, so
			// size 40.
			int fontSize = (int)(52f * scaleFactor);
			
			if(fontSize < 16)
			{
				fontSize = 16;
			}
			
			if(fontSize > 45)
			{
				fontSize = 45;
			}
			
			textFont = Resources.Load(PersistentGameData.fontBase + " " + Convert.ToString(fontSize), typeof(Font)) as Font;
			
			if(textFont == null)
			{
				Debug.LogError("Font size not found!");
			}
		}
	}
	
	
	// Coroutines ========================================================================================
	
	IEnumerator DoStatScreenSequence()
	{
		// The flash rises and both players lose the same amount of volume each frame; alpha is not
		// clamped and may end slightly above 1.
		while(whiteFlashAlpha < 1.0f)
		{
			whiteFlashAlpha += Time.deltaTime * fadeOutOfGameSpeed;
			
			musicPlayer.volume -= Time.deltaTime * fadeOutOfGameSpeed;
			
			soundEffectsPlayer.volume -= Time.deltaTime * fadeOutOfGameSpeed;
			
			yield return new WaitForEndOfFrame();
		}
		
		// With the camera off, only GUI drawing is visible from here on.
		Camera.main.enabled = false;
		
		yield return new WaitForSeconds(musicSilenceWait);
		
		drawBlackBackground = true;
		
		backgroundAlphaA = 1.0f;
		
		// This object's own AudioSource plays the results track, starting from silence.
		audio.volume = 0.0f;
		
		audio.Play();
		
		while(whiteFlashAlpha > 0.0f)
		{
			whiteFlashAlpha -= Time.deltaTime * fadeIntoStatsScreenSpeed;
			
			audio.volume += Time.deltaTime * fadeIntoStatsScreenSpeed;
			
			// Volume climbs until it is capped at the player's music setting.
			if(audio.volume > PersistentGameData.musicVolume)
			{
				audio.volume = PersistentGameData.musicVolume;
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(pauseBeforeBackgroundTransition);
		
		// Cross-fade: B gains exactly what A loses each frame, until B reaches 1.
		while(backgroundAlphaB < 1.0f)
		{
			backgroundAlphaB += Time.deltaTime * backgroundTransitionSpeed;
			
			backgroundAlphaA -= Time.deltaTime * backgroundTransitionSpeed;
			
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(pauseBeforeSecondFlash);
		
		while(whiteFlashAlpha < 1.0f)
		{
			whiteFlashAlpha += Time.deltaTime * secondFlashSpeed;
			
			yield return new WaitForEndOfFrame();
		}
		
		// These changes happen while the flash is fully white, so the dimmed background and the
		// panel appear as the flash clears.
		backgroundAlphaB = backgroundAlphaAfterFlash;
		
		statsAlpha = 1.0f;
		
		while(whiteFlashAlpha > 0.0f)
		{
			whiteFlashAlpha -= Time.deltaTime * secondFlashSpeed;
			
			yield return new WaitForEndOfFrame();
		}
		
		// Taps now register in Update.
		comicFinished = true;
		
		// The rate makes each line take about secondsToCountEachScore. For example, 10000 over 0.5
		// s is 20000 per second, or about 333 per frame at 60 fps; a line counts at least 1 a frame.
		valuesIncreaseSpeed = (float)score/secondsToCountEachScore;
				
		// The display may overshoot by up to one step, so it is set to the exact value after the
		// loop; a zero score skips the loop.
		while(scoreDisplay < score)
		{
			if(breakCount)
			{
				break;
			}
			
			scoreDisplay += Mathf.Max(1, (int)(Time.deltaTime * valuesIncreaseSpeed));
			
			yield return new WaitForEndOfFrame();
		}
		
		// Runs whether the loop finished or broke, so a skip shows the final number at once.
		scoreDisplay = score;
		
		valuesIncreaseSpeed = (float)comboBonus/secondsToCountEachScore;
		
		while(comboBonusDisplay < comboBonus)
		{
			if(breakCount)
			{
				break;
			}
			
			comboBonusDisplay += Mathf.Max(1, (int)(Time.deltaTime * valuesIncreaseSpeed));
			
			yield return new WaitForEndOfFrame();
		}
		
		comboBonusDisplay = comboBonus;
		
		valuesIncreaseSpeed = (float)accuracyBonus/secondsToCountEachScore;
		
		while(accuracyBonusDisplay < accuracyBonus)
		{
			if(breakCount)
			{
				break;
			}
			
			accuracyBonusDisplay += Mathf.Max(1, (int)(Time.deltaTime * valuesIncreaseSpeed));
			
			yield return new WaitForEndOfFrame();
		}
		
		accuracyBonusDisplay = accuracyBonus;
		
		// A short pause before the total, only when counting was not skipped.
		if(!breakCount)
		{
			yield return new WaitForSeconds(0.15f);
		}
		
		// The total appears at once, without counting.
		totalDisplay = total;
		
		// Makes the next tap in Update enable the end object even if no skip tap came.
		breakCount = true;
		
		yield return null;
	}
}
