/*
 * Plays a closing sequence drawn with immediate-mode GUI. A white flash reveals a background, a
 * translucent bar shows two images animated by AnimationCurves, then a dimming overlay brings in
 * three message blocks one by one. Awake builds the 1x1 textures and all rects and reads each
 * curve's length from its last key; Start launches DoSequence, which changes the alpha fields and
 * starts the two curve coroutines in parallel. OnGUI draws from those fields each frame. After the
 * last block is fully shown, Update turns a tap into either an external link or a single FadeOut
 * to level 0.
 */
using UnityEngine;
using System.Collections;

public class ThanksForPlaying : MonoBehaviour
{
	//=============================================================================================================================
	// VARIABLES
	//=============================================================================================================================
	
	// PUBLIC -----------------------------------------------------------------------------------------------------------------
	public Texture2D backgroundImage;
	public Texture2D adventureContinuesImage;
	public Texture2D inNextFreeUpdateImage;
	public Texture2D thanksForPlayingImage;
	public Texture2D appreciateYourSupportImage;
	public Texture2D followUsOnImage;
	public Texture2D facebookIconImage;
	public Texture2D twitterIconImage;
	
	/// <summary>
	/// Scale of the upper text over time: grows from nothing to 1.05 by 0.5 s, settles to 1 by 0.53
	/// s, then shrinks to 0.8 at 5 s; the last key's time sets the animation length.
	/// </summary>
	public AnimationCurve adventureContinuesScale = new AnimationCurve(
		new Keyframe(0.0f, 0.0f), 
		new Keyframe(0.5f, 1.05f), 
		new Keyframe(0.53f, 1.0f), 
		new Keyframe(5.0f, 0.8f)
		);
	/// <summary>
	/// Horizontal offset in reference pixels from the centred position, multiplied by scaleFactor:
	/// starts 1050 to the right, arrives at 1 s, drifts 100 left by 3 s, and returns to centre at 5
	/// s.
	/// </summary>
	public AnimationCurve inNextFreeUpdateLeftRightMovement = new AnimationCurve(
		new Keyframe(0.0f, 1050.0f), 
		new Keyframe(1.0f, 0.0f), 
		new Keyframe(3.0f, -100f), 
		new Keyframe(5.0f, 0.0f)
		);
	
	public float referenceResolutionWidth = 1024f;
	
	/// <summary>
	/// Alpha units per second for the opening flash in each direction; at 3 each way takes about a
	/// third of a second.
	/// </summary>
	public float flashSpeed = 3.0f;
	
	// PRIVATE ----------------------------------------------------------------------------------------------------------------
	
	// Textures
	
	private Texture2D whitePixel;
	private Texture2D blackPixel;
	/// <summary>
	/// Its pixel is black at alpha 0.5, so even at full GUI alpha the bar and overlay stay
	/// see-through.
	/// </summary>
	private Texture2D opaqueBlackPixel;
	
	private Touch t;
	
	private Color tempColor;
	
	// Rects
	
	private Rect screenRect;
	private Rect opaqueBarRect;
	private Rect adventureContRect;
	private Rect inNextFreeUpdateRect;
	private Rect thanksForPlayingRect;
	private Rect appreciateYourSupportRect;
	private Rect followUsOnRect;
	private Rect facebookIconRect;
	private Rect twitterIconRect;
	
	// Variables
	private float scaleFactor = 1;
	/// <summary>
	/// Each alpha is driven by DoSequence and read by OnGUI; a layer is skipped while its alpha is
	/// 0.
	/// </summary>
	private float whiteScreenAlpha = 0.0f;
	private float opaqueBarAlpha = 0.0f;
	private float opaqueScreenAlpha = 0.0f;
	private float thanksForPlayingAlpha = 0.0f;
	private float appreciateYourSupportAlpha = 0.0f;
	private float followUsAlpha = 0.0f;
	
	/// <summary>
	/// Text height at scale 1, kept so that resizing holds the text's vertical centre fixed.
	/// </summary>
	private float adventureContImageHeight;
	
	/// <summary>
	/// Animation lengths taken from each curve's last key time, 5 s for the defaults.
	/// </summary>
	private float adventureContAnimationDuration;
	private float adventureContTimeCount;
	
	private float inNextFreeUpdateAnimationDuration;
	private float inNextFreeUpdateTimeCount;
	
	/// <summary>
	/// False until the first flash peaks; before that OnGUI fills the screen with black.
	/// </summary>
	private bool backgroundOn = false;
	
	
	
	//=============================================================================================================================
	// MONO BEHAVIOUR FUNCTIONS
	//=============================================================================================================================
	
