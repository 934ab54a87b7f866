/* OblitInk Barrage - MovementController.cs */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Controls all the player action and movement
public class MovementController : MonoBehaviour
{
	public Transform upperBodyMixingTransform;
	public Transform slashMixingTransform;
	public Transform blockMixingTransform;
	public float runSpeed=12;
	public float laneWidth=1;
	public float laneMovementSensitivity=4;
	public bool stopped;
	public bool lanesEnabled;
	
	Vector3 currentLanePosition=Vector3.zero;
	Vector3 currentPosition=Vector3.zero;
	string movingAnimationName="run"; //Default animation. Replaced by Waypoint when travelling
	string shootingAnimationName="shoot";  //Default animation. Replaced by Waypoint when travelling
	Waypoint currentWaypoint;
	bool cameraWalkEffectEnabled=true;
	CameraControl cameraController; //Controls the camera effects
	SoundRandomiser soundController; //Plays footsteps
	WeaponController weaponControl; //Controls the shooting and health
	float timeCount;
	float currentSpeedRatio;
	float originalRunningSpeed;
	bool animationMixed;
	
	void Awake()
	{
		//Cache references before level starts
		cameraController=Camera.main.GetComponent<CameraControl>();
		soundController=GetComponent<SoundRandomiser>();	
		weaponControl=GetComponent<WeaponController>();	
		
		//Set starting volume
		audio.panLevel=0;
		audio.volume=PersistentGameData.sfxVolume;
		
		//Set up the animations so they can be mixed to play simultaneously
		animation["idle"].layer=1;
		animation["run"].layer=1;
		animation["shoot"].layer=2;
		animation["dodge"].layer=2;
		animation["damage"].layer=2;
		animation["block"].layer=2;
		animation["slash"].layer=2;
		animation["enter"].layer=2;
		animation["dead"].layer=2;
		animation["slide"].layer=1;
		animation["slide_shoot"].layer=2;
		// Run animation plays at an eighth of the run speed, so the default 12 gives a playback
		// rate of 1.5.
		animation["run"].speed=0.125f*runSpeed;
		animation["block"].speed=2.0f;
		animation.CrossFade("idle");
		
		originalRunningSpeed=runSpeed; 
		PersistentGameData.playerDead=false;
		
		//Find the path the player will travel along
		GameObject firstWaypoint=GameObject.FindWithTag("First Waypoint");
		
		//Do we load starting position from a save file?
		if (PersistentGameData.waypoint!=string.Empty) 
		{
			// Walks the chain from the first tagged waypoint until a name matches the saved one; a
			// null next link ends the search.
			bool foundWaypoint=false;
			Waypoint tempWaypoint=firstWaypoint.GetComponent<Waypoint>();
			
			while (tempWaypoint)
			{
				//Check if this waypoint is the one we've saved as the starting point
				if (tempWaypoint.gameObject.name==PersistentGameData.waypoint) 
				{
					foundWaypoint=true;
					break;
				}
				else
				{
					tempWaypoint=tempWaypoint.nextWaypoint;
				}
			}

			if (foundWaypoint==true) //We found the starting point!
			{
				//Make it our first waypoint
				firstWaypoint.tag="Untagged";
				tempWaypoint.tag="First Waypoint";
				transform.rotation=tempWaypoint.transform.rotation;
				transform.position=tempWaypoint.transform.position;
				currentPosition=tempWaypoint.transform.position;					
			}
			else
			{
				// The player is not repositioned here, so Start begins from the scene's original
				// first waypoint.
				Debug.LogError("Invalid save data!");
			}
		}
		else
		{
			//No save data. Just start from the first waypoint.
			if (firstWaypoint!=null)
			{
				transform.rotation=firstWaypoint.transform.rotation;
				transform.position=firstWaypoint.transform.position;
				currentPosition=firstWaypoint.transform.position;
			}
		}
	}
	
