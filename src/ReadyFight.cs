/*
 * Plays an intro that grows a "ready" image and then a "fight" image in the centre of the screen,
 * then enables the weapons interface and destroys its own GameObject. Initialise sizes both rects
 * at curve time 0 and takes each curve's last key time as that phase's length. The Start coroutine
 * advances timeCount by Time.deltaTime and rescales the current image from its curve. OnGUI draws
 * whichever image has its flag set.
 */
using UnityEngine;
using System.Collections;

public class ReadyFight : MonoBehaviour
{
	public Texture2D readyImage;
	public Texture2D fightImage;
	public AnimationCurve readyScalingCurve;
	public AnimationCurve fightScalingCurve;
	public float referenceResolutionWidth = 1024;

	public float afterReadyPause = 1;
	public float afterFightBeforeActivationPause = 1;
	
	private Rect readyRect;
	private Rect fightRect;
	private float scaleFactor;
	private bool ready = true;
	private bool fight = false;
	private float timeCount;
	private float readyDuration;
	private float fightDuration;


	void Awake()
	{
		Initialise();
	}
	
	void Start()
	{
		StartCoroutine(DoAnimationSequence());
	}

	void OnGUI()
	{
		// Drawn beneath the pause menu (1) and above speech bubbles (3).
		GUI.depth = 2;
		
		if (ready)
			GUI.DrawTexture(readyRect, readyImage);
			
		if (fight)
			GUI.DrawTexture(fightRect, fightImage);
		
	}
	
	void Initialise()
	{
		scaleFactor = Screen.width / referenceResolutionWidth;
		
		timeCount = 0;
		ResizeReadyRect(readyScalingCurve.Evaluate(timeCount));
		ResizeFightRect(fightScalingCurve.Evaluate(timeCount));
		
		// Each curve needs at least one key, or this index is -1.
		readyDuration = readyScalingCurve.keys[readyScalingCurve.length - 1].time;
		fightDuration = fightScalingCurve.keys[fightScalingCurve.length - 1].time;
	}
	
	IEnumerator DoAnimationSequence()
	{
		// Ready!
		timeCount = 0;

		while (timeCount < readyDuration)
		{
			// The wait comes first, so the first frame shows the size set in Initialise.
			yield return new WaitForEndOfFrame();
			
			ResizeReadyRect(readyScalingCurve.Evaluate(timeCount));
			
			timeCount += Time.deltaTime;
		}
		
		// Pause
		yield return new WaitForSeconds(afterReadyPause);
			
		// Fight!!
		ready = false;
		fight = true;
		timeCount = 0;
		
		// This loop works like the ready phase. The flags were swapped above, so only the fight
		// image is drawn.
		while (timeCount < fightDuration)
		{
			yield return new WaitForEndOfFrame();
			
			ResizeFightRect(fightScalingCurve.Evaluate(timeCount));
			
			timeCount += Time.deltaTime;
		}
		
		// Pause
		yield return new WaitForSeconds(afterFightBeforeActivationPause);

		// Activate interface
		fight = false;
		
		// The weapons interface must sit at this scene path.
		GameObject.Find("GUI/Weapons Interface").GetComponent<WeaponsInterface>().enabled = true;

		// Destroying the GameObject removes every component on it, not just this one.
		Destroy(gameObject);
		
		yield return null;
	}

	private void ResizeReadyRect(float newScale)
	{
		readyRect = new Rect(0, 0, readyImage.width * scaleFactor * newScale, readyImage.height * scaleFactor * newScale);
		// The rect is centred on screen. Example: a 256-pixel image at scale 1.25 and curve value
		// 0.5 is 160 wide, so x = width/2 - 80.
		readyRect.x = Screen.width / 2f - readyRect.width / 2;
		readyRect.y = Screen.height / 2f - readyRect.height / 2;
	}
	
	private void ResizeFightRect(float newScale)
	{
		fightRect = new Rect(0, 0, fightImage.width * scaleFactor * newScale, fightImage.height * scaleFactor * newScale);
		fightRect.x = Screen.width / 2f - fightRect.width / 2;
		fightRect.y = Screen.height / 2f - fightRect.height / 2;
	}
}
