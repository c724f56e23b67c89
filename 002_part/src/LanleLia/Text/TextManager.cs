using System.Collections.Generic;
using System.IO;
using LanleLia.Save;
using UnityEngine;

namespace LanleLia.Text
{
	/// <summary>
	/// The game's texts in every language, read once from the table texts.tsv in the streaming
	/// assets: a header line "key", then "code display word" a language (the first is English),
	/// then one line a key with its text in each language, tab separated. A missing text reads as
	/// the English one, a missing key as the key itself. The language is the one kept in the
	/// settings as "currLang", so it follows the loaded save; none or an unknown code means
	/// English.
	/// </summary>
	public class TextManager
	{
		const string English = "en";

		static TextManager instance;

		readonly List<string> codes = new List<string>();
		readonly List<string> displayWords = new List<string>();
		readonly List<bool> specialFont = new List<bool>();
		readonly Dictionary<string, string[]> texts = new Dictionary<string, string[]>();

		public static TextManager GetInstance()
		{
			if (instance == null)
				instance = new TextManager();
			return instance;
		}

		TextManager()
		{
			string[] lines = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "texts.tsv"));
			string[] header = lines[0].Split('\t');
			for (int i = 1; i < header.Length; i++)
			{
				int space = header[i].IndexOf(' ');
				codes.Add(header[i].Substring(0, space));
				displayWords.Add(header[i].Substring(space + 1));
				specialFont.Add(false);
			}
			for (int l = 1; l < lines.Length; l++)
			{
				if (lines[l].Length == 0)
					continue;
				string[] cells = lines[l].Split('\t');
				texts[cells[0]] = cells;
				// A language whose letters lie beyond the Latin script needs the special font.
				for (int i = 1; i < cells.Length && i <= codes.Count; i++)
					foreach (char c in cells[i])
						if (char.IsLetter(c) && c > '\u024F')
							specialFont[i - 1] = true;
			}
		}

		public string currLang
		{
			get
			{
				string code = SaveMap.GetString("currLang", English);
				return codes.Contains(code) ? code : English;
			}
			set { SaveMap.SetString("currLang", codes.Contains(value) ? value : English); }
		}

		public string GetText(string key)
		{
			string[] cells;
			if (!texts.TryGetValue(key, out cells))
				return key;
			int column = codes.IndexOf(currLang) + 1;
			return column < cells.Length && cells[column].Length > 0 ? cells[column] : cells[codes.IndexOf(English) + 1];
		}

		public string GetCredits()
		{
			return GetText("CREDITS_TEXT").Replace("<br>", "\n");
		}

		public string[] GetSupportedLanguages()
		{
			return displayWords.ToArray();
		}

		public int GetCurrentLanguageIndex()
		{
			return codes.IndexOf(currLang);
		}

		public void setLanguageByDisplayWord(string word)
		{
			int index = displayWords.IndexOf(word);
			currLang = index < 0 ? English : codes[index];
		}

		public bool needSpecialFont()
		{
			return specialFont[codes.IndexOf(currLang)];
		}

		public bool needSpecialFont(string word)
		{
			int index = displayWords.IndexOf(word);
			return index >= 0 && specialFont[index];
		}
	}
}