	void Start () 
	{
		// Searched again because Awake may have moved the tag to a saved waypoint.
		GameObject firstWaypoint=GameObject.FindWithTag("First Waypoint");
		
		//No waypoint? Then don't move
		if (firstWaypoint==null) 
		{
			// A scene with no path leaves the player standing still with every weapon enabled.
			stopped=true;
			animation.CrossFade("idle",0.3f,PlayMode.StopAll);

			cameraController.canRotateCamera=true;
			weaponControl.canShoot=true;
			weaponControl.canBlock=true;
			weaponControl.canSlash=true;
		}
		else
		{
			//Set up the journey
			currentWaypoint=firstWaypoint.GetComponent<Waypoint>();      
			transform.rotation=currentWaypoint.transform.rotation;
			transform.position=currentWaypoint.transform.position;
			currentPosition=currentWaypoint.transform.position;

			ProcessWaypointOptions(currentWaypoint);
			cameraController.canRotateCamera=true;
		}
	}
	
	void Update () 
	{
		if (stopped==false && PersistentGameData.playerDead==false)
		{
			timeCount+=Time.deltaTime; //Keep track of length of travel
			
			//Move along the path
			currentPosition=Vector3.Lerp(currentWaypoint.transform.position,currentWaypoint.nextWaypoint.transform.position,timeCount*currentSpeedRatio);
			transform.rotation=Quaternion.Lerp(currentWaypoint.transform.rotation,currentWaypoint.nextWaypoint.transform.rotation,timeCount*currentSpeedRatio);
			
			//If we're using lanes then take this into account
			if (lanesEnabled)
			{
				// Tilting the device steers sideways, eased toward the target by the sensitivity,
				// then clamped to plus or minus laneWidth.
				currentLanePosition.x=Mathf.Lerp(currentLanePosition.x,-Input.acceleration.y*laneWidth,Time.deltaTime*laneMovementSensitivity);
				currentLanePosition.x=Mathf.Clamp(currentLanePosition.x,-laneWidth,laneWidth);
				transform.position=currentPosition+transform.TransformDirection(currentLanePosition);
			}
			else //Just move along the path
			{
				transform.position=currentPosition;
			}

			//Reached end of this path 
			if (currentPosition==currentWaypoint.nextWaypoint.transform.position)
			{
				//Should we stop at this waypoint?
				if (currentWaypoint.nextWaypoint.stopPlayerHere==true)
				{
					stopped=true;
					weaponControl.canShoot=true;
					weaponControl.canBlock=true; 
					weaponControl.canSlash=true;   
					soundController.StopAudio();
					animation.CrossFade("idle",0.3f,PlayMode.StopAll);
				}
				else
				{
					weaponControl.canShoot=false;
					weaponControl.canBlock=false; 
				}

				// Advance before processing, since ProcessWaypointOptions reads the next link of
				// the new current waypoint.
				currentWaypoint=currentWaypoint.nextWaypoint;

				if (currentWaypoint.nextWaypoint!=null) //Are there more waypoints to follow?
				{
					ProcessWaypointOptions(currentWaypoint);
				}
				else //End of the path
				{
					stopped=true;
					soundController.StopAudio();
					animation.CrossFade("idle",0.3f,PlayMode.StopAll);
					weaponControl.canBlock=true; 
					weaponControl.canShoot=true;
					weaponControl.canSlash=true;			

					if (currentWaypoint.speechToEnableBeforeOptions!=null) //Is there something happening at the end of the level?
					{
						//Show the speech
						currentWaypoint.speechToEnableBeforeOptions.enabled=true;
						// Returning here leaves timeCount untouched; UnStopAfterSpeech finishes
						// the level once the speech is done.
						return;
					}
					else //Just activate everything and finish
					{
						ProcessWaypointActivations(currentWaypoint);
					}
				}

				// Each leg restarts its timer so the Lerp runs from 0 again.
				timeCount=0;
			}
			
			//Update position of camera graphic effect
			if (!stopped && cameraWalkEffectEnabled)
			{
				//Vibrate
				cameraController.PlayWalkEffect();
				
				//Footstep sounds
				soundController.PlayAudioByID(0);
			}
		}
	}
	
	//Player now moving from a stopped state
	public void UnStop()
	{
		//Switch to running animation
		stopped=false;
		animation.CrossFade(movingAnimationName,0.3f,PlayMode.StopSameLayer);
		
		// Blocking follows the same flag as shooting while the player is moving.
		weaponControl.canShoot=currentWaypoint.allowShootingWhileMoving;
		weaponControl.canBlock=currentWaypoint.allowShootingWhileMoving;
	}
	
