using UnityEngine;
using System.Collections;

/// <summary>
/// Rebuilds the camera every LateUpdate from the followed player's pose plus offsets, so effects
/// only add to cameraOffset and never drift the base position.
/// </summary>
public class CameraControl : MonoBehaviour 
{
	public Vector3 cameraOffset = new Vector3(0.6f,1.5f,-1.1f);
	public Vector3 cameraRotation = Vector3.zero;
	Vector3 controlRotation = Vector3.zero;
	
	public bool elasticResetEffect = true;
	public float elasticResetSpeed = 2.0f;
	
	public float rotationMinLimitX = -33.0f;
	public float rotationMaxLimitX = 33.0f;
	public float rotationMinLimitY = -33.0f;
	public float rotationMaxLimitY = 40.0f;
	
	public float cameraTransparencyThresholdX = 7.0f;
	public float cameraTransparencyThresholdY = -15.0f;
	public Color transparencyColor = new Color( 1,1,1,0.3f );
	
	private Touch t;
	
	private Transform objectToFollow;
	private SkinnedMeshRenderer ninjaRootRenderer;
	
	Vector3 walkEffectOffset = Vector3.zero;
	Vector3 shootEffectOffset = Vector3.zero;
	Vector3 waypointDeltaOffset = Vector3.zero;
	Vector3 waypointDeltaDestOffset = Vector3.zero;
	
	WeaponsInterface weaponInterfaceScript;
	
	float xScreenbasedSensitivity;
	float yScreenbasedSensitivity;
	
	float waypointDeltaOffsetSpeed = 1.0f;
	
	public AnimationCurve walkingEffectCurveY = new AnimationCurve( new Keyframe( 0, 0 ), new Keyframe( 0.175f, 0.10f ), new Keyframe( 0.25f, 0.0f ) );
	public AnimationCurve shootingEffectCurveZ = new AnimationCurve( new Keyframe( 0, 0 ), new Keyframe( 0.175f, -0.2f ), new Keyframe( 0.25f, 0.0f ) );
	
	float walkingEffectDuration;
	float shootingEffectDuration;
	
	float walkingEffectTimeCount;
	float shootingEffectTimeCount;
	float waypointDeltaOffsetTimeCount;
	
	bool waypointOffsetInProgress;
	
	bool walking;
	bool shooting;
	bool rotating;
	[System.NonSerialized]
	public bool canRotateCamera;
	
	void Awake()
	{
		objectToFollow = GameObject.FindWithTag("Player").transform;
		ninjaRootRenderer = objectToFollow.FindChild( "root" ).GetComponent<SkinnedMeshRenderer>();
		weaponInterfaceScript = GameObject.Find("GUI/Weapons Interface").GetComponent<WeaponsInterface>();
		
		// Dragging half the screen width sweeps the full X limit range; e.g. a range of 66 degrees
		// over 512 pixels gives about 0.13 degrees per pixel, times the saved sensitivity.
		xScreenbasedSensitivity = ( -rotationMinLimitX + rotationMaxLimitX ) / ( Screen.width / 2 ) * PersistentGameData.controlSensitivity;
		yScreenbasedSensitivity = ( -rotationMinLimitY + rotationMaxLimitY ) / ( Screen.height / 2 ) * PersistentGameData.controlSensitivity;
		
		// Effect lengths come from each curve's last key, so editing the curves in the inspector
		// also changes how long the effect runs.
		walkingEffectDuration = walkingEffectCurveY.keys[walkingEffectCurveY.length - 1].time;
		shootingEffectDuration = shootingEffectCurveZ.keys[shootingEffectCurveZ.length - 1].time;
		StartCoroutine( DoCameraLoop() );
	}
	
	void LateUpdate () 
	{
		// Runs in LateUpdate so the player has already moved this frame before the camera copies
		// its pose.
		this.transform.position = objectToFollow.position;
		this.transform.rotation = objectToFollow.transform.rotation;
		// All offsets are in the player's local space because Translate follows the copied
		// rotation.
		this.transform.Translate( cameraOffset + walkEffectOffset + shootEffectOffset + waypointDeltaOffset + specialEffectOffset );
		this.transform.Rotate( cameraRotation + controlRotation );
	}
	
