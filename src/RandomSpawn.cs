/*
 * Spawns random prefabs at the spawner's own child transforms and reports through finished when
 * all of them are gone. DoDelayedSpawn picks distinct child points one at a time, with a random
 * pause between spawns, and parents each enemy under a shared holder object. CheckForCompletion
 * then polls that holder until it is empty or destroyed. A use-once spawner fires on Start and
 * destroys itself after spawning.
 */
using UnityEngine;
using System.Collections;

public class RandomSpawn : MonoBehaviour
{
	public GameObject[] prefabsForRandomSpawning;
	public float minimumSpawnDelay = 0.2f;
	public float maximumSpawnDelay = 0.8f;
	public int amountToSpawn;
	public bool useOnce;
	[System.NonSerialized]
	public bool finished = true;
	private GameObject enemyParentObject;
	private Transform[] childTransforms;
	private int[] usedPoints;
	private int randomPoint;
	private int i;
	private int j;

	private void Start()
	{
		// The array includes this transform as well as its children, so one entry is never a spawn
		// point.
		childTransforms = GetComponentsInChildren<Transform>();
		enemyParentObject = new GameObject("Enemy Parent");
		if(useOnce)
		{
			Spawn();
		}
	}
	
	public void DestroyAllSpawns()
	{
		Destroy(enemyParentObject);
	}
	
	public void SpawnAtPoint(int prefabNumber, int pointNumber)
	{
		if(enemyParentObject != null)
		{
			GameObject newEnemy = Instantiate(prefabsForRandomSpawning[prefabNumber], childTransforms[pointNumber].position, childTransforms[pointNumber].rotation) as GameObject;
			newEnemy.transform.parent = enemyParentObject.transform;
			
			// Starting the check sets finished to false before its first yield, so repeated calls
			// start only one watcher.
			if(finished)
			{
				StartCoroutine(CheckForCompletion());
			}
		}
	}
	
	public void Spawn()
	{
		finished = false;
		StartCoroutine(DoDelayedSpawn());
	}
	
	private IEnumerator DoDelayedSpawn()
	{
		usedPoints = new int[amountToSpawn];
		
		// The count is capped at the number of children: with 5 children and amountToSpawn 8, only
		// 5 spawn.
		if(childTransforms.Length - 1 < amountToSpawn)
			amountToSpawn = childTransforms.Length - 1;
		
		for(i = 0; i < usedPoints.Length; i++)
		{
			usedPoints[i] = -1;
		}
		
		for(i = 0; i < amountToSpawn; i++)
		{
			randomPoint = Random.Range(0, childTransforms.Length);
			bool pass = true;		

			// A point is rejected if it is the spawner's own transform or has already been used;
			// the while loop below redraws until a point passes.
			for(j = 0; j < usedPoints.Length; j++)
			{
				if(childTransforms[randomPoint] == transform)
				{
					pass = false;
					break;
				}
				
				if(usedPoints[j] == randomPoint)
				{
					pass = false;
					break;
				}
			}
			
			while(!pass)
			{
				randomPoint = Random.Range(0, childTransforms.Length);
				pass = true;
				
				for(j = 0; j < usedPoints.Length; j++)
				{
					if(childTransforms[randomPoint] == transform)
					{
						pass = false;
						break;
					}
					
					if(usedPoints[j] == randomPoint)
					{
						pass = false;
						break;
					}
				}
			}
			
			usedPoints[i] = randomPoint;
			
			GameObject newEnemy = Instantiate(prefabsForRandomSpawning[Random.Range(0, prefabsForRandomSpawning.Length)], childTransforms[randomPoint].position, childTransforms[randomPoint].rotation) as GameObject;
			newEnemy.transform.parent = enemyParentObject.transform;

			// The delay is drawn fresh for each spawn, between 0.2 and 0.8 seconds with the
			// default settings.
			yield return new WaitForSeconds(Random.Range(minimumSpawnDelay, maximumSpawnDelay));
		}
		
		StartCoroutine(CheckForCompletion());
		
		yield return null;
	}
	
	private IEnumerator CheckForCompletion()
	{
		finished = false;
		
		// A use-once spawner has spawned everything by now and removes itself; its enemies stay
		// under their own parent.
		if(useOnce)
		{
			finished = true;
			Destroy(gameObject);
			yield return null;
		}
		
		yield return new WaitForSeconds(0.3f);
		
		// Then finished stays false until the holder has no children left or has been destroyed by
		// DestroyAllSpawns.
		while(enemyParentObject != null && enemyParentObject.transform.childCount > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		
		finished = true;
		
		yield return null;
	}
}
