/*
 * Runs a timed title effect on this object's material. Initialize assigns the four textures,
 * resets the detail offset and starts Animate, which reads the titMaterial that Initialize sets.
 * Until duration, Animate fades alpha in over fadeTime and, when fadeout is set, out over the last
 * fadeTime, while it grows the scale and scrolls the detail texture. CHARPROPERTIES groups two
 * strings with the same four textures.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class titleSeqAnimation : MonoBehaviour
{
	public Material titMaterial;

	private float offset;
	
	public Texture2D maskTexture;
	
	public Texture2D occlTexture;
	
	public Texture2D emisTexture;
	
	public Texture2D BGTexture;
	
	public bool fadeout;
	
	[HideInInspector]
	public float fadeTime;
	
	[HideInInspector]
	public float duration;
	
	public float bgOffsetSpeed;
	
	public titleSeqAnimation()
	{
		fadeout = true;
		
		bgOffsetSpeed = 50;
	}
	
	public virtual void  Initialize()
	{
		titMaterial = this.GetComponent<Renderer>().material;
		titMaterial.SetTexture("_MainTex", maskTexture);
		titMaterial.SetTexture("_OcclusionMap", occlTexture);
		titMaterial.SetTexture("_EmissionMap", emisTexture);
		titMaterial.SetTexture("_DetailAlbedoMap", BGTexture);
		
		offset = 0;
		
		titMaterial.SetTextureOffset("_DetailAlbedoMap",new Vector2(0f,0f));
		
		StartCoroutine(Animate());
	}
	
	
	public virtual IEnumerator Animate()
	{
		float t = 0;
		Color mainColor = titMaterial.color;
		mainColor.a = 0;
		
		while(t < duration)
		{
			t += Time.deltaTime;
			if (t < fadeTime)
				mainColor.a = t / fadeTime;
			
			// With bgOffsetSpeed 50 the step is deltaTime/50, giving about 2% growth and 0.02
			// texture offset per second. bgOffsetSpeed must stay below 100, where the divisor
			// reaches zero.
			this.transform.localScale *= (1 + Time.deltaTime / (100 - bgOffsetSpeed));
			
			offset += (Time.deltaTime / (100 - bgOffsetSpeed));
			titMaterial.SetTextureOffset("_DetailAlbedoMap",new Vector2(offset,0f));
			
			// Example: with duration 5 and fadeTime 1, t of 4.5 gives alpha 1 - 0.5 = 0.5.
			if (t > (duration - fadeTime) && fadeout)
				mainColor.a = 1 - (t - (duration - fadeTime)) / fadeTime;
			
			titMaterial.SetColor("_Color", mainColor);
			yield return null;
		}
	}
	
	
	public virtual void  Main()
	{
	}
}
[Serializable]
public class CHARPROPERTIES
{
	public string titString;
	
	public string titName;
	
	public Texture2D maskTexture;
	
	public Texture2D occlTexture;
	
	public Texture2D emisTexture;
	
	public Texture2D BGTexture;
	
	
	public CHARPROPERTIES()
	{
	}
}
