/*
 * Shows a dialogue box with a speaker portrait at the bottom of the screen, fades it in,
 * optionally reveals the text a letter at a time, and advances on touch. Enabling the component
 * blocks camera rotation and fades out the weapons interface. It then starts a fade-in, or shows
 * the text at once when a previous bubble set skipFade. A touch on the box or portrait first
 * finishes a running scroll; a later touch runs DoFadeOut. That either hands over to
 * nextSpeechBubble or fades out and restores interface, movement and camera rotation. OnDisable
 * resets state so a reusable bubble starts faded out again.
 */
using UnityEngine;
using System.Collections;

public class SpeechBubble : MonoBehaviour
{
	public bool disableAtStart = true;
	public bool reusable = false;
	public bool enableInterfaceAfterSpeech = true;
	public bool enableMovementAfterSpeech = true;
	public float referenceResolutionWidth = 1024;
	public string speechText = "Stuff to say";
	public bool scrollSpeech = true;
	public int speechAppearSpeed = 100;
	public Texture2D speechBackgroundImage;
	public Texture2D speakerImage;
	public SpeechBubble nextSpeechBubble;
	public MonoBehaviour[] behavioursToEnableAfterSpeech;

	/// <summary>
	/// Kept out of serialization. It is set only at runtime by a previous bubble in a chain.
	/// </summary>
	[System.NonSerialized]
	public bool skipFade = false;

	Touch t;	

	private string speechDisplayText = "";	
	private float scaleFactor = 1;
	private Font textFont;
	private GameObject interfaceObject;
	private Rect speechBackgroundRect;
	private Rect speakerImageRect;
	private Rect speechRect;
	private bool fading = true;
	private Color fadeColor;
	private float fadeValue;
	private bool activated = false;
	private bool scrolling = false;	
	private CameraControl cameraScript;
	private WeaponsInterface interfaceScript;


	void Awake()
	{
		interfaceScript = GameObject.Find("GUI/Weapons Interface").GetComponent<WeaponsInterface>();
		cameraScript = Camera.main.GetComponent<CameraControl>();
		Initialise();
		
		if (disableAtStart)
			enabled = false;
	}
	
	void OnEnable()
	{
		cameraScript.canRotateCamera = false;
		interfaceScript.FadeOutForSpeechBubble();
		
		if (skipFade)
		{
			fading = false;
			
			if (scrollSpeech)
				StartCoroutine("DoScrollSpeech");
			else
				speechDisplayText = speechText;
				
			activated = true;
		}
		else
			StartCoroutine(DoFadeIn());
	}
	
	void OnDisable()
	{
		// The bubble is reset to transparent, so the next fade-in starts from alpha 0.
		fading = true;
		activated = false;
		scrolling = false;
		fadeValue = 0;
		speechDisplayText = "";
	}
	
	void Update ()
	{
		if (activated && Input.touchCount > 0)
		{
			t = Input.GetTouch(0);
			
			if (t.phase == TouchPhase.Began)
			{
				// Touch y is measured from the bottom of the screen and GUI y from the top.
				// Example: on a 768-pixel screen, a touch at y 50 becomes GUI y 718.
				if (speechBackgroundRect.Contains(new Vector2(t.position.x, Screen.height - t.position.y))
					|| speakerImageRect.Contains(new Vector2(t.position.x, Screen.height - t.position.y)))
				{
					// The first tap during scrolling shows the full text. Only a tap after that
					// fades the bubble out.
					if (scrolling)
					{
						StopCoroutine("DoScrollSpeech");
						speechDisplayText = speechText;
						scrolling = false;
					}
					else
						StartCoroutine(DoFadeOut());
				}
			}
		}
	}
	
