/*
 * Moves a CanvasGroup's alpha toward 0 or 1 each frame. FadeIn starts fully opaque and lowers
 * alpha to transparent, while FadeOut starts transparent and raises it to opaque.
 */
using System;
using UnityEngine;

[Serializable]
public class CanvasFadeInOut : MonoBehaviour
{
	public float fadeSpeed;

	public float alpha;

	public bool fadeInAtStart;

	private int fadeDir;

	private CanvasGroup graphic;

	public CanvasFadeInOut()
	{
		fadeSpeed = 0.3f;
		alpha = 1f;
		fadeDir = -1;
	}

	public virtual void Start()
	{
		graphic = (CanvasGroup)GetComponent(typeof(CanvasGroup));
		if (fadeInAtStart)
		{
			FadeIn();
		}
	}

	public virtual void Update()
	{
		// At the default 0.3 per second, a full fade takes about 1 / 0.3 ≈ 3.3 seconds.
		alpha += fadeDir * fadeSpeed * Time.deltaTime;
		// Clamping stops alpha at 0 or 1 instead of letting it keep moving past either end.
		alpha = Mathf.Clamp01(alpha);
		graphic.alpha = alpha;
	}

	public virtual void FadeIn()
	{
		alpha = 1f;
		// FadeIn can run before Start has cached the group, so it fetches the group here.
		if (graphic == null)
		{
			graphic = (CanvasGroup)GetComponent(typeof(CanvasGroup));
		}
		graphic.alpha = alpha;
		fadeDir = -1;
	}

	public virtual void FadeOut()
	{
		alpha = 0f;
		fadeDir = 1;
	}

	public virtual void FadeOutImmediate()
	{
		// Starting at 1 while moving upward means the clamp holds the canvas fully opaque from the
		// next frame.
		alpha = 1f;
		fadeDir = 1;
	}

	public virtual void Main()
	{
	}
}
