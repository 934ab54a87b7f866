/* OblitInk Barrage - DelayedActivation.cs */

using UnityEngine;
using System.Collections;

public class DelayedActivation : MonoBehaviour
{
	public MonoBehaviour behaviourToActivate;
	public float timeBeforeActivation=1.0f;

	void Awake()
	{
		if (behaviourToActivate!=null)
		{
			// Switched off in Awake so the target stays off until the delay ends, even if it
			// starts enabled.
			behaviourToActivate.enabled=false;
		}
	}

	IEnumerator Start()
	{
		yield return new WaitForSeconds(timeBeforeActivation);
		
		if (behaviourToActivate!=null)
		{
			behaviourToActivate.enabled=true;
		}
		
		// Removes only this component; the activated behaviour keeps running.
		Destroy(this);
		yield return null;
	}
	
}
