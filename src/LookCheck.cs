/*
 * Turns on camera rotation, then waits for the first touch while enabled. It enables
 * speechBubbleAfterLook secondsToLookAround seconds after that touch and removes itself.
 */
using UnityEngine;
using System.Collections;

public class LookCheck : MonoBehaviour {

	public SpeechBubble speechBubbleAfterLook;
	public float secondsToLookAround = 2f;
	
	private Touch t;
	private CameraControl cameraScript;
	private bool looked;
	
	void Awake()
	{
		cameraScript = Camera.main.GetComponent<CameraControl>();
		// Disabled until another script enables it. Start and Update only run from then on.
		enabled = false;
	}
	
	void Start () 
	{
		cameraScript.canRotateCamera = true;	
	}
	
	void Update () 
	{
		if(!looked)
		{
			if(Input.touchCount > 0)
			{
				t = Input.GetTouch(0);
				if(t.phase == TouchPhase.Began)
				{
					StartCoroutine(DoFinaliseLooking());
					// The flag stops later touches from starting another wait while the delay
					// runs.
					looked = true;
				}
			}
		}
	}
	
	IEnumerator DoFinaliseLooking()
	{
		yield return new WaitForSeconds(secondsToLookAround);
		speechBubbleAfterLook.enabled = true;
		Destroy(this);
	}
}
