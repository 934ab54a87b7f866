/*
 * Puts the named clip on animation layer 1 and plays it on start.
 */
using UnityEngine;

public class PlayAnimation : MonoBehaviour {
    public string animationName = "idle";

    private void Start() {
        animation[animationName].layer = 1;
        animation.Play(animationName);
    }
}
