/*
 * Places a car's shadow projector. SetParams applies the params entry for the given car and stores
 * its start position and the sun's direction. Update then puts the projector back at that start
 * each frame and shifts it along the sun direction by sunOffset. Until SetParams runs,
 * startPosition is the zero vector.
 */
using UnityEngine;

[System.Serializable]
public class ShadowParams
{
	public CARS  car;
	public Vector3 position;
	public float shadowSize;
	public Material material;
}

[System.Serializable]
public class CarShadowProjector : MonoBehaviour {
	public float sunOffset = 0.03f;
	public Vector3 sunDirection = new Vector3(-1,0,0);
	public ShadowParams[] @params;

	private Vector3 startPosition;

	public virtual void SetParams( CARS car  )
	{
		Projector projector = (Projector)GetComponent(typeof(Projector));
		for( int i = 0 ; i < @params.Length; i++)
			if( @params[i].car == car )
			{
								// put projector in right place
				transform.localPosition = @params[i].position;
				startPosition = transform.localPosition;
								// set size
				projector.orthographicSize = @params[i].shadowSize;
								// set material
				projector.material = @params[i].material;
				
				break;
			}
				// set sunDirection
		sunDirection = GameObject.Find("SUN").transform.forward; 
		// Zeroing y keeps the per-frame shift horizontal, so the shadow slides across the ground
		// rather than up or down.
		sunDirection.y = 0;
	}

			// Update is called once per frame
	public virtual void Update () 
	{
		transform.localPosition = startPosition;
		transform.Translate(sunDirection*sunOffset, Space.World);
	}
}
