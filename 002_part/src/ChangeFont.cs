/*
 * Swaps a TextMeshPro label between fontArial and the font it had when first looked up; Initialize
 * caches both lazily, so either swap works even before Start.
 */
using UnityEngine;
using TMPro;


[System.Serializable]
public class ChangeFont : MonoBehaviour {

	public TMP_FontAsset fontArial;
	private TMP_FontAsset fontNormal;
	private TextMeshProUGUI text;

	// Use this for initialization
	public virtual void Start () {
		Initialize();
	}

	void Initialize() 
	{
		if(text == null)
		{
			text = GetComponent(typeof(TextMeshProUGUI)) as TextMeshProUGUI;
			fontNormal = text.font;
		}
	}
	
	public virtual void ChangeFontToArial()
	{
		Initialize();
		text.font = fontArial;
	}


	public virtual void ChangeFontToNormal()
	{		
		Initialize();
		text.font = fontNormal;
	}
}
