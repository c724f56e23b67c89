/*
 * Scales a canvas RectTransform uniformly to the main camera's field of view times factor, so its
 * size follows the camera zoom. Awake applies the serialized startFov at once. Update eases toward
 * the live FOV unless the camera follow is in its intro. SetOverscan recomputes factor and can
 * snap the scale immediately.
 */
using UnityEngine;

[System.Serializable]
public class FOVscale : MonoBehaviour
{
    public float factor = 0.01f;
    public float minFactor = 0.0005f;
    public float maxFactor = 0.0007f;

    RectTransform canvasRect;

    public NewCameraFollow mainCameraFollow;

    public float startFov;

    public virtual void Awake()
    {
        canvasRect = gameObject.GetComponent<RectTransform>();
        startFov *= factor;
        canvasRect.localScale = new Vector3(startFov, startFov, startFov);
    }

    public virtual void Update()
    {
        if (!mainCameraFollow.introFOV)
        {
            startFov = Camera.main.fieldOfView;
            startFov *= factor;
            // The lerp rate uses unscaledDeltaTime * 2, so the easing continues while the time
            // scale is zero.
            canvasRect.localScale = Vector3.Lerp(canvasRect.localScale, new Vector3(startFov, startFov, startFov), Time.unscaledDeltaTime * 2);
        }
    }

    public virtual void SetOverscan(int overscanValue, bool immediately)
    {
        // Maps overscan -5..5 linearly onto minFactor..maxFactor; 0 gives 0.0005 + 0.0002 * 5 / 10
        // = 0.0006.
        factor = minFactor + (maxFactor - minFactor) * (overscanValue + 5) / 10;

        if (immediately)
        {
            startFov = Camera.main.fieldOfView;
            startFov *= factor;
            canvasRect.localScale = new Vector3(startFov, startFov, startFov);
        }
    }
}
