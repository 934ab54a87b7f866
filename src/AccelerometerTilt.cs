/*
 * Tilts the object around its starting position from device acceleration. Each late update the
 * target is the start position shifted by the scaled reading, and the object eases toward it.
 */
using UnityEngine;

public class AccelerometerTilt : MonoBehaviour
{
	private float xAcceleration;
	private float yAcceleration;
	
	public float limit = 10.0f;
	
	private Vector3 originalPosition = Vector3.zero;
	private Vector3 desiredPosition = Vector3.zero;
	
	void Start ()
	{
		originalPosition = this.transform.position;
		desiredPosition = originalPosition;
	}
	
	void LateUpdate ()
	{
		desiredPosition = originalPosition;
		
		xAcceleration = Input.acceleration.x;
		yAcceleration = Input.acceleration.y;
		
		// Offsets x and caps it at 0.25. With limit 10, a reading of 0 becomes 0.25 and lowers the
		// target by 2.5 units.
		xAcceleration += 0.7f;
		
		if( xAcceleration > 1 )
		{
			xAcceleration = 1;
		}
		
		if( xAcceleration > 0.25f )
		{
			xAcceleration = 0.25f;
		}
	
		desiredPosition.x += -( yAcceleration * limit );
		desiredPosition.y += -( xAcceleration * limit );
		
		this.transform.position = Vector3.Lerp( this.transform.position, desiredPosition, Time.deltaTime * 5.0f );
	}
}
