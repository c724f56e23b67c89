/*
 * Each frame copies the color of the copyFrom renderer onto this object's CanvasRenderer but
 * restores this renderer's own alpha, so only the tint follows the source.
 */
using System;
using UnityEngine;
[Serializable]
public class UICopyColor : MonoBehaviour
{
    public CanvasRenderer copyFrom;
    CanvasRenderer canvasRenderer;

    // Use this for initialization
    public virtual void Start()
    {
        canvasRenderer = (CanvasRenderer)this.GetComponent(typeof(CanvasRenderer));
    }
	
	// Update is called once per frame
    public virtual void Update()
    {
        float prevAlpha = canvasRenderer.GetAlpha();
        canvasRenderer.SetColor(copyFrom.GetColor());
        canvasRenderer.SetAlpha(prevAlpha);
    }
}