	/// <summary>
	/// Clearing the speech first stops ProcessWaypointOptions from showing the same dialogue a
	/// second time.
	/// </summary>
	public void UnStopAfterSpeech()
	{
		if (currentWaypoint!=null)
		{
			currentWaypoint.speechToEnableBeforeOptions=null;

			//End of chapter yet?
			if (currentWaypoint.nextWaypoint!=null)
			{
				//No, continue on to the next waypoint
				//Keep player stopped unless next waypoint says otherwise
				ProcessWaypointOptions(currentWaypoint);
			}
			else
			{
					//Yes, end of level
					//Just activate preset objects and finish
					ProcessWaypointActivations(currentWaypoint);
					stopped=true;
			}
		}
		else
		{
			stopped=true;
		}
	}
	
	void SaveGameState()
	{
		// Chapter replays never overwrite the saved progress.
		if (PersistentGameData.chapterPlay==false)
		{
			//Set this as the start position if the player restarts or quits
			PersistentGameData.level=Application.loadedLevel;
			
			if (currentWaypoint!=null)
			{
				PersistentGameData.waypoint=currentWaypoint.gameObject.name;
			}
			else
			{
				PersistentGameData.waypoint=string.Empty;
			}
			
			//Save to disk
			PersistentGameData.SaveGameData();
		}
	}
	
	void ProcessWaypointActivations(Waypoint waypoint)
	{
		//Enable some preset hidden objects
		if (waypoint.objectToEnableOnPass!=null)
		{
			waypoint.objectToEnableOnPass.SetActiveRecursively(true);
		}
		
		//Disable some preset objects which are visible
		if (waypoint.objectToDisableOnPass!=null)
		{
			waypoint.objectToDisableOnPass.SetActiveRecursively(false);
		}
		
		// With stopPlayerHere set, groups arrive one after another and the player waits; otherwise
		// all of them start at once while running.
		if (waypoint.spawnGroupsToEnableOnPass!=null)
		{
			if (waypoint.spawnGroupsToEnableOnPass.Length>0)
			{
				//Should we stop the player while these enemies arrive?
				if (waypoint.stopPlayerHere==true)
				{
					stopped=true;
					StartCoroutine(ProcessSpawnGroups());
				}
				else
				{
					//Have the enemies spawn around the player, who keeps running unless the path ends here
					stopped=(waypoint.nextWaypoint==null);

					for (int index=0; index<waypoint.spawnGroupsToEnableOnPass.Length; index++)
					{
						waypoint.spawnGroupsToEnableOnPass[index].enabled=true;
					}
				}
			}
		}
		
		//Restart position counter in case player has been asked to continue on
		timeCount=0;
	}
	