	IEnumerator DoCameraLoop()							// Camera control script
	{
		while(true)
		{
			if( canRotateCamera )						// Is the camera allowed to be controlled
			{
				if ( Input.touchCount > 0 )				// Are there any touches registering
				{
					// Reset every pass; any touch outside the shoot and block buttons sets it
					// again, so a finger resting on a button alone lets the camera spring back.
					rotating = false;					// Turn off the camera rotating
					
					for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++)			// If there are multiple touches, cycle through and record
					{
						t = Input.GetTouch (touchIndex);
						
						if( t.phase == TouchPhase.Moved )				// Moved the finger to turn camera ( Shooting / Blocking Check )
						{
							// Touch positions are bottom-up while the button rects are top-down
							// GUI space, hence the flipped y.
							if( !weaponInterfaceScript.shootButtonRect.Contains( new Vector2( t.position.x, Screen.height - t.position.y ) ) )	// Check the finger isnt over the shoot button
							{
								if( !weaponInterfaceScript.blockButtonRect.Contains( new Vector2( t.position.x, Screen.height - t.position.y ) ) )	// Check the finger isnt over the block button
								{
									rotating = true;									
									
									// Vertical drag drives x rotation and horizontal drag drives
									// y, each scaled by the other axis's sensitivity.
									controlRotation.x -= t.deltaPosition.y * yScreenbasedSensitivity;	// work out position using difference of position and time from last update
									controlRotation.y += t.deltaPosition.x * xScreenbasedSensitivity;
									
									controlRotation.x = Mathf.Clamp( controlRotation.x, rotationMinLimitX, rotationMaxLimitX );	// Clamp the values to within the bounds the user sets
									controlRotation.y = Mathf.Clamp( controlRotation.y, rotationMinLimitY, rotationMaxLimitY );
		
									// Make our 3D character become see through if we look directly up or down
									if( controlRotation.y < cameraTransparencyThresholdY || controlRotation.x > cameraTransparencyThresholdX )
									{
										ninjaRootRenderer.material.color = transparencyColor;
									}
									else
									{
										ninjaRootRenderer.material.color = Color.white;
									}
								}
							}
							
						}
						else if( t.phase == TouchPhase.Stationary )		// Holding the finger down with no movement
						{
							if( !weaponInterfaceScript.shootButtonRect.Contains( new Vector2( t.position.x, Screen.height - t.position.y ) ) )	// Check the finger isnt over the shoot button
							{
								if( !weaponInterfaceScript.blockButtonRect.Contains( new Vector2( t.position.x, Screen.height - t.position.y ) ) )	// Check the finger isnt over the block button
								{
									rotating = true;	// Keep the camera where it is
								}
							}
						}
					}
					
					if( !rotating && elasticResetEffect )			// If the player has lifted off from the touch panel return the camera back to its natural default position
					{
						RotateTowardsDefaultPosition();
					}
				}
				else if (elasticResetEffect)
				{
					RotateTowardsDefaultPosition();
				}
			}
			else if (elasticResetEffect)
			{
				RotateTowardsDefaultPosition();
			}
			// Polls on the fixed-update rhythm rather than every rendered frame.
			yield return new WaitForFixedUpdate(); 
		}
	}
	
	void RotateTowardsDefaultPosition()
	{
		if( controlRotation != Vector3.zero )
		{
			// A lerp towards zero only approaches it, so the 0.01 snap below is what lets the loop
			// stop recoloring.
			controlRotation = Vector3.Lerp( controlRotation, Vector3.zero, Time.deltaTime * elasticResetSpeed );
			
			if( controlRotation.y < cameraTransparencyThresholdY || controlRotation.x > cameraTransparencyThresholdX )
			{
				ninjaRootRenderer.material.color = transparencyColor;
			}
			else
			{
				ninjaRootRenderer.material.color = Color.white;
			}
			
			if( Vector3.Distance( controlRotation, Vector3.zero ) < 0.01f )
			{
				controlRotation = Vector3.zero;
			}
		}
	}
	
	#region Camera Effects
	
	bool specialEffectInProgress;
	float specialEffectTimeCount;
	float specialEffectDuration;
	float specialEffectFallOff;
	
	Vector3 specialEffectOffset = Vector3.zero;
	float specialEffectSpeed = 1;
	
	/// <summary>
	/// A new shake restarts the string-started coroutine with the new duration and intensity
	/// instead of stacking two shakes.
	/// </summary>
	public void VibrateCamera( float duration, float intensity )	// Make the camera vibrate/shake ( non-wait function )
	{
		if( specialEffectInProgress )
		{
			StopCoroutine("DoCameraVibrate");
			specialEffectDuration = duration;
			specialEffectSpeed = intensity;
			StartCoroutine("DoCameraVibrate");
		}
		else
		{
			specialEffectDuration = duration;
			specialEffectSpeed = intensity; 
			StartCoroutine("DoCameraVibrate");
		}
	}
	
	/// <summary>
	/// Calls with the same destination are ignored, so repeated calls each frame do not restart the
	/// move.
	/// </summary>
	public void SetWaypointDeltaOffset( Vector3 newOffset, float speed )	// Set an offset for the camera to zoom in and out etc based on input variable ( non-wait function )
	{
		if( waypointOffsetInProgress && newOffset != waypointDeltaDestOffset )
		{
			StopCoroutine("DoWaypointDeltaOffset");
			waypointDeltaDestOffset = newOffset;
			waypointDeltaOffsetSpeed = speed;
			StartCoroutine("DoWaypointDeltaOffset");
		}
		else if( newOffset != waypointDeltaDestOffset )
		{
			waypointDeltaDestOffset = newOffset;
			waypointDeltaOffsetSpeed = speed;
			StartCoroutine("DoWaypointDeltaOffset");
		}
	}
	
	public void PlayWalkEffect()	// Play the walk effect if not already playing ( non-wait function )
	{
		if( !walking )
		{
			StartCoroutine( DoWalkEffect() );
		}
	}
	
	public void PlayShootEffect()	// Play the shoot effect if not already playing ( non-wait function )
	{
		if( !shooting )
		{
			StartCoroutine( DoShootEffect() );
		}
	}
	
	IEnumerator DoCameraVibrate()
	{
		specialEffectInProgress = true;
		
		// Intensity falls linearly to about zero by the end; e.g. intensity 0.5 over 0.25 s drops
		// 2 units per second.
		specialEffectFallOff = specialEffectSpeed / specialEffectDuration;
		specialEffectTimeCount = 0.0f;
		
		while( specialEffectTimeCount < specialEffectDuration )
		{
			yield return new WaitForEndOfFrame();
			
			// Set the offset based on the speed value
			if( !PersistentGameData.paused )
			{
				specialEffectOffset = new Vector3( Random.Range( -specialEffectSpeed, specialEffectSpeed ), Random.Range( -specialEffectSpeed, specialEffectSpeed ), Random.Range( -specialEffectSpeed, specialEffectSpeed ) );
			}
			
			specialEffectTimeCount += Time.deltaTime;
			specialEffectSpeed -= specialEffectFallOff * Time.deltaTime;
		}
		
		specialEffectOffset = Vector3.zero;
		specialEffectInProgress = false;
		yield return null;
	}
	
	IEnumerator DoWaypointDeltaOffset()
	{
		waypointOffsetInProgress = true;
		
		// Starting from the current offset lets an interrupted move continue smoothly from
		// wherever it was.
		Vector3 srcVector = waypointDeltaOffset;
		waypointDeltaOffsetTimeCount = 0.0f;
		
		// Progress runs from 0 to 1 at speed per second, so speed 2 finishes in half a second.
		while( waypointDeltaOffsetTimeCount < 1.0f )
		{
			yield return new WaitForEndOfFrame();
			
			waypointDeltaOffset = Vector3.Lerp( srcVector, waypointDeltaDestOffset, waypointDeltaOffsetTimeCount );
			
			waypointDeltaOffsetTimeCount += Time.deltaTime * waypointDeltaOffsetSpeed;
		}

		waypointOffsetInProgress = false;
		yield return null;
	}
	
	IEnumerator DoShootEffect()	// Move the camera in and back using CurveZ values
	{
		shooting = true;
		shootingEffectTimeCount = 0.0f;
		
		while( shootingEffectTimeCount < shootingEffectDuration )
		{
			yield return new WaitForEndOfFrame();
			shootEffectOffset.z = shootingEffectCurveZ.Evaluate( shootingEffectTimeCount );
			shootingEffectTimeCount += Time.deltaTime;
		}
		
		shooting = false;
		yield return null;
	}
	
	IEnumerator DoWalkEffect()	// Move the camera up and back using CurveY values
	{
		walking = true;
		walkingEffectTimeCount = 0.0f;
		
		while( walkingEffectTimeCount < walkingEffectDuration )
		{
			yield return new WaitForEndOfFrame();
			walkEffectOffset.y = walkingEffectCurveY.Evaluate( walkingEffectTimeCount );
			walkingEffectTimeCount += Time.deltaTime;
		}
		
		walking = false;
		yield return null;
	}
	
	#endregion
	
	/// <summary>
	/// Turning elastic reset off keeps the externally driven rotation from springing back; nothing
	/// here turns it on again.
	/// </summary>
	public void OverrideCameraControls( float deltaX, float deltaY )	// Given a distance moved using another method, set the camera it the same
	{
		elasticResetEffect = false;
		
		// deltaX feeds the x rotation with the y sensitivity, matching how a vertical drag is
		// handled in the touch loop.
		controlRotation.x -= deltaX * yScreenbasedSensitivity;
		controlRotation.y += deltaY * xScreenbasedSensitivity;
		
		controlRotation.x = Mathf.Clamp( controlRotation.x, rotationMinLimitX, rotationMaxLimitX );
		controlRotation.y = Mathf.Clamp( controlRotation.y, rotationMinLimitY, rotationMaxLimitY );
		
		if( controlRotation.y < cameraTransparencyThresholdY || controlRotation.x > cameraTransparencyThresholdX )
		{
			ninjaRootRenderer.material.color = transparencyColor;
		}
		else
		{
			ninjaRootRenderer.material.color = Color.white;
		}
	}
}
