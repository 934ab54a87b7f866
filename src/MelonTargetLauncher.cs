/*
 * A blocking exercise. Once enabled, it launches melons at launchLocation and shows speech bubbles
 * depending on whether the player blocked each one. It destroys itself after blockedMelons reaches
 * 2. A second coroutine counts blocks by watching the WeaponController's blockedHits.
 */
using UnityEngine;
using System.Collections;

public class MelonTargetLauncher : MonoBehaviour 
{
	private WeaponController weaponScript;
	public GameObject melonTargetPrefab;
	public SpeechBubble speechToLaunchAfterFirstBlocked;
	public SpeechBubble speechToLaunchAfterLastBlocked;
	public SpeechBubble[] encouragementSpeechesWhenHit;
	public SpeechBubble[] tauntSpeechesWhenMissed;

	public Vector3 launchLocation = new Vector3(-4.4f,0f,3f);
	private int blockedMelons;
	private GameObject melonTargetObject;
	
	private int lastBlockedHits;
	private int lastBlockedMelons;
	private int lastSpeech;
	private int nextSpeech;
	private SpeechBubble currentEnabledSpeech;

	void Awake()
	{
		weaponScript = GameObject.FindWithTag("Player").GetComponent<WeaponController>();
		lastBlockedHits = weaponScript.blockedHits;
		// Start, a coroutine here, waits until this component is enabled from elsewhere.
		enabled = false;
	}

	IEnumerator Start () 
	{
		// Started by name so the StopCoroutine call at the end can stop it.
		StartCoroutine("DoCheckForBlockedMelons");
		//Launch a melon aiming for the player's face
		melonTargetObject = Instantiate(melonTargetPrefab, launchLocation, Quaternion.identity) as GameObject;
		
		while(melonTargetObject != null)
		{
			yield return new WaitForEndOfFrame();
		}

		speechToLaunchAfterFirstBlocked.enabled = true;
		// Waits until the speech bubble component has been destroyed, not just disabled.
		while(speechToLaunchAfterFirstBlocked != null)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Every round raises blockedMelons by at least one: a block raises it through the checker,
		// and a miss raises it directly. So no more than two rounds run.
		while(blockedMelons < 2)
		{
			//Store the blocked melons
			lastBlockedMelons = blockedMelons;
			
			//Launch a melon aiming for the player's face
			melonTargetObject = Instantiate(melonTargetPrefab, launchLocation, Quaternion.identity) as GameObject;
			
			while(melonTargetObject != null)
			{
				yield return new WaitForEndOfFrame();
			}

			if(blockedMelons > lastBlockedMelons)
			{
				//Play an encouraging random speech bubble
				while(nextSpeech == lastSpeech)
				{
					nextSpeech = Random.Range(0, encouragementSpeechesWhenHit.Length);
				}
				lastSpeech = nextSpeech;
				currentEnabledSpeech = encouragementSpeechesWhenHit[nextSpeech];
				currentEnabledSpeech.enabled = true;
				
				// Waits until the bubble turns its own enabled flag off.
				while(currentEnabledSpeech.enabled)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			else
			{
				//Play a taunting random speech bubble
				while(nextSpeech == lastSpeech)
				{
					nextSpeech = Random.Range(0, tauntSpeechesWhenMissed.Length);
				}
				lastSpeech = nextSpeech;
				currentEnabledSpeech = tauntSpeechesWhenMissed[nextSpeech];
				currentEnabledSpeech.enabled = true;
				
				while(currentEnabledSpeech.enabled)
				{
					yield return new WaitForEndOfFrame();
				}
				blockedMelons++;
			}
		}
		StopCoroutine("DoCheckForBlockedMelons");
		speechToLaunchAfterLastBlocked.enabled = true;
		Destroy(this);
	}
	
	/// <summary>
	/// Counts at most one block per frame, even if blockedHits rose by more than one.
	/// lastBlockedHits moves only while blocking, so hits gained while not blocking are counted on
	/// the next frame with blocking on.
	/// </summary>
	IEnumerator DoCheckForBlockedMelons()
	{
		while(true)
		{
			if(weaponScript.blocking)
			{
				if(weaponScript.blockedHits > lastBlockedHits)	
				{
					blockedMelons++;
					lastBlockedHits = weaponScript.blockedHits;
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
