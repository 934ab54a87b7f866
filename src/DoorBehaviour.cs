/*
 * Swings a door once its Enemy health drops to zero or below, adding the Y and Z curve values to
 * its starting Euler angles for the curve's time span, and then detaches it from its parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DoorBehaviour : MonoBehaviour
{
	public AnimationCurve yMovementCurve;
	public AnimationCurve zMovementCurve;
	private float		timeCount;
	private float		animationLength;
	private Enemy		enemyScript;
	private Vector3		originalRotation		= Vector3.zero;
	

	void Start()
	{
		enemyScript = GetComponent<Enemy>();
		originalRotation 	= transform.eulerAngles;
		if (yMovementCurve.length > 0)
		{
			animationLength = yMovementCurve.keys[yMovementCurve.length - 1].time;
		}
		// If both curves have keys, the Z curve's last key time wins because it is assigned
		// second.
		if (zMovementCurve.length > 0)
		{
			animationLength = zMovementCurve.keys[zMovementCurve.length - 1].time;
		}
		StartCoroutine( DoMonitorHealth() );
	}
	
	private IEnumerator DoMonitorHealth()
	{
		while (enemyScript.health > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		timeCount = 0f;
		// With two empty curves animationLength stays 0 and the swing is skipped.
		while (timeCount < animationLength)
		{
			transform.rotation = Quaternion.Euler(originalRotation.x, originalRotation.y + yMovementCurve.Evaluate(timeCount), originalRotation.z + zMovementCurve.Evaluate(timeCount));
			timeCount += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		transform.parent = null;
		yield return null;
	}
}
