/*
 * Singleton keeper with its own static slot: the first instance persists across scene loads, and
 * later copies of this class destroy themselves.
 */
using UnityEngine;

[System.Serializable]
public class DontDestroyUnique3 : MonoBehaviour
{
	[System.NonSerialized]
	private static DontDestroyUnique3 s_instance;

	public DontDestroyUnique3()
	{
	}

	public virtual void Awake()
	{
		if (s_instance != null)
			Object.Destroy(gameObject);
		else
		{
			s_instance = this;
			Object.DontDestroyOnLoad(gameObject);
		}
	}

	public virtual void Main()
	{
	}
}
