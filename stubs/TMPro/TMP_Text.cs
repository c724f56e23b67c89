// Stand-in for TextMesh Pro's TMPro text labels: TMP_Text, TextMeshProUGUI, TMP_FontAsset, text info and link look-up.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions { Left, Center, Right }

	public class TMP_FontAsset : Object { }

	public struct TMP_LinkInfo
	{
		internal string m_Id, m_Text;
		internal int m_First, m_Length;
		public string GetLinkID() { return m_Id; }
		public string GetLinkText() { return m_Text; }
	}

	public class TMP_TextInfo
	{
		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
		internal string m_Visible = "";
	}

	public abstract class TMP_Text : Graphic
	{
		string m_Text = "";
		TMP_TextInfo m_Info;
		string m_InfoOf;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public TMP_FontAsset font { get; set; }
		public float fontSize { get; set; } = 36f;
		public TextAlignmentOptions alignment { get; set; }
		public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

		static readonly Regex s_Tag = new Regex("<(/?)([a-zA-Z-]+|#[0-9a-fA-F]+)(=[^<>]*)?>");

		// The text as shown (rich-text tags taken out, <br> a line break) and its <link="id">...</link> spans.
		public TMP_TextInfo textInfo
		{
			get
			{
				if (m_Info != null && m_InfoOf == m_Text) return m_Info;
				var visible = new StringBuilder();
				var links = new List<TMP_LinkInfo>();
				var open = new Stack<int>();
				int at = 0;
				foreach (Match m in s_Tag.Matches(m_Text))
				{
					visible.Append(m_Text, at, m.Index - at);
					at = m.Index + m.Length;
					string name = m.Groups[2].Value.ToLowerInvariant();
					if (name == "br") visible.Append('\n');
					else if (name == "link" && m.Groups[1].Value == "")
					{
						links.Add(new TMP_LinkInfo { m_Id = m.Groups[3].Value.TrimStart('=').Trim('"', '\''), m_First = visible.Length });
						open.Push(links.Count - 1);
					}
					else if (name == "link" && open.Count > 0)
					{
						int i = open.Pop();
						var l = links[i];
						l.m_Length = visible.Length - l.m_First;
						l.m_Text = visible.ToString(l.m_First, l.m_Length);
						links[i] = l;
					}
				}
				visible.Append(m_Text, at, m_Text.Length - at);
				m_InfoOf = m_Text;
				return m_Info = new TMP_TextInfo { linkInfo = links.ToArray(), m_Visible = visible.ToString() };
			}
		}
	}

	public class TextMeshProUGUI : TMP_Text { }

	public static class TMP_TextUtilities
	{
		// Headless layout: one line per '\n' of the shown text, each glyph 0.5 * fontSize wide and each line fontSize high,
		// starting at the rect's top-left corner; position is a screen point on an overlay canvas (camera is not used).
		// Returns the index in textInfo.linkInfo of the link whose characters hold the point, else -1.
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			var info = text.textInfo;
			RectTransform rt = text.rectTransform;
			Vector2 p = rt.ScreenToLocal(new Vector2(position.x, position.y));
			Rect r = rt.rect;
			float w = 0.5f * text.fontSize, h = text.fontSize;
			if (w <= 0f) return -1;
			float dx = p.x - r.x, dy = r.y + r.height - p.y;
			if (dx < 0f || dy < 0f) return -1;
			int line = (int)(dy / h), column = (int)(dx / w);
			string[] lines = info.m_Visible.Split('\n');
			if (line >= lines.Length || column >= lines[line].Length) return -1;
			int index = column;
			for (int i = 0; i < line; i++) index += lines[i].Length + 1;
			for (int i = 0; i < info.linkInfo.Length; i++)
				if (index >= info.linkInfo[i].m_First && index < info.linkInfo[i].m_First + info.linkInfo[i].m_Length) return i;
			return -1;
		}
	}
}
