/*
 * Spins its object about the local Y axis at speed degrees per second.
 */
using UnityEngine;

[System.Serializable]
public class rotateGFX : MonoBehaviour {

	public float speed = 100f;

	public virtual void Update () {
		transform.Rotate (0, Time.deltaTime * speed, 0);
	}
	
	public virtual void Main () {
	}
}
