/*
 * One shared 2D audio source, reached through the static reference, plays clips by index for
 * SoundEffectPlayer.
 */
using UnityEngine;

public class SoundEffectPlayerSource : MonoBehaviour {
	
	public static SoundEffectPlayerSource reference;
	
	public AudioClip[] sounds;
	private AudioSource audioPlayer;
	
	void Awake () 
	{
		audioPlayer = audio;
		audioPlayer.panLevel = 0;
		// The volume is read once, when Awake runs.
		audioPlayer.volume = PersistentGameData.sfxVolume;
		reference = this;
	}
	
	public void PlaySoundEffect(int effectIdentifier)
	{
		audioPlayer.PlayOneShot(sounds[effectIdentifier]);
	}	
}
