/*
 * Turns this object toward the main camera at the end of every frame, from an endless coroutine
 * started in Awake.
 */
using UnityEngine;
using System.Collections;

public class FaceCamera : MonoBehaviour
{
	private Transform cameraTransform;
	
	private void Awake()
	{
		cameraTransform = Camera.main.transform;
		StartCoroutine(DoLookAtCamera());
	}
	
	private IEnumerator DoLookAtCamera()
	{
		while(true)
		{
			transform.LookAt(cameraTransform.position);
			
			yield return new WaitForEndOfFrame();
		}
	}
}
