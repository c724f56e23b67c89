/*
 * Every frequency seconds, 0.5 by default, the logo Image gets a random sprite from spritesSR; t
 * sums frame time and restarts at zero after each swap.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class AnimText : MonoBehaviour
{
	public Sprite[] spritesSR;
	
	public Image logo;
	
	public float frequency;
	
	public float t;
	
	
	public AnimText()
	{
		frequency = 0.5f;
	}
	
	public virtual void  Update()
	{
		t += Time.deltaTime;
		if (t > frequency)
		{
			AnimateLogo();
			t = 0;
		}
	}
	
	public virtual void  AnimateLogo()
	{
		logo.sprite = spritesSR[UnityEngine.Random.Range(0,spritesSR.Length)];
	}
	
	
	public virtual void  Main()
	{
	}
}
