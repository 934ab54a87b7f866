/*
 * Draws the touch HUD for the player's weapon and turns touches on its buttons into
 * WeaponController calls. The HUD holds the score and pause button, crosshair, shoot and block
 * buttons, and a power bar with the current shuriken and combo read-outs. CalculateInterfaceSize
 * lays out every rect once in Awake, scaled from a reference width. DoMonitorInput then polls
 * touches, resizes the power bar and starts combo displays each frame, while OnGUI draws from the
 * state it leaves. Name-started fade coroutines drive fadeValue, which dims the whole HUD; input
 * is ignored while fading, and fading out disables the component until it is enabled again.
 */
using UnityEngine;
using System.Collections;

public class WeaponsInterface : MonoBehaviour
{
	public float referenceResolutionWidth = 1024f;
	public Texture2D pauseAndScoreButtonImage;
	public Texture2D crossHairImage;
	public Texture2D shootButtonImageUp;
	public Texture2D shootButtonImageDown;
	public Texture2D blockButtonImageUp;
	public Texture2D blockButtonImageDown;
	public Texture2D powerBarHolderImage;
	public Texture2D powerBarMetalImage;
	public Texture2D powerBarThunderImage;
	public Texture2D powerBarFireImage;
	public Texture2D metalShurikenImage;
	public Texture2D thunderShurikenImage;
	public Texture2D fireShurikenImage;
	public Texture2D comboGreatImage;
	public Texture2D comboAmazingImage;
	public AnimationCurve comboScalingCurve;
	public bool autoShoot;
	public float fadeInSpeed = 0.75f;
	[System.NonSerialized]
	public Rect shootButtonRect;
	[System.NonSerialized]
	public Rect blockButtonRect;
	private WeaponController weaponControlScript;
	private PauseMenu pauseScript;
	private Rect crossHairRect;
	private Rect powerBarHolderRect;
	private Rect powerBarInternalRect;
	private Rect powerBarRect;
	private Rect shurikenDisplayRect;
	private Rect scoreMultiplierRect;
	private Rect scoreDisplayRect;
	private Rect pauseAndScoreButtonRect;
	private Rect comboDisplayRect;
	private bool shootButtonIsDown;
	private bool blockButtonIsDown;
	/// <summary>
	/// This is Screen.width divided by referenceResolutionWidth; images are drawn at their own
	/// pixel size when the two match.
	/// </summary>
	private float scaleFactor = 1f;
	private Touch t;
	private Font scoreTextFont;
	private Font powerBarTextFont;
	private Color fadeColor;
	/// <summary>
	/// This is true from startup until the first fade-in completes, and during every later fade.
	/// While it is true, touches are ignored and OnGUI applies fadeValue as alpha.
	/// </summary>
	private bool fading = true;
	private float fadeValue;
	private float comboTimeCount;
	private float comboAnimationDuration;
	private float comboImageHeight;
	private bool comboHitDisplayVisible;
	private bool comboImageDisplayVisible;
	private bool comboWasAmazing;
	private int comboHitsDisplay;
	
	private void Awake()
	{
		weaponControlScript = GameObject.FindWithTag("Player").GetComponent<WeaponController>();
		pauseScript = transform.root.GetComponentInChildren<PauseMenu>();

		CalculateInterfaceSize();
	}
	
	private void Start()
	{
		StartCoroutine(DoFadeInFirst());
		StartCoroutine(DoMonitorInput());
	}
	