	//Check the waypoint's options for this level
	void ProcessWaypointOptions(Waypoint waypoint)
	{		
		// Saving happens before the speech check, so a restart resumes at this waypoint and
		// replays its dialogue.
		SaveGameState();

		//Should we do some dialogue with the player before we continue?
		if (PersistentGameData.chapterPlay==false && waypoint.speechToEnableBeforeOptions!=null)
		{
			//Stop player
			stopped=true;

			//Enable dialogue scene
			waypoint.speechToEnableBeforeOptions.enabled=true;
			soundController.StopAudio();
			animation.CrossFade("idle",0.3f,PlayMode.StopAll);

			//On return of this function all targets for this level and the next Waypoint will be enabled or disabled appropriately
			return;
		}

		//Set the weapon control settings..

		//Should player be able to at least turn the camera while moving?
		if (waypoint.allowShootingWhileMoving==true)
		{
			weaponControl.canShoot=true;
			weaponControl.canBlock=true;       
			weaponControl.canSlash=true;
			
			// Shooting while moving forces a replacement animation, so the upper-body mixing
			// branch below is taken.
			if (waypoint.runningReplacementAnimation==string.Empty)
			{
				waypoint.runningReplacementAnimation="run";
			}
		}
				
		//Should the camera position be altered?
		if (waypoint.newCameraDelta!=Vector3.zero)
		{
			//Let script move the camera to Camera.position+DeltaOffset
			cameraWalkEffectEnabled=false;
			
			//Interpolate to new camera pos over 7 seconds
			cameraController.SetWaypointDeltaOffset(waypoint.newCameraDelta,7);
		}
		else
		{
			//Reset the camera to normal
			cameraController.SetWaypointDeltaOffset(Vector3.zero,7);
			
			//Make camera bounce if allowed
			cameraWalkEffectEnabled=waypoint.cameraWalkBounce;
		}
		
		//Does the player's spine arch need to be changed?
		if (waypoint.newSpineAngle==Vector3.zero)
		{
			//Use default angle
			upperBodyMixingTransform.parent.localEulerAngles=new Vector3(0,335.73f,0);
		}
		else
		{
			//Use new spine angle
			upperBodyMixingTransform.parent.localEulerAngles=waypoint.newSpineAngle;
		}
		
		//Should we use lane control?
		if (waypoint.lanesEnabled==true)
		{
			//Player will be able to shift position left and right within a lane
			lanesEnabled=true;
			laneWidth=waypoint.laneWidth;
			laneMovementSensitivity=waypoint.laneMovementSensitivity;
		}
		else
		{
			//No lane control
			lanesEnabled=false;
		}

		//Should we alter the player's movement speed?
		if (waypoint.newRunningSpeed>0)
		{
			//Set a new running speed
			runSpeed=waypoint.newRunningSpeed;
		}
		else
		{
			//Don't change the speed
			runSpeed=originalRunningSpeed;
		}

		//We want to end up at the next waypoint a certain number of seconds after starting at the current one
		currentSpeedRatio=1/Vector3.Distance(waypoint.transform.position,waypoint.nextWaypoint.transform.position)*runSpeed;

		//Does player need to use a different animation when travelling from this waypoint?
		if (waypoint.runningReplacementAnimation==string.Empty)
		{
			//Default running animation
			movingAnimationName="run";
			shootingAnimationName="shoot";

			// Mixing transforms are added only once per toggle, so removing them needs this flag
			// to stay in step.
			if (animationMixed==true)
			{
				//Turn off default shooting upper body animation
				animation["shoot"].RemoveMixingTransform(upperBodyMixingTransform);
				animation["block"].RemoveMixingTransform(upperBodyMixingTransform);
				animation["block"].RemoveMixingTransform(blockMixingTransform);
				animation["slash"].RemoveMixingTransform(upperBodyMixingTransform);
				animation["slash"].RemoveMixingTransform(slashMixingTransform);
				animation["damage"].RemoveMixingTransform(upperBodyMixingTransform);
				animation["slide_shoot"].RemoveMixingTransform(upperBodyMixingTransform);
				animationMixed=false;
			}
			
		}
		else
		{
			//Change running animation
			movingAnimationName=waypoint.runningReplacementAnimation;
			
			//Does shooting animation need to be changed too?
			if (waypoint.shootReplacementAnimation!=string.Empty)
			{
				//If so, use replacement
				shootingAnimationName=waypoint.shootReplacementAnimation;
			}
			
			//Make that player can turn shoot and move around at the same time
			animation["shoot"].AddMixingTransform(upperBodyMixingTransform,true);
			animation["block"].AddMixingTransform(upperBodyMixingTransform,true);
			animation["block"].AddMixingTransform(blockMixingTransform,true);     
			animation["slash"].AddMixingTransform(upperBodyMixingTransform,true);
			animation["slash"].AddMixingTransform(slashMixingTransform,true);
			animation["damage"].AddMixingTransform(upperBodyMixingTransform,true);
			animation["slide_shoot"].AddMixingTransform(upperBodyMixingTransform,true);
			animationMixed=true;
			
			//Move it to correct animation layer so it can play simultaneously
			animation[movingAnimationName].layer=1;
		}
		
		//Does player need to remain stopped?
		stopped=currentWaypoint.stopPlayerHere;

		if (!stopped)
		{
			//Keep moving
			animation.CrossFade(movingAnimationName,0.3f,PlayMode.StopSameLayer);
		}
		else
		{
			//End of the level, new waypoint already set
			animation.CrossFade("idle",0.3f,PlayMode.StopAll);
		}
		 
		//Turn on/off any hidden/visible objects at this waypoint
		ProcessWaypointActivations(currentWaypoint);
	}
	
