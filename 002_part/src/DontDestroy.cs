/*
 * Keeps its object alive across scene loads, or deactivates it outside debug builds when debugOnly
 * is set.
 */
using UnityEngine;

[System.Serializable]
public class DontDestroy : MonoBehaviour
{
	public bool debugOnly;

	public DontDestroy()
	{
	}

	public virtual void Awake()
	{
		if (debugOnly && !Debug.isDebugBuild)
			gameObject.SetActive(false);
		else
			Object.DontDestroyOnLoad(gameObject);
	}

	public virtual void Main()
	{
	}
}
