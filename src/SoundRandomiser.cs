/*
 * Plays clips from soundSelection in two ways. The Play… methods that use this object's own
 * AudioSource skip the call while a clip is playing. The one-shot methods can overlap sounds.
 */
using UnityEngine;
using System.Collections;

public class SoundRandomiser : MonoBehaviour {

	public AudioClip[] soundSelection;
	public bool playOneRandomSoundOnly = true;
	public bool playRandomSoundWhenHit;
	public bool loopFirstSoundAsSoundEffect;

	private AudioSource soundEffectsSource;
	private int currentClip = -1;

	void Start () 
	{
		//Set up audio source
		if(audio != null)
		{
			soundEffectsSource = audio;
		}
		else
		{
			GameObject sfxHolder = GameObject.FindWithTag("Sound Effects");
			if(sfxHolder != null)
			{
				soundEffectsSource = sfxHolder.audio;			
			}
			else
			{
				Debug.LogError("No audio source!");
			}
		}
		
		// This sets the volume on whichever source was picked, including the shared tagged one.
		soundEffectsSource.volume = PersistentGameData.sfxVolume;
		
		if( playOneRandomSoundOnly)
		{
			soundEffectsSource.PlayOneShot(soundSelection[Random.Range(0, soundSelection.Length)]);
		}
		else
		{
			if(loopFirstSoundAsSoundEffect)
			{
				StartCoroutine(LoopSFX());
			}
		}		
	}
	
	void OnCollisionEnter()
	{
		if(playRandomSoundWhenHit)
		{
			soundEffectsSource.PlayOneShot(soundSelection[Random.Range(0, soundSelection.Length)]);				
		}
	}
	
	public void PlayRandomAudio()
	{
		if(!gameObject.audio.isPlaying)
		{
			gameObject.audio.clip = soundSelection[Random.Range(0, soundSelection.Length)];
			gameObject.audio.Play();
		}
	}

	public void PlayRandomAudioAsSFX()
	{
		soundEffectsSource.PlayOneShot(soundSelection[Random.Range(0, soundSelection.Length)]);
	}
	
	public void PlaySequencedAudio()
	{
		if(!gameObject.audio.isPlaying)
		{
			// The index starts at -1, so the first call plays clip 0. With 3 clips, the calls play
			// 0, 1, 2, 0 and so on.
			currentClip++;
			if(currentClip > soundSelection.Length -1)
			{
				currentClip = 0;
			}
			gameObject.audio.clip = soundSelection[currentClip];
			gameObject.audio.Play();
		}
	}

	public void PlayAudioByID(int audioID)
	{
		// IDs at or past the end of the array are ignored, and so is any call made while a clip is
		// playing.
		if(!gameObject.audio.isPlaying && audioID < soundSelection.Length)
		{	
			gameObject.audio.clip = soundSelection[audioID];
			gameObject.audio.Play();
		}
	}	

	public void PlayShotByID(int audioID)
	{
		gameObject.audio.PlayOneShot(soundSelection[audioID]);
	}
	
	public void PlaySFXByID(int audioID)
	{
		soundEffectsSource.PlayOneShot(soundSelection[audioID]);
	}	

	public void StopAudio()
	{
		if(gameObject.audio.isPlaying)
		{
			gameObject.audio.Stop();
		}
	}

	IEnumerator LoopSFX()
	{
		while(loopFirstSoundAsSoundEffect)
		{
			soundEffectsSource.PlayOneShot(soundSelection[0]);
			yield return new WaitForSeconds(soundSelection[0].length);
		}	
	}
}
