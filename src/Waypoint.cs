/*
 * Holds data only: each waypoint links to the next through nextWaypoint and carries the settings
 * and objects to toggle when it is passed. It has no methods.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour 
{
	public Waypoint nextWaypoint;
	public bool stopPlayerHere;
	public GameObject objectToEnableOnPass;
	public GameObject objectToDisableOnPass;
	public SpawnGroup[] spawnGroupsToEnableOnPass;
	public bool allowShootingWhileMoving;
	public bool lanesEnabled;
	public SpeechBubble speechToEnableBeforeOptions;
	public float laneWidth = 1f;
	public float laneMovementSensitivity = 4f;

	public float newRunningSpeed = -1f;
	public string runningReplacementAnimation = string.Empty;
	public string shootReplacementAnimation = string.Empty;
	public bool cameraWalkBounce = true;
	public Vector3 newCameraDelta = Vector3.zero;
	public Vector3 newSpineAngle = Vector3.zero;
}
