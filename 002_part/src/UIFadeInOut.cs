/*
 * Moves the alpha of this object's Graphic every frame by fadeDir times fadeSpeed. FadeOut starts
 * from clear and rises toward opaque; FadeIn snaps to opaque and falls toward clear. The Graphic
 * is disabled once alpha drops below zero and enabled again above Epsilon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UIFadeInOut : MonoBehaviour
{

    public float fadeSpeed = 0.3f;
    public float alpha = 1;
    public bool fadeInAtStart;
    int fadeDir = -1;
    Graphic graphic;
	// Use this for initialization
    public virtual void Start()
    {
        graphic = (Graphic)this.GetComponent(typeof(Graphic));
        if (fadeInAtStart)
            FadeIn();
    }
	
	// Update is called once per frame
    public virtual void Update()
    {
        // With fadeSpeed 0.3 a full fade from 0 to 1 takes about 3.3 seconds; the clamp below
        // keeps alpha within 0 to 1.
        alpha += (fadeDir * fadeSpeed) * Time.deltaTime;
        if (alpha < 0 && graphic.enabled)
            graphic.enabled = false;
        else if (alpha > Mathf.Epsilon && !graphic.enabled)
            graphic.enabled = true;
            
        
        alpha = Mathf.Clamp01(alpha);
        

        Color col = graphic.color;
        col.a = alpha;
        graphic.color = col;
    }

    public virtual void FadeIn()
    {
        alpha = 1;

        // FadeIn may run before Start, so it fetches the Graphic itself when needed.
        if (graphic == null)
            graphic = (Graphic)this.GetComponent(typeof(Graphic));

        Color col = graphic.color;
        col.a = alpha;
        graphic.color = col;
        fadeDir = -1;
        graphic.enabled = true;

    }

    public virtual void FadeOut()
    {
        alpha = 0;
        fadeDir = 1;
    }
}
