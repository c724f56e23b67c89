using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace LanleLia.Save
{
	/// <summary>
	/// Writes SaveMap to one file in the persistent data folder and reads it back. saveMode tells
	/// how the last operation ended: 0 idle, 1 no save yet, 2 ok, 3 corrupt, 4 no space.
	/// The file is a header line, then one "type key=value" line an entry (type bool, int, float
	/// or string; in a string a backslash, a line feed and a carriage return are written \\, \n
	/// and \r). A file that does not read this way is corrupt.
	/// Each operation ends one frame later by calling LoadingResults on the screens that were in
	/// the scene when it was asked for (those still there), as an asynchronous platform save does.
	/// </summary>
	public class SaveManager : MonoBehaviour
	{
		const string Header = "LanleLiaSave 1";
		const string FileName = "save.txt";

		public int saveMode;

		static string FilePath()
		{
			return Path.Combine(Application.persistentDataPath, FileName);
		}

		public virtual void Load()
		{
			List<GameObject> requesters = Requesters();
			if (!File.Exists(FilePath()))
				saveMode = 1;
			else
			{
				Dictionary<string, object> read = Parse(File.ReadAllLines(FilePath()));
				if (read == null)
					saveMode = 3;
				else
				{
					SaveMap.entries = read;
					saveMode = 2;
				}
			}
			StartCoroutine(Report(requesters));
		}

		public virtual void Save()
		{
			List<GameObject> requesters = Requesters();
			string temp = FilePath() + ".tmp";
			try
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(temp, Write(), new UTF8Encoding(false));
				File.Move(temp, FilePath(), true);
				saveMode = 2;
			}
			catch (IOException)
			{
				File.Delete(temp);
				saveMode = 4;
			}
			StartCoroutine(Report(requesters));
		}

		public virtual void Delete()
		{
			List<GameObject> requesters = Requesters();
			File.Delete(FilePath());
			SaveMap.DeleteAll();
			saveMode = 1;
			StartCoroutine(Report(requesters));
		}

		List<GameObject> Requesters()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (MonoBehaviour screen in FindObjectsOfType(typeof(MonoBehaviour)))
				if (screen.GetType().GetMethod("LoadingResults", Type.EmptyTypes) != null && !list.Contains(screen.gameObject))
					list.Add(screen.gameObject);
			return list;
		}

		IEnumerator Report(List<GameObject> requesters)
		{
			yield return null;
			foreach (GameObject screen in requesters)
				if (screen)
					screen.SendMessage("LoadingResults", SendMessageOptions.DontRequireReceiver);
		}

		static string Write()
		{
			StringBuilder text = new StringBuilder(Header).Append('\n');
			List<string> keys = new List<string>(SaveMap.entries.Keys);
			keys.Sort(StringComparer.Ordinal);
			foreach (string key in keys)
			{
				object value = SaveMap.entries[key];
				if (value is bool)
					text.Append("bool ").Append(key).Append('=').Append((bool)value ? "true" : "false");
				else if (value is int)
					text.Append("int ").Append(key).Append('=').Append(((int)value).ToString(CultureInfo.InvariantCulture));
				else if (value is float)
					text.Append("float ").Append(key).Append('=').Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
				else
					text.Append("string ").Append(key).Append('=').Append((value as string ?? string.Empty).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r"));
				text.Append('\n');
			}
			return text.ToString();
		}

		static Dictionary<string, object> Parse(string[] lines)
		{
			if (lines.Length == 0 || lines[0] != Header)
				return null;
			Dictionary<string, object> read = new Dictionary<string, object>();
			for (int i = 1; i < lines.Length; i++)
			{
				int space = lines[i].IndexOf(' ');
				int equals = lines[i].IndexOf('=');
				if (space < 1 || equals < space + 2)
					return null;
				string type = lines[i].Substring(0, space);
				string key = lines[i].Substring(space + 1, equals - space - 1);
				string value = lines[i].Substring(equals + 1);
				bool b;
				int n;
				float f;
				if (type == "bool" && bool.TryParse(value, out b))
					read[key] = b;
				else if (type == "int" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
					read[key] = n;
				else if (type == "float" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
					read[key] = f;
				else if (type == "string" && Unescape(value, out value))
					read[key] = value;
				else
					return null;
			}
			return read;
		}

		static bool Unescape(string value, out string result)
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] != '\\')
				{
					text.Append(value[i]);
					continue;
				}
				if (++i == value.Length)
				{
					result = null;
					return false;
				}
				if (value[i] == 'n') text.Append('\n');
				else if (value[i] == 'r') text.Append('\r');
				else if (value[i] == '\\') text.Append('\\');
				else
				{
					result = null;
					return false;
				}
			}
			result = text.ToString();
			return true;
		}
	}
}