	private IEnumerator DoMonitorInput()
	{
		while(true)
		{
			if(!fading && Input.touchCount > 0)
			{
				// Both pressed flags are rebuilt from scratch each frame from the touches
				// currently on screen.
				shootButtonIsDown = false;
				blockButtonIsDown = false;
				for(int i = 0; i < Input.touchCount; i++)
				{
					t = Input.GetTouch(i);
					
					if(t.phase == TouchPhase.Began)
					{
						// Touch positions count y from the bottom and GUI rects from the top, so y
						// is flipped: on a 768-pixel-high screen a touch at y 100 tests GUI y 668.
						if(shootButtonRect.Contains(new Vector2(t.position.x, Screen.height - t.position.y)))
						{
							// Without autoShoot, only a fresh touch fires, and at most once per
							// frame even if several fingers land on the button.
							if(!autoShoot && !shootButtonIsDown)
								weaponControlScript.Shoot();
								
							shootButtonIsDown = true;
						}
						
						// A new touch on the shoot button cannot also trigger a block; a shoot
						// button held by another finger does not stop one.
						if(!shootButtonRect.Contains(new Vector2(t.position.x, Screen.height - t.position.y)) && !blockButtonIsDown)
						{
							if(blockButtonRect.Contains(new Vector2(t.position.x, Screen.height - t.position.y)))
							{
								weaponControlScript.Block();
								blockButtonIsDown = true;
							}
						}
					}
					else
					{
						// Held or moving touches only keep a button drawn as pressed; they never
						// call Block, and they call Shoot only through autoShoot below.
						if(shootButtonRect.Contains(new Vector2(t.position.x, Screen.height - t.position.y)))
						{
							shootButtonIsDown = true;
						}
						else if(blockButtonRect.Contains(new Vector2(t.position.x, Screen.height - t.position.y)))
						{
							blockButtonIsDown = true;
						}
					}
				}
			}
			else
			{
				shootButtonIsDown = false;
				blockButtonIsDown = false;
			}
			
			if(autoShoot && shootButtonIsDown)
			{
				weaponControlScript.Shoot();
			}
			
			// Each shuriken fills the bar over 50 power levels counted from its own offset: at
			// power 75 with the thunder shuriken the width is (75-50)/50, half the holder.
			if(weaponControlScript.currentShuriken == ShurikenType.MetalShuriken)
			{
				powerBarRect.width = (powerBarHolderRect.width/50f)*PersistentGameData.powerLevel;
			}
			else  if(weaponControlScript.currentShuriken == ShurikenType.ThunderShuriken)
			{
				powerBarRect.width = (powerBarHolderRect.width/50f)*(PersistentGameData.powerLevel-50);
			}
			else if(weaponControlScript.currentShuriken == ShurikenType.FireShuriken)
			{
				powerBarRect.width = (powerBarHolderRect.width/50f)*(PersistentGameData.powerLevel-100);
			}			

			// A streak above two hits starts one combo display; the visibility flags stop a second
			// one from starting while it runs.
			if(weaponControlScript.consecutiveHits > 2 && !comboHitDisplayVisible && !comboImageDisplayVisible)
			{
				StartCoroutine(DoMonitorCombo());
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	private void OnGUI()
	{		
		GUI.depth = 3;
		
		if(fading)
		{
			// While fading, the GUI colour's alpha is replaced with fadeValue, so every control
			// drawn below is dimmed together.
			fadeColor = GUI.color;
			fadeColor.a = fadeValue;
			GUI.color = fadeColor;
		}

		GUI.skin.button.normal.background = pauseAndScoreButtonImage;
		GUI.skin.button.hover.background = pauseAndScoreButtonImage;
		GUI.skin.button.active.background = pauseAndScoreButtonImage;
		
		if(GUI.Button(pauseAndScoreButtonRect, string.Empty))
		{
			pauseScript.enabled = true;
		}
		
		GUI.skin.label.font = scoreTextFont;
		GUI.skin.label.alignment = TextAnchor.UpperRight;
		GUI.Label(scoreDisplayRect, System.Convert.ToString(PersistentGameData.score));
		
		if(comboHitDisplayVisible)
		{
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.Label(comboDisplayRect, System.Convert.ToString(comboHitsDisplay) + " HITS");
		}
		else if(comboImageDisplayVisible)
		{
			if(comboWasAmazing)
			{
				GUI.DrawTexture(comboDisplayRect, comboAmazingImage);
			}
			else
			{
				GUI.DrawTexture(comboDisplayRect, comboGreatImage);
			}
		}
		
		GUI.DrawTexture(crossHairRect, crossHairImage);
		
		if(shootButtonIsDown)
		{
			GUI.DrawTexture(shootButtonRect, shootButtonImageDown);
		}
		else
		{
			GUI.DrawTexture(shootButtonRect, shootButtonImageUp);
		}
		
		if(blockButtonIsDown)
		{
			GUI.DrawTexture(blockButtonRect, blockButtonImageDown);
		}
		else
		{
			GUI.DrawTexture(blockButtonRect, blockButtonImageUp);
		}
		
		GUI.DrawTexture(powerBarHolderRect, powerBarHolderImage);
		
		GUI.skin.label.font = powerBarTextFont;
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		
		if(weaponControlScript.currentShuriken == ShurikenType.MetalShuriken)
		{
			// The group clips to powerBarRect, whose width tracks power, while the texture inside
			// keeps the full holder width, so the bar is cropped rather than squeezed.
			GUI.BeginGroup(powerBarRect);
				GUI.DrawTexture(powerBarInternalRect, powerBarMetalImage);
			GUI.EndGroup();
			GUI.DrawTexture(shurikenDisplayRect, metalShurikenImage);
			GUI.Label(scoreMultiplierRect, "x" + System.Convert.ToString(PersistentGameData.powerLevel));
		}
		else if(weaponControlScript.currentShuriken == ShurikenType.ThunderShuriken)
		{
			GUI.BeginGroup(powerBarRect);
				GUI.DrawTexture(powerBarInternalRect, powerBarThunderImage);
			GUI.EndGroup();
			GUI.DrawTexture(shurikenDisplayRect, thunderShurikenImage);
			GUI.Label(scoreMultiplierRect, "x" + System.Convert.ToString(PersistentGameData.powerLevel));
		}
		else if(weaponControlScript.currentShuriken == ShurikenType.FireShuriken)
		{
			GUI.BeginGroup(powerBarRect);
				GUI.DrawTexture(powerBarInternalRect, powerBarFireImage);
			GUI.EndGroup();
			GUI.DrawTexture(shurikenDisplayRect, fireShurikenImage);
			GUI.Label(scoreMultiplierRect, "x" + System.Convert.ToString(PersistentGameData.powerLevel));
		}
	}
	
	public void FadeOutForSpeechBubble()
	{
		if(fading)
		{
			// Name-based stops reach only coroutines started by name, which both fades are;
			// DoFadeInFirst is not stopped.
			StopCoroutine("DoFadeOut");
			StopCoroutine("DoFadeIn");
		}
		
		StartCoroutine("DoFadeOut");
	}
	
	/// <summary>
	/// Runs on every enable, including the first, so on startup DoFadeIn raises fadeValue while
	/// DoFadeInFirst waits for it.
	/// </summary>
	private void OnEnable()
	{
		if(fading)
		{
			StopCoroutine("DoFadeOut");
			StopCoroutine("DoFadeIn");
		}
		
		StartCoroutine("DoFadeIn");
	}
	
	private IEnumerator DoMonitorCombo()
	{
		comboWasAmazing = false;
		comboHitDisplayVisible = true;
		
		while(weaponControlScript.consecutiveHits > 2)
		{
			comboHitsDisplay = weaponControlScript.consecutiveHits;	
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(1.0f);
		comboHitDisplayVisible = false;
		
		comboImageDisplayVisible = true;
		
		// More than six hits counts as amazing: a streak ending at 7 shows the amazing image, and
		// one ending at 5 shows great.
		if(comboHitsDisplay > 6)
		{
			comboWasAmazing = true;
		}
		
		comboTimeCount = 0;
		ResizeComboImageRect(comboScalingCurve.Evaluate(comboTimeCount));
		
		// The image is scaled by comboScalingCurve over the curve's full length in seconds, read
		// from its last key.
		while(comboTimeCount < comboAnimationDuration)
		{
			yield return new WaitForEndOfFrame();
			ResizeComboImageRect(comboScalingCurve.Evaluate(comboTimeCount));
			comboTimeCount += Time.deltaTime;
		}
		
		comboImageDisplayVisible = false;
	}
	
	/// <summary>
	/// Waits for the fade-in that OnEnable starts by name, then also enables player movement and
	/// every behaviour on the boss, if there is one. A speech bubble's fade-out can stop that fade,
	/// and this waits until the fade-in after the speech has finished.
	/// </summary>
	private IEnumerator DoFadeInFirst()
	{
		fading = true;
		while(fadeValue < 1.0f)
		{
			yield return new WaitForEndOfFrame();
		}
		
		fadeValue = 1.0f;
		
		yield return new WaitForEndOfFrame();
		
		// Player movement and any boss behaviours are switched on here, once this first fade has
		// completed.
		GameObject.FindWithTag("Player").GetComponent<MovementController>().enabled = true;
		
		GameObject bossObject = GameObject.FindWithTag("Boss");
		
		if(bossObject != null)
		{
			MonoBehaviour[] behaviours = bossObject.GetComponentsInChildren<MonoBehaviour>();
				
			for(int i = 0; i < behaviours.Length; i++)
			{
				behaviours[i].enabled = true;
			}
		}
			
		fading = false;
		
		yield return null;
	}

	private IEnumerator DoFadeIn()
	{
		fading = true;
		while(fadeValue < 1.0f)
		{
			// At 2 per second, a fade from 0 to 1 takes about half a second.
			fadeValue += 2f * Time.deltaTime;
			
			yield return new WaitForEndOfFrame();
		}
		
		fadeValue = 1.0f;
		
		yield return new WaitForEndOfFrame();
		
		fading = false;
		
		yield return null;
	}
	
	private IEnumerator DoFadeOut()
	{
		fading = true;
		while(fadeValue > 0.0f)
		{
			fadeValue -= 2f * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		// Disabling the component stops OnGUI from drawing the HUD; enabling it again runs
		// OnEnable, which fades back in.
		enabled = false;
		yield return null;
	}
	
	private void CalculateInterfaceSize()
	{
		// At 2048 pixels wide the factor is 2, so fonts would be 52 pixels but are clamped to 45.
		// At 480 wide, 26 × 0.47 gives 12, which is raised to the minimum of 16.
		scaleFactor = Screen.width/referenceResolutionWidth;
	
		int newFontPixelSize = (int)(26f*scaleFactor);
	
		if(newFontPixelSize < 16)
			newFontPixelSize = 16;
		
		if(newFontPixelSize > 45)
			newFontPixelSize = 45;
	
		// The font asset is looked up by fontBase, a space and the pixel size, so an asset is
		// needed for each size the clamp can produce.
		powerBarTextFont = Resources.Load(PersistentGameData.fontBase + " " + System.Convert.ToString(newFontPixelSize), typeof(Font)) as Font;
		
		if(powerBarTextFont == null)
		{
			Debug.LogError("Font size not found!");
		}
		
		newFontPixelSize = (int)(26f*scaleFactor);
		
		if(newFontPixelSize < 16)
			newFontPixelSize = 16;
		
		if(newFontPixelSize > 45)
			newFontPixelSize = 45;
	
		scoreTextFont = Resources.Load(PersistentGameData.fontBase + " " + System.Convert.ToString(newFontPixelSize), typeof(Font)) as Font;
		
		if(scoreTextFont == null)
		{
			Debug.LogError("Font size not found!");
		}
		
		pauseAndScoreButtonRect = new Rect(0, 0, pauseAndScoreButtonImage.width*scaleFactor, pauseAndScoreButtonImage.height*scaleFactor);
		
		// The pause-and-score button sits in the top-right corner. The score text shares its area,
		// narrowed by 70 scaled pixels on the right and lowered by 10.
		pauseAndScoreButtonRect.x = Screen.width - pauseAndScoreButtonRect.width;

		scoreDisplayRect = pauseAndScoreButtonRect;
		scoreDisplayRect.width -= 70f*scaleFactor;
		scoreDisplayRect.y += 10f*scaleFactor;
		
		comboDisplayRect = new Rect(0, 0, comboAmazingImage.width*scaleFactor, comboAmazingImage.height*scaleFactor);
		comboDisplayRect.x = scoreDisplayRect.x;
		comboDisplayRect.y = scoreDisplayRect.y + scoreDisplayRect.height + (10f*scaleFactor);
		
		// This needs a curve with at least one key; the last key's time is the length of the combo
		// animation.
		comboAnimationDuration = comboScalingCurve.keys[comboScalingCurve.length-1].time;
		comboImageHeight = comboAmazingImage.height*scaleFactor;
		
		ResizeComboImageRect(1f);
		
		crossHairRect = new Rect(0, 0, crossHairImage.width*scaleFactor, crossHairImage.height*scaleFactor);
		crossHairRect.x = (Screen.width/2) - (crossHairRect.width/2f);
		crossHairRect.y = (Screen.height/2) - (crossHairRect.height/2f);
		
		shootButtonRect = new Rect(0, 0, shootButtonImageUp.width*scaleFactor, shootButtonImageUp.height*scaleFactor);
		// The shoot button sits at the bottom-right with an unscaled 10-pixel margin, and block is
		// stacked directly above it at the same size.
		shootButtonRect.x = Screen.width - shootButtonRect.width - 10f;
		shootButtonRect.y = Screen.height - shootButtonRect.height - 10f;
		
		blockButtonRect = shootButtonRect;
		blockButtonRect.y -= blockButtonRect.height;
		
		powerBarHolderRect = new Rect(0, 0, powerBarHolderImage.width*scaleFactor, powerBarHolderImage.height*scaleFactor);
		powerBarHolderRect.x = (Screen.width/2) - (powerBarHolderRect.width/2f);
		powerBarHolderRect.y = Screen.height - powerBarHolderRect.height - (15f*scaleFactor);
		
		shurikenDisplayRect = new Rect(0, 0, metalShurikenImage.width*scaleFactor, metalShurikenImage.height*scaleFactor);
		// The shuriken icon is centred on the bar holder's left edge at the bottom of the screen,
		// and the holder is then recentred vertically on the icon.
		shurikenDisplayRect.x = powerBarHolderRect.x - (shurikenDisplayRect.width/2f);
		shurikenDisplayRect.y = Screen.height - shurikenDisplayRect.height;
		
		powerBarHolderRect.y = (shurikenDisplayRect.y + (shurikenDisplayRect.height/2f)) - (powerBarHolderRect.height/2f);
		
		powerBarInternalRect = new Rect(0, 0, powerBarHolderRect.width, powerBarHolderRect.height);
		
		powerBarRect = powerBarHolderRect;
		// This is a starting width only; DoMonitorInput recomputes it every frame from the current
		// shuriken.
		powerBarRect.width = (powerBarHolderRect.width/100f)*PersistentGameData.powerLevel;
		
		scoreMultiplierRect = new Rect(powerBarHolderRect.x + powerBarHolderRect.width + (5f*scaleFactor), powerBarHolderRect.y - (7f*scaleFactor), 80f*scaleFactor, 50f*scaleFactor);
	}
	
	private void ResizeComboImageRect(float newScale)
	{
		// Scales the combo image about a fixed centre: horizontally under the middle of the score
		// area, and vertically within a slot one full image high. With comboImageHeight 100 and
		// newScale 0.5, the image is 50 high and starts 25 below the slot's top.
		comboDisplayRect = new Rect(0, 0, (comboAmazingImage.width*scaleFactor)*newScale, (comboAmazingImage.height*scaleFactor)*newScale);
		comboDisplayRect.x = (scoreDisplayRect.x + (scoreDisplayRect.width/2f)) - (comboDisplayRect.width/2f);
		comboDisplayRect.y = scoreDisplayRect.y + scoreDisplayRect.height + ((comboImageHeight/2f) - (comboDisplayRect.height/2f));
	}
	
}