	public void PlayShootAnimation(float secondsDelayBetweenShots)
	{
		//Vibrate the view
		if (cameraWalkEffectEnabled)
		{
			cameraController.PlayShootEffect();
		}
		
		//Do the upper-body animation
		animation[shootingAnimationName].speed=0.5f/secondsDelayBetweenShots;
		animation.Play(shootingAnimationName);

		if (stopped)
		{
			//Player is not moving, make him return to "idle" instead of "run"
			animation["idle"].time=0;
			// The queued idle waits for the action clip to end before stopping everything.
			animation.CrossFadeQueued("idle",0.3f,QueueMode.CompleteOthers,PlayMode.StopAll);
		}
	}
	
	public void PlaySlashAnimation()
	{
		//Play a noise
		soundController.PlayShotByID(1);
		
		//Do the upper-body animation
		animation.Play("slash");

		if (stopped)
		{
			//Player is not moving, make him return to "idle" instead of "run"
			animation["idle"].time=0;
			animation.CrossFadeQueued("idle",0.3f,QueueMode.CompleteOthers,PlayMode.StopAll);
		}
	}
	
	public float PlayBlockAnimation()
	{
		//Play a noise
		soundController.PlayShotByID(3);
		
		//Do the upper-body animation
		animation.Play("block");

		if (stopped)
		{
			//Player is not moving, make him return to "idle" instead of "run"
			animation["idle"].time=0;
			animation.CrossFadeQueued("idle",0.3f,QueueMode.CompleteOthers,PlayMode.StopAll);
		}

		//Return animation length in seconds
		return animation["block"].length/animation["block"].speed;
	}
	
	public void PlayDamagedAnimation()
	{
		//Vibrate the view
		if (cameraWalkEffectEnabled)
		{
			cameraController.VibrateCamera(0.2f,0.1f);
		}
		
		//Jab the player back in whatever animation is running
		animation.Play("damage");
		animation["idle"].time=0;

		if (stopped)
		{
			//Player is not moving, make him return to "idle" instead of "run"
			animation.CrossFadeQueued("idle",0.3f,QueueMode.CompleteOthers,PlayMode.StopAll);
		}
	}
	
//The player died, trigger all the end-of-level game play
	public void PlayerIsDead()
	{
		stopped=true;
		animation["dead"].speed=0.25f;
		animation.Play("dead",PlayMode.StopAll);
		
		if (InkNet.reference!=null) 
		{
			//Send an analytics signal that the player died
			if (currentWaypoint!=null)
			{
				// Data sent is the level index and waypoint name separated by "|".
				InkNet.reference.SendAnalyticsData("1",Application.loadedLevel+"|"+currentWaypoint.gameObject.name);
			}
			else
			{
				InkNet.reference.SendAnalyticsData("1",Application.loadedLevel+"|NW");
			}			
		}
	}

	IEnumerator ProcessSpawnGroups()
	{
		//Set shooting defaults while they're arriving
		weaponControl.canShoot=true;
		weaponControl.canBlock=true;
		weaponControl.canSlash=true;
		int currentSpawnGroup=0;

		// Each group is held until its finished flag is set, which SpawnGroup does once all its
		// children are gone.
		while (currentSpawnGroup<currentWaypoint.spawnGroupsToEnableOnPass.Length)
		{
			//Bring on each group in order
			currentWaypoint.spawnGroupsToEnableOnPass[currentSpawnGroup].enabled=true;
		
			//Wait for them to arrive
			while (currentWaypoint.spawnGroupsToEnableOnPass[currentSpawnGroup].finished==false)
			{
				yield return new WaitForEndOfFrame();
			}
		
			currentSpawnGroup++;
		}
		
		//Keep moving now, unless the path ends here
		if (currentWaypoint.nextWaypoint!=null)
		{
			UnStop();
		}
		
		yield return null;
		
	}
}
