// Stand-in for the engine's UnityEngine.PlayerPrefs: an in-memory key/value store.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue) { return s_Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static void SetInt(string key, int value) { s_Values[key] = value; }
	}
}