	void OnGUI ()
	{
		GUI.depth = 3;
		
		// While fading, the whole bubble, text included, is drawn at alpha fadeValue.
		if (fading)
		{
			fadeColor = GUI.color;
			fadeColor.a = fadeValue;
			
			GUI.color = fadeColor;
		}
		
		GUI.DrawTexture(speechBackgroundRect, speechBackgroundImage);
		GUI.DrawTexture(speakerImageRect, speakerImage);

		GUI.skin.label.font = textFont;
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		
		GUI.Label(speechRect, speechDisplayText);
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

		speechBackgroundRect = new Rect(0, 0, speechBackgroundImage.width * scaleFactor, speechBackgroundImage.height * scaleFactor);
		// The box is centred, then shifted right by a quarter of the portrait's width. The
		// portrait is centred on the box's left edge, and both share the same vertical centre,
		// Screen.height minus half the portrait height.
		speechBackgroundRect.x = Screen.width / 2f - speechBackgroundRect.width / 2 + speakerImage.width * scaleFactor / 4;
		speechBackgroundRect.y = Screen.height - speechBackgroundRect.height - ((speakerImage.height * scaleFactor) - speechBackgroundRect.height) / 2;
		
		speakerImageRect = new Rect(0, 0, speakerImage.width * scaleFactor, speakerImage.height * scaleFactor);
		speakerImageRect.x = speechBackgroundRect.x - speakerImageRect.width / 2;
		speakerImageRect.y = Screen.height - speakerImageRect.height;
		
		speechRect = speechBackgroundRect;
		// The text area runs from 20*scale right of the portrait to 20*scale before the box's
		// right edge, with a 10*scale inset at top and bottom.
		speechRect.x = speakerImageRect.x + speakerImageRect.width + 20 * scaleFactor;
		speechRect.width = speechBackgroundRect.x + speechBackgroundRect.width - speechRect.x - 20 * scaleFactor;
		speechRect.y += 10 * scaleFactor;
		speechRect.height -= 20 * scaleFactor;
	}
	
	IEnumerator DoScrollSpeech()
	{
		scrolling = true;
		
		int currentSpeechChars = 0;
		int totalSpeechChars = speechText.Length;
		
		while (currentSpeechChars < totalSpeechChars)
		{
			// The substring is taken before the count grows, so the index never exceeds the
			// length. The count can overshoot, which is why the full text is set after the loop.
			speechDisplayText = speechText.Substring(0, currentSpeechChars);
			// Characters per frame are truncated. At speed 100 and 60 fps, 100 * 0.0167 = 1.67
			// becomes 1.
			currentSpeechChars += (int)(speechAppearSpeed * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
		
		speechDisplayText = speechText;
		
		yield return new WaitForEndOfFrame();
		
		scrolling = false;
		
		yield return null;
	}
	
	IEnumerator DoFadeIn()
	{
		fading = true;
		
		while (fadeValue < 1)
		{
			// At 2 per second the fade-in takes about half a second.
			fadeValue += 2 * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		fadeValue = 1;

		yield return new WaitForEndOfFrame();
		
		if (scrollSpeech)
			StartCoroutine("DoScrollSpeech");
		else
			speechDisplayText = speechText;

		fading = false;
		// Touches are accepted only once the fade-in has finished.
		activated = true;
		
		yield return null;
	}
	
	IEnumerator DoFadeOut()
	{
		fading = true;
		// Clearing activated first stops further touches from starting a second fade-out.
		activated = false;

		if (nextSpeechBubble == null)
		{
			while (fadeValue > 0)
			{
				fadeValue -= 2 * Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			
			if (enableInterfaceAfterSpeech)
				interfaceScript.enabled = true;
			
			if (enableMovementAfterSpeech)
				GameObject.FindWithTag("Player").GetComponent<MovementController>().UnStopAfterSpeech();
			
			cameraScript.canRotateCamera = true;
		}
		else
		{
			// The next bubble appears without a fade. This one does not fade out, so the camera
			// and interface stay locked until the last bubble in the chain.
			nextSpeechBubble.skipFade = true;
			nextSpeechBubble.enabled = true;
		}
		
		// These behaviours are enabled in both branches.
		for (int i = 0; i < behavioursToEnableAfterSpeech.Length; i++)
			behavioursToEnableAfterSpeech[i].enabled = true;
		
		if (reusable)
			enabled = false;
		else
		{
			// Destroy(this) removes only this component, not its GameObject.
			Destroy(this);
		}
		
		yield return null;
	}
}
