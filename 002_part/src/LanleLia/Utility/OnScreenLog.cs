using UnityEngine;

namespace LanleLia.Utility
{
	/// <summary>
	/// Debug messages of the platform layer; they go to the log.
	/// </summary>
	public static class OnScreenLog
	{
		public static void Add(string message)
		{
			Debug.Log(message);
		}
	}
}