	void Awake()
	{
		InitialiseRects();
		
		// A curve with no keys would make this index out of range, so each curve needs at least
		// one key.
		adventureContAnimationDuration = adventureContinuesScale.keys[adventureContinuesScale.length - 1].time;
		inNextFreeUpdateAnimationDuration = inNextFreeUpdateLeftRightMovement.keys[inNextFreeUpdateLeftRightMovement.length - 1].time;
	}
	
	void Start()
	{	
		StartCoroutine(DoSequence());
	}
	
	void Update()
	{
		// Input is accepted only after followUsAlpha is set to exactly 1 and while no FadeOut
		// exists, so only one fade can start.
		if(followUsAlpha == 1.0f && GetComponent<FadeOut>() == null)
		{
			if(Input.touchCount > 0)
			{
				t = Input.GetTouch(0);
				
				// Only the first touch is read, on the frame it begins.
				if(t.phase == TouchPhase.Began)
				{
					// Tap the facebook icon
					if(facebookIconRect.Contains(new Vector2(t.position.x, Screen.height - t.position.y)))
					{
						Application.OpenURL("http://www.facebook.com/pages/Example-Studio/100000000000000");
					}
					// Tap the twitter icon
					else if(twitterIconRect.Contains(new Vector2(t.position.x, Screen.height - t.position.y)))
					{
						Application.OpenURL("http://twitter.com/ExampleStudio");
					}
					// Tap anywhere else
					else
					{
						// Any other tap adds the one FadeOut, which switches to level 0.
						FadeOut fadeOut = gameObject.AddComponent<FadeOut>();
				
						fadeOut.levelNumberToSwitchTo = 0;
					}
				}
			}
		}
	}
	
	void OnGUI()
	{
		// A lower depth draws above a higher one, so this screen covers GUI using depth 2 or more.
		GUI.depth = 1;
		
		if(backgroundOn)
		{
			// ScaleAndCrop fills the whole screen, cutting off whatever part of the image
			// overflows.
			GUI.DrawTexture(screenRect, backgroundImage, ScaleMode.ScaleAndCrop);
		}
		else
		{
			GUI.DrawTexture(screenRect, blackPixel);
		}
		
		if(opaqueBarAlpha > 0.0f)
		{
			tempColor = GUI.color;
			tempColor.a = opaqueBarAlpha;
			GUI.color = tempColor;
			
			// The bar and both images share opaqueBarAlpha.
			GUI.DrawTexture(opaqueBarRect, opaqueBlackPixel);
			
			GUI.DrawTexture(adventureContRect, adventureContinuesImage);
		
			GUI.DrawTexture(inNextFreeUpdateRect, inNextFreeUpdateImage);
		}
		
		if(opaqueScreenAlpha > 0.0f)
		{
			tempColor = GUI.color;
			tempColor.a = opaqueScreenAlpha;
			GUI.color = tempColor;
			
			// The three message blocks are nested under the overlay, so they show only while the
			// overlay's alpha is above 0; each replaces the alpha of GUI.color with its own.
			GUI.DrawTexture(screenRect, opaqueBlackPixel);
		
			if(thanksForPlayingAlpha > 0.0f)
			{
				tempColor = GUI.color;
				tempColor.a = thanksForPlayingAlpha;
				GUI.color = tempColor;
				
				GUI.DrawTexture(thanksForPlayingRect, thanksForPlayingImage);
			}
		
			if(appreciateYourSupportAlpha > 0.0f)
			{
				tempColor = GUI.color;
				tempColor.a = appreciateYourSupportAlpha;
				GUI.color = tempColor;
				
				GUI.DrawTexture(appreciateYourSupportRect, appreciateYourSupportImage);
			}
			
			if(followUsAlpha > 0.0f)
			{
				tempColor = GUI.color;
				tempColor.a = followUsAlpha;
				GUI.color = tempColor;
				
				GUI.DrawTexture(followUsOnRect, followUsOnImage);
				GUI.DrawTexture(facebookIconRect, facebookIconImage);
				GUI.DrawTexture(twitterIconRect, twitterIconImage);
			}
		}
		
		if(whiteScreenAlpha > 0.0f)
		{
			tempColor = GUI.color;
			tempColor.a = whiteScreenAlpha;
			GUI.color = tempColor;
			
			// Drawn last so the flash covers everything.
			GUI.DrawTexture(screenRect, whitePixel);
		}
	}
	
	
	
	//=============================================================================================================================
	// CUSTOM FUNCTIONS
	//=============================================================================================================================
	
