using System.Collections.Generic;

namespace LanleLia.Save
{
	/// <summary>
	/// In-memory store of settings and progress, one typed value a key. A missing key, or one
	/// stored with another type, reads as the default. SaveManager writes it to disk and reads it
	/// back.
	/// </summary>
	public static class SaveMap
	{
		internal static Dictionary<string, object> entries = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return entries.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public static bool GetBool(string key) { return Get(key, false); }
		public static bool GetBool(string key, bool defaultValue) { return Get(key, defaultValue); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static void SetBool(string key, bool value) { entries[key] = value; }
		public static void SetInt(string key, int value) { entries[key] = value; }
		public static void SetFloat(string key, float value) { entries[key] = value; }
		public static void SetString(string key, string value) { entries[key] = value; }

		public static void DeleteAll() { entries.Clear(); }
	}
}
