// Stand-in for the engine's UnityEngine.Resources, TextAsset and ScriptableObject: assets registered by the start program, text files from the Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
		static string s_Folder;

		// Set by the start program: the Resources folder; a path not registered is read from <Folder>/<path>.* as a TextAsset.
		public static string Folder { get { return s_Folder ?? Path.Combine(Application.dataPath, "Resources"); } set { s_Folder = value; } }
		public static void Register(string path, Object asset) { s_Assets[path] = asset; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (s_Assets.TryGetValue(path, out var asset) && asset && systemTypeInstance.IsInstanceOfType(asset)) return asset;
			// Unity loads any kind of asset from a Resources folder; here a file only ever becomes
			// a TextAsset, and other types must be registered.
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			string full = Path.Combine(Folder, path), dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			string found = Directory.GetFiles(dir, file + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == file).OrderBy(f => f).FirstOrDefault();
			return found == null ? null : new TextAsset(File.ReadAllBytes(found)) { name = file };
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// The operation completes at once, unlike Unity, where the unload finishes later.
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { using (var r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) return r.ReadToEnd(); } }
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}
}
