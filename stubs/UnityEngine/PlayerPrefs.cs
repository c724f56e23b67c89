// Stand-in for the engine's UnityEngine.PlayerPrefs: a key/value store kept across sessions, in the persistent data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> s_Values = new Dictionary<string, int>();
		static string s_File;

		// The store of the current data folder ("key=value" lines), read again when the folder changes.
		static Dictionary<string, int> Values()
		{
			var file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
			if (file == s_File) return s_Values;
			s_File = file;
			s_Values.Clear();
			if (File.Exists(file))
				foreach (var line in File.ReadAllLines(file))
				{
					int at = line.LastIndexOf('=');
					s_Values[line.Substring(0, at)] = int.Parse(line.Substring(at + 1));
				}
			return s_Values;
		}

		public static int GetInt(string key, int defaultValue) { return Values().TryGetValue(key, out var v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static void SetInt(string key, int value)
		{
			Values()[key] = value;
			File.WriteAllLines(s_File, s_Values.Select(kv => kv.Key + "=" + kv.Value));
		}
	}
}
