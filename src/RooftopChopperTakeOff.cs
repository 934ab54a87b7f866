/*
 * A timed take-off: it waits 2 seconds, starts the rotor blades, waits 1 more second, then plays
 * "idle" on layer 1. It then moves the object from its starting position toward
 * targetHoverPosition, using the curve's value as the Lerp fraction each frame.
 */
using UnityEngine;
using System.Collections;

public class RooftopChopperTakeOff : MonoBehaviour {

	public GameObject[] gameObjectsToEnableForFlight;
	public Vector3 targetHoverPosition = new Vector3(295f, -69f, 63f);
	public AnimationCurve hoverMovementCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(3.5f, 1));
	public MonoBehaviour rotorBladesToEnable;
	private float hoverMovementDuration;
	private float timeCount;
	private Vector3 originalPosition = Vector3.zero;
	
	IEnumerator Start()
	{
		// The flight lasts as long as the curve's last key: 3.5 seconds with the default keys.
		hoverMovementDuration = hoverMovementCurve.keys[hoverMovementCurve.length-1].time;
		originalPosition = transform.position;
		
		yield return new WaitForSeconds(2f);

		rotorBladesToEnable.enabled = true;
		yield return new WaitForSeconds (1f);
		
		animation["idle"].layer = 1;
		animation.Play("idle");
		timeCount = 0;
		while(timeCount < hoverMovementDuration)
		{
			yield return new WaitForEndOfFrame();
			// Vector3.Lerp clamps the fraction to 0..1, so curve values outside that range do not
			// overshoot either end.
			transform.position = Vector3.Lerp(originalPosition, targetHoverPosition,  hoverMovementCurve.Evaluate(timeCount));
			timeCount += Time.deltaTime;
		}
	}
}
