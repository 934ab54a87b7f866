/* OblitInk Barrage - DelayedDestroy.cs */

using UnityEngine;

public class DelayedDestroy : MonoBehaviour
{
	public float timeToLiveInSeconds=1;
	
	void Start()
	{
		// Destroys the whole GameObject, not just this component, after the delay.
		Destroy(gameObject,timeToLiveInSeconds);
	}
}
