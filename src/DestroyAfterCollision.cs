/* OblitInk Barrage - DestroyAfterCollision.cs */

using UnityEngine;

//Used by buildings as an alternative to shattering when they are struck by a shuriken
public class DestroyAfterCollision : MonoBehaviour
{	
	//Avoid erroneous collisions (when a shot is thrown)
	void Awake()
	{
		// Collisions are ignored until another script enables this component.
		enabled=false;
	}
	
	void OnCollisionEnter()
	{
		//Will only react to an enemy shuriken, or a player shot
		if (enabled==true)
		{
			Destroy(gameObject);
		}
	}
}
