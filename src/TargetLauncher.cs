/*
 * Disabled until another script enables it. Then it waits a random delay between
 * minTimeBeforeLaunch and maxTimeBeforeLaunch and enables the target. It may show a speech bubble,
 * and it sets finished once the target has been destroyed, for TargetChecker to read.
 */
using UnityEngine;
using System.Collections;

public class TargetLauncher : MonoBehaviour 
{
	public float minTimeBeforeLaunch;
	public float maxTimeBeforeLaunch = 0.5f;
	public float delayBeforeSpeechBubble = 0.6f;
	public DojoTargetBehaviour targetToLauch;
	public SpeechBubble speechBubbleAfterLaunch;
	/// <summary>
	/// Left out of serialization, so it always starts false and cannot be set in the Inspector.
	/// </summary>
	[System.NonSerialized]
	public bool finished;

	void Awake () 
	{
		enabled = false;
	}	
	
	IEnumerator Start () 
	{
		//Start us off with a delay
		yield return new WaitForSeconds(Random.Range(minTimeBeforeLaunch,maxTimeBeforeLaunch));
		
		targetToLauch.enabled = true;
		
		if(speechBubbleAfterLaunch != null)
		{
			yield return new WaitForSeconds(delayBeforeSpeechBubble);
			speechBubbleAfterLaunch.enabled = true;
		}		
		
		StartCoroutine(DoCheckForDeath());
	}
	
	IEnumerator DoCheckForDeath()
	{
		// Unity's null check turns true once the target object has been destroyed.
		while(targetToLauch != null)
		{
			yield return new WaitForEndOfFrame();
		}
		finished = true;
		yield return null;
	}
}
