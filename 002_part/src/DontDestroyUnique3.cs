using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class DontDestroyUnique3 : MonoBehaviour
{
	[System.NonSerialized]
	private static DontDestroyUnique3 s_instance;

	public DontDestroyUnique3()
	{
	}

	public virtual new void Awake()
	{
		// The first instance to wake wins; any later copy, such as the one reloaded with its
		// scene, destroys its whole GameObject.
		if ((Object)s_instance != (Object)null)
			Object.Destroy((Object)((Component)this).gameObject);
		else
		{
			s_instance = this;
			Object.DontDestroyOnLoad((Object)((Component)this).gameObject);
		}
	}

	public virtual new void Main()
	{
	}
}
