/*
 * Pans the object once from startPosition to endPosition on Start, using the curve's value as the
 * blend factor. When the curve's last key time is reached, it snaps to the end, enables the listed
 * scripts and removes only this component.
 */
using UnityEngine;
using System.Collections;

public class QuickPan : MonoBehaviour {
	
	public Vector3 startPosition;
	public bool recordCurrentPositionAsStart;
	public bool restoreStartPosition;
	
	public Vector3 endPosition;
	public bool recordCurrentPositionAsEnd;
	public bool restoreEndPosition;
	
	public AnimationCurve panningCurve = new AnimationCurve( new Keyframe( 0, 0 ), new Keyframe( 1, 1 ) );
	
	public MonoBehaviour[] scriptsToActivateWhenDone;
	
	float timeCount;
	float panCurveDuration;
	
	void Awake()
	{
		// Duration is the last key's time, so the default curve gives one second.
		panCurveDuration = panningCurve.keys[panningCurve.length - 1].time;
	}
	
	void Start()
	{
		StartCoroutine( DoPan() );
	}
	
	IEnumerator DoPan()
	{
		timeCount = 0.0f;
		
		while( timeCount < panCurveDuration )
		{
			yield return new WaitForEndOfFrame();	
			this.transform.position = Vector3.Lerp( startPosition, endPosition, panningCurve.Evaluate( timeCount ) );
			timeCount += Time.deltaTime;
		}
		
		this.transform.position = endPosition;
		
		for( int scriptIndex = 0; scriptIndex < scriptsToActivateWhenDone.Length; scriptIndex++ )
		{
			scriptsToActivateWhenDone[scriptIndex].enabled = true;
		}
		
		GameObject.Destroy( this );
		yield return null;
	}
}
