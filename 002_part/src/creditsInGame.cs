/*
 * Shows a localized credit caption near a point on the track. Update checks the squared distance
 * to the player's car each frame and starts creditsFollow once, when the car comes within
 * minDistance. The caption then fades in and out over duration seconds while drifting with the
 * car.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using LanleLia.Text;

[System.Serializable]
public class creditsInGame : MonoBehaviour 
{	
	public Transform playercar;
	TextMeshProUGUI title;
	public float minDistance;
	public float duration;
	public float speed;
	public float alphaSpeed;
	public string textId;
	public string personName;
	bool creditFollowed = false;
	Vector3 previous, offset;
	float sqrLen;
	TextManager textManager;
	
	// Use this for initialization
	public virtual void Start () 
	{
		title = GetComponent<TextMeshProUGUI>();
		title.alpha = 0;
		textManager=TextManager.GetInstance();
		// The localized entry is shown smaller, then a newline and personName; any <br> becomes a
		// newline.
		title.text=@"<size=-0.5>"+textManager.GetText(textId)+@"</size>"+"\n"+personName;
		title.text=title.text.Replace("<br>","\n");
		if (textManager.needSpecialFont())
		{
			ChangeFont[] components = GetComponentsInChildren<ChangeFont>(true);
			foreach( ChangeFont component in components) 
			{ component.ChangeFontToArial();}
		}
	}
	
	// Update is called once per frame
	public virtual void Update () 
	{
		offset = playercar.position-transform.position;
		sqrLen =offset.sqrMagnitude;
	

		if( !creditFollowed  && ( sqrLen < minDistance * minDistance) )
		{
			creditFollowed = true;
			previous = playercar.position;
			StartCoroutine("creditsFollow");
		}
	}
	
	public virtual IEnumerator creditsFollow()
	{
		var t = duration;
		while (t > 0)
		{
			// This factor rises from 0 to 1 at half-time and back to 0; with duration 4 it peaks
			// at t = 2. Both alpha and how far the caption follows the car's per-frame movement
			// scale with it.
			var animationSin = Mathf.Sin(Mathf.PI * t/duration);
			
			title.alpha = animationSin * alphaSpeed;
			
			var newPrevious = playercar.position;
			var newOffset = newPrevious - previous;
			var targetPosition = transform.position + newOffset;
			transform.position = Vector3.Lerp(transform.position, targetPosition, animationSin * speed);
			
			previous = playercar.position;
			
			t -= Time.deltaTime;
			
			yield return null;
		}
		
		title.alpha = 0;
	}
}
