using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class DontDestroy : MonoBehaviour
{
	public bool debugOnly;

	public DontDestroy()
	{
	}

	public virtual new void Awake()
	{
		// In non-debug builds a debug-only object is deactivated instead of persisting across
		// scene loads.
		if (debugOnly && !Debug.isDebugBuild)
			((Component)this).gameObject.SetActive(false);
		else
			Object.DontDestroyOnLoad((Object)((Component)this).gameObject);
	}

	public virtual new void Main()
	{
	}
}
