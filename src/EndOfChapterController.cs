/*
 * Outside chapter play, adds a FadeOut on start that switches to level 1.
 */
using UnityEngine;

public class EndOfChapterController : MonoBehaviour {
	// Use this for initialization
	void Start () {
		if (PersistentGameData.chapterPlay) return;
		
		FadeOut fade = gameObject.AddComponent<FadeOut>();
		fade.levelNumberToSwitchTo = 1;
	}
}