	// Flow control ==================================================================================================================
	
	IEnumerator DoSequence()
	{
		while(whiteScreenAlpha < 1.0f)
		{
			whiteScreenAlpha += Time.deltaTime * flashSpeed;
			
			yield return new WaitForEndOfFrame();
		}
		
		// Clamped because the loop overshoots; the next loop starts from exactly 1.
		whiteScreenAlpha = 1.0f;
		
		// Swapped while the screen is fully white, so the change is hidden.
		backgroundOn = true;
		
		while(whiteScreenAlpha > 0.0f)
		{
			whiteScreenAlpha -= Time.deltaTime * flashSpeed;
			
			yield return new WaitForEndOfFrame();
		}
		
		whiteScreenAlpha = 0.0f;
		
		// Zero scale hides the text until the zoom starts, and the curve's offset at time 0 puts
		// the second image far to the right; at 1024 wide its x lands 1050 pixels past the centred
		// position, beyond the screen's right edge.
		ResizeAdventureContinuesRect(0);
		
		inNextFreeUpdateRect.x = (Screen.width/2f - inNextFreeUpdateRect.width/2) + inNextFreeUpdateLeftRightMovement.Evaluate(0) * scaleFactor;
		
		while(opaqueBarAlpha < 1.0f)
		{
			// These loops wait a frame before each step, so each 0-to-1 fade at 2 per second takes
			// about half a second.
			yield return new WaitForEndOfFrame();
			
			opaqueBarAlpha += Time.deltaTime * 2;
		}
		
		opaqueBarAlpha = 1.0f;
		
		StartCoroutine(ZoomInAdventureText());
		
		StartCoroutine(NextFreeUpdateAnimation());
		
		// Both curve coroutines run in parallel; this waits for the longer one, 5 s with the
		// defaults.
		yield return new WaitForSeconds(Mathf.Max(adventureContAnimationDuration, inNextFreeUpdateAnimationDuration));
		
		while(opaqueScreenAlpha < 1.0f)
		{
			yield return new WaitForEndOfFrame();
			
			opaqueScreenAlpha += Time.deltaTime * 2;
			// The bar fades out at the same rate the full-screen overlay fades in.
			opaqueBarAlpha -= Time.deltaTime * 2;
		}
		
		opaqueScreenAlpha = 1.0f;
		
		opaqueBarAlpha = 0.0f;
		
		while(thanksForPlayingAlpha < 1.0f)
		{
			yield return new WaitForEndOfFrame();
			
			thanksForPlayingAlpha += Time.deltaTime * 2;
		}
		
		thanksForPlayingAlpha = 1.0f;
		
		yield return new WaitForSeconds(1.0f);
		
		while(appreciateYourSupportAlpha < 1.0f)
		{
			yield return new WaitForEndOfFrame();
			
			appreciateYourSupportAlpha += Time.deltaTime * 2;
		}
		
		appreciateYourSupportAlpha = 1.0f;
		
		yield return new WaitForSeconds(1.0f);
		
		while(followUsAlpha < 1.0f)
		{
			yield return new WaitForEndOfFrame();
			
			followUsAlpha += Time.deltaTime * 2;
		}
		
		followUsAlpha = 1.0f;
		
		yield return null;
	}
	
	IEnumerator NextFreeUpdateAnimation()
	{
		inNextFreeUpdateTimeCount = 0.0f;
		
		// The curve is sampled before the time advances, so the last sample falls a little short
		// of the curve's end.
		while(inNextFreeUpdateTimeCount < inNextFreeUpdateAnimationDuration)
		{
			yield return new WaitForEndOfFrame();
			
			// Recentres each frame, then adds the curve's offset in scaled pixels.
			inNextFreeUpdateRect.x = (Screen.width/2f - inNextFreeUpdateRect.width/2) + inNextFreeUpdateLeftRightMovement.Evaluate(inNextFreeUpdateTimeCount) * scaleFactor;
		
			inNextFreeUpdateTimeCount += Time.deltaTime;
		}
		
		yield return null;
	}
	
	IEnumerator ZoomInAdventureText()
	{
		adventureContTimeCount = 0.0f;
		
		while(adventureContTimeCount < adventureContAnimationDuration)
		{
			yield return new WaitForEndOfFrame();
			
			// Resizes around a fixed centre using the curve's scale at this time.
			ResizeAdventureContinuesRect(adventureContinuesScale.Evaluate(adventureContTimeCount));
			
			adventureContTimeCount += Time.deltaTime;
		}
		
		yield return null;
	}
	
	
	// Utility ==================================================================================================================
	
