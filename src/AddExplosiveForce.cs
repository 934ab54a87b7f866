/* OblitInk Barrage - AddExplosiveForce.cs */

using UnityEngine;

//Explode a ragdoll
public class AddExplosiveForce : MonoBehaviour
{
	public GameObject objectToExplode;
	public float explosionIntensity=50;
	
	void Start()
	{
		// Applied once as an impulse centred on this object, with radius 10 and upwards modifier
		// 3.
		objectToExplode.rigidbody.AddExplosionForce(explosionIntensity,transform.position,10,3,ForceMode.Impulse);
	}
}
