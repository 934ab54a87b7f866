/*
 * Plays sounds through the shared SoundEffectPlayerSource. Each entry of soundIdentifiers is an
 * index into that source's sounds array.
 */
using UnityEngine;
using System.Collections;

public class SoundEffectPlayer : MonoBehaviour {
	
	public int[] soundIdentifiers;
	public bool playOneRandomSoundOnly = true;
	public bool playRandomSoundWhenHit;
	public bool loopFirstSound;
	
	
	void Start () 
	{
		if(playOneRandomSoundOnly)
		{
			// The int form of Random.Range excludes its maximum, so any entry can be picked and
			// the index never runs past the end.
			SoundEffectPlayerSource.reference.PlaySoundEffect(soundIdentifiers[Random.Range(0, soundIdentifiers.Length)]);
		}
		else
		{
			if(loopFirstSound)
			{
				StartCoroutine(LoopSFX());
			}
		}		
	}
	
	void OnCollisionEnter()
	{
		if(playRandomSoundWhenHit)
		{
			SoundEffectPlayerSource.reference.PlaySoundEffect(soundIdentifiers[Random.Range(0, soundIdentifiers.Length)]);				
		}
	}
	
	/// <summary>
	/// Replays the first sound each time its clip length has passed, until loopFirstSound is
	/// cleared.
	/// </summary>
	IEnumerator LoopSFX()
	{
		while(loopFirstSound)
		{
			SoundEffectPlayerSource.reference.PlaySoundEffect(soundIdentifiers[0]);
			yield return new WaitForSeconds(SoundEffectPlayerSource.reference.sounds[soundIdentifiers[0]].length);
		}	
	}
}
