/*
 * Keeps this object at the X and Z offset from the car it had in Awake, leaving its own height
 * unchanged.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
	public Transform car;

	float deltaX;
	float deltaZ;

	void Awake() {
		deltaX = car.position.x - transform.position.x;
		deltaZ = car.position.z - transform.position.z;
	}

	void Update()
	{
		transform.position = new Vector3(car.position.x - (deltaX)
			, transform.position.y
			, car.position.z - (deltaZ));
	}
}
