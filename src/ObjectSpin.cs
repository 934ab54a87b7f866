/*
 * Rotates the object about its local Y axis by spinRate degrees per second, every frame, from
 * Awake.
 */
using UnityEngine;
using System.Collections;

public class ObjectSpin : MonoBehaviour {
	public float spinRate = 720.0f;
	
	void Awake () {
		StartCoroutine(DoSpin());
	}
	
	IEnumerator DoSpin() {
		while (true) {
			transform.Rotate (0, spinRate * Time.deltaTime, 0);
			yield return new WaitForEndOfFrame();
		}
	}
}
