/*
 * Moves a plane's material alpha toward 0 or 1 at fadeSpeed per second in the direction of
 * fadeDir. fadeIn (-1) clears the plane, fadeOut (1) makes it opaque, and Start begins clearing.
 */
using UnityEngine;

[System.Serializable]
public class FadeInOut : MonoBehaviour
{
    public float fadeSpeed = 0.3f;
    public Renderer fadePlane;
    public float alpha = 1.0f;
    public int fadeDir = -1;

    public virtual void Update()
    {
        float orgAlpha = alpha;

        alpha += fadeDir * fadeSpeed * Time.deltaTime;
        alpha = Mathf.Clamp01(alpha);

        if (orgAlpha != alpha)
        {
            // Turns the renderer off once fully clear and back on when alpha rises again; at 0.3
            // per second a full fade takes about 3.3 s.
            if (alpha <= 0 && fadePlane.enabled)
                fadePlane.enabled = false;
            else if (alpha > Mathf.Epsilon && !fadePlane.enabled)
                fadePlane.enabled = true;

            var tempColor = fadePlane.material.color;
            tempColor.a = alpha;
            fadePlane.material.color = tempColor;
        }
    }

    public virtual void fadeIn()
    {
        fadeDir = -1;
    }

    public virtual void fadeOut()
    {
        fadeDir = 1;
    }

    public virtual void Start()
    {
        fadeIn();
    }
}
