/* OblitInk Barrage - ContinuousSpawner.cs */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Generate an enemy prefab at regular intervals during level
public class ContinuousSpawner : MonoBehaviour
{
	public GameObject enemyToSpawn;
	public Waypoint waypointToFollow;
	public float spawnFrequency=1.5f;
	public float initialWaypointRunningSpeed=6f;
	public Color editorColour=Color.yellow;

	void Start()
	{
		//Begin cycle
		StartCoroutine(DoRepeatingSpawn());
	}

	IEnumerator DoRepeatingSpawn()
	{
		while (true)
		{
			//Spawn a fresh enemy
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
					// Every behaviour is turned off so the follower alone moves the enemy along
					// the path.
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

			yield return new WaitForSeconds(spawnFrequency);

			// Checked only after the wait, so spawning stops at the first interval after
			// deactivation.
			if (gameObject.active==false)
			{
				break;
			}
		}

		yield return null;
	}

}