	void InitialiseRects()
	{
		// Width over the reference; at 1024 wide every image draws at its own pixel size.
		scaleFactor = Screen.width / referenceResolutionWidth;
		
		// Textures
		
		whitePixel = new Texture2D(1, 1);
		whitePixel.SetPixel(0,0, Color.white);
		whitePixel.Apply(false, true);
		
		blackPixel = new Texture2D(1, 1);
		blackPixel.SetPixel(0,0, Color.black);
		blackPixel.Apply(false, true);
		
		opaqueBlackPixel = new Texture2D(1, 1);
		opaqueBlackPixel.SetPixel(0,0,new Color(0.0f, 0.0f, 0.0f, 0.5f));
		opaqueBlackPixel.Apply(false, true);		
		
		// Rects
		
		screenRect = new Rect(0, 0, Screen.width, Screen.height);
				
		adventureContImageHeight = adventureContinuesImage.height * scaleFactor;
		
		// The full-size text rect comes first, because the image below it and the bar are laid out
		// against it.
		ResizeAdventureContinuesRect(1);
		
		inNextFreeUpdateRect = new Rect(0, 0, inNextFreeUpdateImage.width * scaleFactor, inNextFreeUpdateImage.height * scaleFactor);
		inNextFreeUpdateRect.x = Screen.width/2f - inNextFreeUpdateRect.width/2;
		// The second image sits 10 scaled pixels under the text.
		inNextFreeUpdateRect.y = adventureContRect.y + adventureContRect.height + 10 * scaleFactor;
		
		// The bar spans the full width from 20 scaled pixels above the text; its height adds 50,
		// which after the 10 pixel gap leaves 20 below the second image.
		opaqueBarRect = new Rect(0, adventureContRect.y - 20 * scaleFactor, Screen.width, adventureContRect.height + inNextFreeUpdateRect.height + 50 * scaleFactor);
		
		thanksForPlayingRect = new Rect(0, 0, thanksForPlayingImage.width * scaleFactor, thanksForPlayingImage.height * scaleFactor);
		thanksForPlayingRect.x = (Screen.width/2f - thanksForPlayingRect.width/2);
		// Message blocks stack downward from a quarter of the screen height: the next 20 scaled
		// pixels under the first, then 90 to the follow line, then 30 to the icons.
		thanksForPlayingRect.y = (Screen.height/4f);
		
		appreciateYourSupportRect = new Rect(0, 0, appreciateYourSupportImage.width * scaleFactor, appreciateYourSupportImage.height * scaleFactor);
		appreciateYourSupportRect.x = (Screen.width/2f - appreciateYourSupportRect.width/2);
		appreciateYourSupportRect.y = thanksForPlayingRect.y + thanksForPlayingRect.height + 20 * scaleFactor;
		
		followUsOnRect = new Rect(0, 0, followUsOnImage.width * scaleFactor, followUsOnImage.height * scaleFactor);
		followUsOnRect.x = (Screen.width/2f - followUsOnRect.width/2);
		followUsOnRect.y = appreciateYourSupportRect.y + appreciateYourSupportRect.height + (90 * scaleFactor);
		
		facebookIconRect = new Rect(0, 0, facebookIconImage.width * scaleFactor, facebookIconImage.height * scaleFactor);
		// The icons sit side by side about the centre, each 20 scaled pixels away from it.
		facebookIconRect.x = (Screen.width/2f - facebookIconRect.width) - (20 * scaleFactor);
		facebookIconRect.y = followUsOnRect.y + followUsOnRect.height + (30 * scaleFactor);
		
		twitterIconRect = new Rect(0, 0, twitterIconImage.width * scaleFactor, twitterIconImage.height * scaleFactor);
		twitterIconRect.x = (Screen.width/2f) + (20 * scaleFactor);
		twitterIconRect.y = followUsOnRect.y + followUsOnRect.height + (30 * scaleFactor);
	}
	
	void ResizeAdventureContinuesRect(float newScale)
	{
		// Centred horizontally; vertically the unscaled top is fixed at 0.625 of screen height and
		// the rect keeps that centre. For a 768 screen and unscaled height 100, scale 1 gives y
		// 480, and scale 0.8 gives height 80 and y 490, both centred at 530.
		adventureContRect = new Rect(0, 0, adventureContinuesImage.width * scaleFactor * newScale, adventureContinuesImage.height * scaleFactor * newScale);
		adventureContRect.x = Screen.width/2f - adventureContRect.width/2;
		adventureContRect.y = Screen.height/4f * 2.5f + adventureContImageHeight/2 - adventureContRect.height/2;
	}
}
