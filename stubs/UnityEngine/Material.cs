// Stand-in for the engine's UnityEngine.Material and Shader: a named shader and a dictionary of property values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, object> m_Props = new Dictionary<string, object>();
		HashSet<string> m_Keywords = new HashSet<string>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			m_Props = new Dictionary<string, object>(source.m_Props);
			m_Keywords = new HashSet<string>(source.m_Keywords);
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string name) { return m_Props.TryGetValue(name, out var v) ? (T)v : default(T); }
		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public Color GetColor(string name) { return Get<Color>(name); }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name); }
		public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "_ST"] = value; }
		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		Shader() { }
		// The same shader object for the same name.
		public static Shader Find(string name)
		{
			// Any name yields a shader here, made on first request; Unity returns null for a name
			// it cannot find.
			if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}
}
