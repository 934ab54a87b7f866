/* OblitInk Barrage - SpawnGroup.cs */

using UnityEngine;
using System.Collections;
using System;

public class SpawnGroup : MonoBehaviour
{
	public bool lockToWaypoint=true;
	public bool automaticTimings=true;
	public float minSpawnTime=0.15f;
	public float maxSpawnTime=0.5f;
	
	[NonSerialized]
	public bool finished=false;

	//Enabled by level code
	void Awake()
	{
		// Start does not run until a waypoint enables this group.
		enabled=false;
	}
	
	void Start()
	{
		//Is this a group of randomly timed spawned enemies?
		if (automaticTimings==true)
		{
			//Set random enemy spawn rates
			SetSpawnPointTimings();
		}
		
		//Activate all the object scripts
		EnableAllChildMonobehaviours();
		
		//Check to see if we're finished
		StartCoroutine(CheckForCompletion());
	}

	void SetSpawnPointTimings()
	{
		float cumulativeTime=0;
		SpawnPoint[] spawnpoints=gameObject.GetComponentsInChildren<SpawnPoint>();

		//Tweak timings
		for(int index=0;index<spawnpoints.Length;index++)
		{
			// Delays build up one after another; the first child spawns at once and each next one
			// is 0.15 to 0.5 seconds later.
			spawnpoints[index].delayBeforeSpawning=cumulativeTime;
			cumulativeTime+=UnityEngine.Random.Range(minSpawnTime,maxSpawnTime);
		}
	}
	
	void EnableAllChildMonobehaviours()
	{
		MonoBehaviour[] behaviours=gameObject.GetComponentsInChildren<MonoBehaviour>();
		
		//Solves a problem with accessing objects before their Start() has been called
		for(int index=0; index<behaviours.Length; index++)
		{
			behaviours[index].enabled=true;
		}
	}
	
	IEnumerator CheckForCompletion()
	{
		//Wait for enemies to be cleared
		while (transform.childCount>0)
		{
			yield return new WaitForEndOfFrame();
		}
		
		finished=true;

		yield return null;
	}
}
