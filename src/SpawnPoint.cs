/* OblitInk Barrage - SpawnPoint.cs */

using UnityEngine;
using System.Collections;

//This script is used to instantiate an enemy prefab after a delay
public class SpawnPoint : MonoBehaviour
{
	public GameObject enemyToSpawn;
	public float delayBeforeSpawning = 0;
	public Waypoint waypointToFollow;
	public float initialWaypointRunningSpeed=6f;
	public Color editorColour=Color.yellow;
	
	//Will get enabled by parent SpawnGroup after calculating spawn rates
	void Awake()
	{
		// The parent group has to set the delay before Start runs.
		enabled=false;
	}
	
	IEnumerator Start()
	{
		//Wait for staggered spawn
		yield return new WaitForSeconds(delayBeforeSpawning);

		//Spawn a new enemy
		GameObject newEnemy=Instantiate(enemyToSpawn,transform.position,transform.rotation) as GameObject;

		//Parent the new enemy to the SpawnGroup (for easy handling)
		newEnemy.transform.parent=transform.parent;
		
		if (waypointToFollow!=null)
		{
			
			//Disable movement Monobehaviour scripts during spawn
			Enemy enemyScript=newEnemy.GetComponent<Enemy>();
			MonoBehaviour[] behaviours=newEnemy.GetComponentsInChildren<MonoBehaviour>();
			
			for (int index=0; index<behaviours.Length; index++)
			{
				behaviours[index].enabled=false;
			}
			
			//Must always allow Enemy script to run
			enemyScript.enabled=true;
			
			//After coming on screen, start moving along waypoint patch
			EnemyWaypointFollower waypointScript=newEnemy.AddComponent<EnemyWaypointFollower>();
			waypointScript.firstWaypoint=waypointToFollow;
			waypointScript.runSpeed=initialWaypointRunningSpeed;
			waypointScript.enemyScript=enemyScript;
		}

		//Delete the spawn point
		Destroy(gameObject);

		yield return null;
	}
}
