using UnityEngine;

[System.Serializable]
public class copyCamera : MonoBehaviour {
    public NewCameraFollow mainCameraFollow;
    public Camera mainCamera;
	// Use this for initialization
	public virtual void Start () {
        // Replaces any inspector value with the follow camera's own Camera.
        mainCamera = mainCameraFollow.GetComponent<Camera>();
	}
	
	// Update is called once per frame
	public virtual void Update () {
        // FOV is copied only outside the intro zoom, so during it this camera keeps its last
        // value.
        if (!mainCameraFollow.introFOV)
          GetComponent<Camera>().fieldOfView = mainCamera.fieldOfView;
	}
}
