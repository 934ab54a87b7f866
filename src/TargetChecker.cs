/*
 * Waits until every TargetLauncher on this object reports finished, checking once per frame, and
 * then enables speechBubbleToEnableAfter.
 */
using UnityEngine;
using System.Collections;

public class TargetChecker : MonoBehaviour {
	
	public SpeechBubble speechBubbleToEnableAfter;
	private TargetLauncher[] dojoLaunchers;
	private int i;
	private bool finished;

	void Awake () 
	{
		dojoLaunchers = GetComponents<TargetLauncher>();
		StartCoroutine(CheckForFinish());
	}	
	
	IEnumerator CheckForFinish()
	{
		while(!finished)
		{
			// Starts each pass as true, and any launcher still running sets it back to false. With
			// no launchers, the first pass ends the loop.
			finished = true;
			//Check to see if all required melons and kiwis are dead
			for(i=0;i<dojoLaunchers.Length;i++)
			{
				if(!dojoLaunchers[i].finished)
				{
					finished = false;
				}
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		speechBubbleToEnableAfter.enabled = true;
		yield return null;
	}
}
