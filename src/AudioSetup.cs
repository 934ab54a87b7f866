/* OblitInk Barrage - AudioSetup.cs */

using UnityEngine;

//Sets in-game volume from stored values
public class AudioSetup : MonoBehaviour
{
	void Awake()
	{
		GameObject.Find("Audio/Music Track").audio.volume=PersistentGameData.musicVolume;
		GameObject.Find("Audio/Sound FX").audio.volume=PersistentGameData.sfxVolume;
		// One-shot setup; the component removes itself once the volumes are set.
		Destroy(this);
	}
}
