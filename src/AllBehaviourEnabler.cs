/* OblitInk Barrage - AllBehaviourEnabler.cs */

using UnityEngine;

//Enables all scripts under this target
public class AllBehaviourEnabler : MonoBehaviour
{
	public GameObject targetToEnableBehavioursOn;
	
	void Start()
	{
		// Includes inactive-safe components on active children only, and the target object itself.
		MonoBehaviour[] behaviours=targetToEnableBehavioursOn.GetComponentsInChildren<MonoBehaviour>();
		
		for (int index=0; index<behaviours.Length; index++)
		{
			behaviours[index].enabled=true;
		}
	}
}
