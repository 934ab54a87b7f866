/*
 * Moves an enemy along a chain of waypoints at a fixed speed, then hands control to the object's
 * other behaviours. Update blends position and rotation across one segment at a time. When the
 * chain ends, health drops below 1 or the player comes within one unit, it enables every other
 * MonoBehaviour in the hierarchy and destroys itself.
 */
using UnityEngine;

public class EnemyWaypointFollower : MonoBehaviour
{
	public Waypoint firstWaypoint;
	public float runSpeed = 12f;
	public bool stopped;
	[System.NonSerialized]
	public Enemy enemyScript;
	private Waypoint currentWaypoint;
	private float timeCount;
	private float currentSpeedRatio;

	
	private void Start()
	{
		if(animation["idle"] != null)
		{
			animation["idle"].layer = 1;
			animation["run"].layer = 1;
			animation["run"].speed = 0.125f*runSpeed;
			animation.CrossFade("idle");
			animation.CrossFade("run");
		}
		else
		{
			animation["walk"].layer = 1;
			animation["walk"].speed = 0.5f*runSpeed;
			animation.CrossFade("walk");
		}
		
		currentWaypoint = firstWaypoint;
		
		transform.position = firstWaypoint.transform.position;
		transform.rotation = firstWaypoint.transform.rotation;
		
		// This is the fraction of the segment covered per second: a 24-unit segment at runSpeed 12
		// gives 0.5, so it is crossed in 2 seconds. The first waypoint must have a nextWaypoint.
		currentSpeedRatio = 1f/Vector3.Distance(currentWaypoint.transform.position, currentWaypoint.nextWaypoint.transform.position)*runSpeed;
	}
	
	private void Update()
	{
		if(!stopped)
		{
			timeCount += Time.deltaTime;

			transform.position = Vector3.Lerp(currentWaypoint.transform.position, currentWaypoint.nextWaypoint.transform.position, timeCount*currentSpeedRatio);
			transform.rotation = Quaternion.Lerp(currentWaypoint.transform.rotation, currentWaypoint.nextWaypoint.transform.rotation, timeCount*currentSpeedRatio);
			
			if(enemyScript.health < 1 || Vector3.Distance(transform.position, enemyScript.playerTransform.position) < 1f)
			{
				MonoBehaviour[] behaviourComponents = gameObject.GetComponentsInChildren<MonoBehaviour>();	
				
				for(int i = 0; i < behaviourComponents.Length; i++)
				{
					if(behaviourComponents[i] != this)
						behaviourComponents[i].enabled = true;
				}
				
				stopped = true;
				Destroy(this);
				return;
			}
			
			// Lerp clamps its factor at 1, so once the segment time is used up the position lands
			// exactly on the next waypoint and this test passes.
			if(transform.position == currentWaypoint.nextWaypoint.transform.position)
			{
				if(currentWaypoint.nextWaypoint.nextWaypoint != null)
				{
					currentWaypoint = currentWaypoint.nextWaypoint;	
					currentSpeedRatio = 1f/Vector3.Distance(currentWaypoint.transform.position, currentWaypoint.nextWaypoint.transform.position)*runSpeed;
				}
				else
				{
					stopped = true;
					
					MonoBehaviour[] behaviourComponents = gameObject.GetComponentsInChildren<MonoBehaviour>();	
					
					for(int i = 0; i < behaviourComponents.Length; i++)
					{
						if(behaviourComponents[i] != this)
							behaviourComponents[i].enabled = true;
					}
					
					Destroy(this);
				}
				
				timeCount = 0f;
			}
		}
	}
}
