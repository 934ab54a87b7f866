/* OblitInk Barrage - ActivateMainMenuFade.cs */

using UnityEngine;

//Kick off main menu fade-in
public class ActivateMainMenuFade : MonoBehaviour
{
	public MainMenu mainMenuScript;
	
	void Awake()
	{
		// On each main menu load after the first, QuickPan is removed, AccelerometerTilt enabled
		// and FadeIn given an empty list, so it enables no behaviours after fading.
		if (PersistentGameData.mainMenuLoadedBefore==true)
		{
			enabled=true;
			Destroy(gameObject.GetComponent<QuickPan>());
			(gameObject.GetComponent(typeof(AccelerometerTilt)) as AccelerometerTilt).enabled=true;
			(gameObject.GetComponent(typeof(FadeIn)) as FadeIn).behavioursToEnableAfterFadeIn=new MonoBehaviour[0];
		}
		else
		{
			// The first load only sets the flag.
			PersistentGameData.mainMenuLoadedBefore=true;
		}
	}
	
	void Start()
	{		
		mainMenuScript.fadeInAtStart=true;
	}
}
