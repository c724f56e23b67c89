/*
 * Scrolls the detail texture of this UI Image's material sideways in step with a car's speed while
 * time runs.
 */
using UnityEngine;

[System.Serializable]
public class shadowAnimation : MonoBehaviour {
	
	public car car;
	public float animationSpeed = 1;
	public float currentOffset;
	public Material animMaterial;
	
	public virtual void Start (  ){
		animMaterial = GetComponent<UnityEngine.UI.Image>().material;
	}

	public virtual void Update (){
		if (Time.timeScale > 0){
			// The step is per frame, not scaled by deltaTime.
			currentOffset += car.currentSpeed * animationSpeed;
			animMaterial.SetTextureOffset ("_DetailAlbedoMap", new Vector2(currentOffset, 0));
		}
	}
	
	public virtual void Main () {}
}
