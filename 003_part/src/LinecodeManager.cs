using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using LanleLia.Text;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Holds every scene's lines keyed by linecode and answers queries against the current scene only;
/// topic state lives in m_gTopicManager.
/// </summary>
public class LinecodeManager : MonoBehaviour
{
	/// <summary>
	/// An unknown scene code leaves the current scene and its lines unchanged, but the language is
	/// still refreshed from TextManager.
	/// </summary>
	public bool SetCurrentScene(string sceneCode)
	{
		Dictionary<string, LinecodeManager.LineEntry> dictionary;
		bool result = this.m_aLinecodesByScene.TryGetValue(sceneCode, out dictionary);
		if (result)
		{
			this.m_sCurrentScene = sceneCode;
			this.m_aCurrentLinecodes = dictionary;
		}
		this.currentLanguage = TextManager.GetInstance().currLang;
		return result;
	}

	public void UpdateLanguage()
	{
		this.currentLanguage = TextManager.GetInstance().currLang;
	}

	public string GetCurrentScene()
	{
		return this.m_sCurrentScene;
	}

	/// <summary>
	/// Serialises played lines as "code#code#" with a trailing separator; SetPlayedLinecodes
	/// ignores the empty last piece because no linecode matches it.
	/// </summary>
	public string GetPlayedLinecodes()
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair3 in this.m_aCurrentLinecodes)
		{
			if (keyValuePair3.Value.bPlayedAlready)
			{
				stringBuilder.Append(keyValuePair3.Key);
				stringBuilder.Append("#");
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Only marks codes that exist in the current scene, so the current scene must be set before
	/// restoring.
	/// </summary>
	public void SetPlayedLinecodes(string playedLinecodes)
	{
		foreach (string key in playedLinecodes.Split("#"[0]))
		{
			if (this.m_aCurrentLinecodes.ContainsKey(key))
			{
				this.m_aCurrentLinecodes[key].bPlayedAlready = true;
			}
		}
	}

	public bool IsLinecodeSilence(string sLinecode)
	{
		LinecodeManager.LineEntry rLineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out rLineEntry);
		return lineEntryByLinecode && this.IsSilence(rLineEntry);
	}

	public bool IsLinecodeThrowaway(string sLinecode)
	{
		LinecodeManager.LineEntry rLineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out rLineEntry);
		return lineEntryByLinecode && this.IsThrowaway(rLineEntry);
	}

	/// <summary>
	/// Returns empty for unknown linecodes and for any language code outside the seven listed; a
	/// null translation field is returned as null.
	/// </summary>
	public string GetLineByLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out lineEntry);
		string result;
		if (lineEntryByLinecode)
		{
			switch (this.currentLanguage)
			{
			case "it":
				result = lineEntry.sLineItalian;
				break;
			case "en":
				result = lineEntry.sLineEnglishJalrano;
				break;
			case "fr":
				result = lineEntry.sLineFrench;
				break;
			case "sp":
				result = lineEntry.sLineSpanish;
				break;
			case "ru":
				result = lineEntry.sLineRussian;
				break;
			case "ge":
				result = lineEntry.sLineGerman;
				break;
			case "bp":
				result = lineEntry.sLinePortuguese;
				break;
			default:
				result = string.Empty;
				break;
			}
		}
		else
		{
			result = string.Empty;
		}
		return result;
	}

	public int GetPriorityByLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out lineEntry);
		int result;
		if (lineEntryByLinecode)
		{
			result = lineEntry.priority;
		}
		else
		{
			// Sentinel returned for an unknown linecode, far above any priority the selection code
			// treats as special (1 or negative).
			result = 80085;
		}
		return result;
	}

	public string GetExpressionByLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out lineEntry);
		string result;
		if (lineEntryByLinecode)
		{
			result = lineEntry.sExpression;
		}
		else
		{
			result = null;
		}
		return result;
	}

	public string GetCharacterByLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out lineEntry);
		string result;
		if (lineEntryByLinecode)
		{
			result = lineEntry.sCharacter;
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Shuffles first so that when several lines set the same topic a random one is returned, not
	/// dictionary order.
	/// </summary>
	public string GetLinecodeThatSetsTopicByCharacter(string sCharacter, string sTopic)
	{
		List<LinecodeManager.LineEntry> list = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesByCharacter(sCharacter, string.Empty, out list);
		if (list.Count > 0)
		{
			list.Shuffle<LinecodeManager.LineEntry>();
			foreach (LinecodeManager.LineEntry lineEntry in list)
			{
				if (lineEntry.aSetTopicList != null && lineEntry.aSetTopicList.Count > 0)
				{
					foreach (KeyValuePair<string, bool> keyValuePair in lineEntry.aSetTopicList)
					{
						if (keyValuePair.Key.Equals(sTopic))
						{
							return lineEntry.sLinecode;
						}
					}
				}
			}
		}
		return string.Empty;
	}

	public string GetLinecodeThatSetsTopicNOTByCharacter(string sCharacter, string sTopic)
	{
		List<LinecodeManager.LineEntry> list = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesNOTByCharacter(sCharacter, string.Empty, out list);
		if (list.Count > 0)
		{
			list.Shuffle<LinecodeManager.LineEntry>();
			foreach (LinecodeManager.LineEntry lineEntry in list)
			{
				if (lineEntry.aSetTopicList != null && lineEntry.aSetTopicList.Count > 0)
				{
					foreach (KeyValuePair<string, bool> keyValuePair in lineEntry.aSetTopicList)
					{
						if (keyValuePair.Key.Equals(sTopic))
						{
							return lineEntry.sLinecode;
						}
					}
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Always returns three slots; unfilled slots stay null. A silence or negative-priority line is
	/// moved to the middle slot.
	/// </summary>
	public string[] GetResponseLinecodes(string sCharacter, string sLimitConversationToTopic)
	{
		List<LinecodeManager.LineEntry> list = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesByCharacter(sCharacter, sLimitConversationToTopic, out list);
		bool flag = true;
		// Without a topic limit, fewer than three candidates disables buffer padding, so short
		// lists are returned as is.
		if (sLimitConversationToTopic == null || sLimitConversationToTopic.Equals(string.Empty))
		{
			if (list.Count < 3)
			{
				flag = false;
			}
		}
		string[] array = new string[3];
		List<LinecodeManager.LineEntry> list2;
		if (this.GetRandomizedPotentials(ref list, 3, out list2))
		{
			// Caps buffer padding at five attempts so a scene with no buffer line for this
			// character cannot loop forever.
			int num = 4;
			while (list2.Count < 3 && flag)
			{
				// Padding may add the same buffer line more than once, since nothing here marks it
				// played.
				string linecodeThatSetsTopicByCharacter = this.GetLinecodeThatSetsTopicByCharacter(sCharacter, this.m_sBufferTopic);
				if (linecodeThatSetsTopicByCharacter != string.Empty)
				{
					LinecodeManager.LineEntry rLineEntry;
					this.GetLineEntryByLinecode(linecodeThatSetsTopicByCharacter, out rLineEntry);
					list2.Add(rLineEntry);
				}
				num--;
				if (num < 0)
				{
					Debug.LogError("buffer topic " + this.m_sBufferTopic + " not found for character " + sCharacter + " scene " + this.m_sCurrentScene);
					break;
				}
			}
			int num2 = 0;
			int num3 = -1;
			foreach (LinecodeManager.LineEntry lineEntry in list2)
			{
				// If several entries qualify, the last one wins the middle slot.
				if (this.IsSilence(lineEntry) || lineEntry.priority < 0)
				{
					num3 = num2;
				}
				array[num2] = lineEntry.sLinecode;
				num2++;
			}
			if (num3 > -1 && num3 != 1)
			{
				string text = array[1];
				array[1] = array[num3];
				array[num3] = text;
			}
		}
		return array;
	}

	/// <summary>
	/// Picks one passenger comment from lines not spoken by sCharacter, applies its topics and
	/// marks it played before returning it.
	/// </summary>
	public string GetCommentLinecode(string sCharacter, string sLimitConversationToTopic)
	{
		List<LinecodeManager.LineEntry> list = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesNOTByCharacter(sCharacter, sLimitConversationToTopic, out list);
		List<LinecodeManager.LineEntry> list2;
		if (list.Count > 0 && this.GetRandomizedPotentials(ref list, 1, out list2))
		{
			// GetRandomizedPotentials returns at least one item whenever the input is non-empty,
			// so this fallback only matters when itemsNeeded yields nothing.
			if (list2.Count < 1)
			{
				string linecodeThatSetsTopicNOTByCharacter = this.GetLinecodeThatSetsTopicNOTByCharacter(sCharacter, this.m_sBufferTopic);
				if (linecodeThatSetsTopicNOTByCharacter != string.Empty)
				{
					LinecodeManager.LineEntry rLineEntry;
					this.GetLineEntryByLinecode(linecodeThatSetsTopicNOTByCharacter, out rLineEntry);
					list2.Add(rLineEntry);
				}
			}
			this.SetTopicsForEntry(list2[0]);
			this.SetLinePlayed(list2[0]);
			this.lastPassengerLineCode = list2[0].sLinecode;
			return list2[0].sLinecode;
		}
		return string.Empty;
	}

	public void ResponsePicked(string sLinecode)
	{
		LinecodeManager.LineEntry rLineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out rLineEntry);
		if (lineEntryByLinecode)
		{
			// Idle is set before the entry's own topics so that an entry listing idle can override
			// it.
			this.m_gTopicManager.SetTopicTo("idle", this.IsSilence(rLineEntry));
			this.SetLinePlayed(rLineEntry);
			this.lastLineCode = rLineEntry.sLinecode;
			this.SetTopicsForEntry(rLineEntry);
			this.SetWheelspediaTopicsForEntry(rLineEntry);
		}
	}

	public bool IsTopicEnder(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out lineEntry);
		if (lineEntryByLinecode && lineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in lineEntry.aSetTopicList)
			{
				// Topic names ending in END, in any case, mark the end of a conversation.
				if (keyValuePair.Key.ToUpper().EndsWith("END"))
				{
					return true;
				}
			}
		}
		return false;
	}

	public string TopicContains(string sLinecode, string sContains)
	{
		LinecodeManager.LineEntry lineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out lineEntry);
		if (lineEntryByLinecode && lineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in lineEntry.aSetTopicList)
			{
				string text = keyValuePair.Key.ToUpper();
				if (text.Contains(sContains.ToUpper()))
				{
					return text;
				}
			}
		}
		return string.Empty;
	}

	public bool TopicStartsWith(string sLinecode, string sContains)
	{
		LinecodeManager.LineEntry lineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out lineEntry);
		if (lineEntryByLinecode && lineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in lineEntry.aSetTopicList)
			{
				string text = keyValuePair.Key.ToUpper();
				if (text.StartsWith(sContains.ToUpper()))
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool HasTopic(string sLinecode, string sTopic)
	{
		LinecodeManager.LineEntry lineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out lineEntry);
		if (lineEntryByLinecode && lineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in lineEntry.aSetTopicList)
			{
				if (keyValuePair.Key.ToUpper() == sTopic.ToUpper())
				{
					return true;
				}
			}
		}
		return false;
	}

	public void TurnOffTopicFor(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out lineEntry);
		if (lineEntryByLinecode && lineEntry.sConversationEndingAntirequisite != null)
		{
			this.m_gTopicManager.SetTopicTo(lineEntry.sConversationEndingAntirequisite, true);
		}
	}

	public void TurnOffTopic(string sTopic)
	{
		this.m_gTopicManager.SetTopicTo(sTopic, true);
	}

	public bool IsConversationDoneFor(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out lineEntry);
		// A conversation counts as done once its ending antirequisite topic is true in the topic
		// manager.
		return lineEntryByLinecode && lineEntry.sConversationEndingAntirequisite != null && this.m_gTopicManager.GetTopicValue(lineEntry.sConversationEndingAntirequisite, false);
	}

	public string GetConversationEnderFor(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out lineEntry);
		if (lineEntryByLinecode && lineEntry.sConversationEndingAntirequisite != null)
		{
			return lineEntry.sConversationEndingAntirequisite;
		}
		return string.Empty;
	}

	public void SetUseJalranoLines(bool bUseJalranoLines)
	{
		this.m_bSetUseJalranoLines = bUseJalranoLines;
	}

	public bool IsTopicPresent(string sTopic)
	{
		return this.m_gTopicManager.GetTopicValue(sTopic, false);
	}

	private void Awake()
	{
		// An assigned TextAsset takes precedence; otherwise the external JSON file is read, or
		// written out when absent.
		if (this.textFile == null)
		{
			if (WoAFile.Exists("enEN_WheelsOfAurelia.json"))
			{
				Debug.Log("File enEN_WheelsOfAurelia.json found");
				this.ReadFromExternalFile("enEN_WheelsOfAurelia.json");
			}
			else
			{
				Debug.LogError("File enEN_WheelsOfAurelia.json NOT found");
				// m_DialogJSON is only assigned in Start, so at this point it is still null when
				// written.
				this.WriteToExternalFile("enEN_WheelsOfAurelia.json");
			}
		}
		else
		{
			this.m_sJSONContent = this.textFile.text;
		}
		this.LoadLinecodes();
	}

	private void Start()
	{
		this.m_DialogJSON = this.m_sJSONContent;
	}

	/// <summary>
	/// Expects aPrioritizedList sorted ascending by priority. A strictly lower priority than the
	/// next entry is taken as is; a run of equal priorities is shuffled and taken until itemsNeeded
	/// is reached.
	/// </summary>
	private bool GetRandomizedPotentials(ref List<LinecodeManager.LineEntry> aPrioritizedList, int itemsNeeded, out List<LinecodeManager.LineEntry> aOut)
	{
		aOut = new List<LinecodeManager.LineEntry>();
		if (aPrioritizedList.Count > 0)
		{
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			List<LinecodeManager.LineEntry> list = new List<LinecodeManager.LineEntry>();
			while (num3 < itemsNeeded && num < aPrioritizedList.Count)
			{
				num2 = num + 1;
				if (num2 < aPrioritizedList.Count && aPrioritizedList[num].priority < aPrioritizedList[num2].priority)
				{
					aOut.Add(aPrioritizedList[num]);
					num3++;
				}
				else
				{
					list.Clear();
					list.Add(aPrioritizedList[num]);
					while (num2 < aPrioritizedList.Count && aPrioritizedList[num].priority == aPrioritizedList[num2].priority)
					{
						list.Add(aPrioritizedList[num2]);
						num2++;
					}
					// Jumps to the last entry of the equal-priority run so the num++ below lands
					// on the next distinct priority.
					num = num2 - 1;
					list.Shuffle<LinecodeManager.LineEntry>();
					foreach (LinecodeManager.LineEntry item in list)
					{
						aOut.Add(item);
						num3++;
						if (num3 > itemsNeeded - 1)
						{
							break;
						}
					}
				}
				num++;
			}
			return true;
		}
		return false;
	}

	private void ReadFromExternalFile(string sFilename)
	{
		this.m_sJSONContent = WoAFile.ReadAllText(sFilename);
	}

	private void WriteToExternalFile(string sFilename)
	{
		this.m_sJSONContent = this.m_DialogJSON;
		WoAFile.WriteAllText(sFilename, this.m_sJSONContent);
	}

	private void SetTopicsForEntry(LinecodeManager.LineEntry rLineEntry)
	{
		if (rLineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in rLineEntry.aSetTopicList)
			{
				this.m_gTopicManager.SetTopicTo(keyValuePair.Key, keyValuePair.Value);
			}
		}
	}

	public void SetWheelspediaTopicsFromLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry rLineEntry;
		bool lineEntryByLinecode = this.GetLineEntryByLinecode(sLinecode, out rLineEntry);
		if (lineEntryByLinecode && rLineEntry.aSetTopicList != null)
		{
			this.SetWheelspediaTopicsForEntry(rLineEntry);
		}
	}

	private void SetWheelspediaTopicsForEntry(LinecodeManager.LineEntry rLineEntry)
	{
		if (rLineEntry.aSetTopicList != null)
		{
			// Assumes a GameObject named Wheelspedia exists; every topic is sent uppercased as an
			// encyclopedia entry.
			GameObject gameObject = GameObject.Find("Wheelspedia");
			foreach (KeyValuePair<string, bool> keyValuePair in rLineEntry.aSetTopicList)
			{
				gameObject.SendMessage("AddTopic", keyValuePair.Key.ToUpper());
			}
		}
	}

	/// <summary>
	/// A silence line has no antirequisites and either priority 1 or a topic named silence.
	/// </summary>
	private bool IsSilence(LinecodeManager.LineEntry rLineEntry)
	{
		return (rLineEntry.aAntireqList == null || rLineEntry.aAntireqList.Count == 0) && (rLineEntry.priority == 1 || (rLineEntry.aSetTopicList != null && rLineEntry.aSetTopicList.ContainsKey("silence")));
	}

	private bool IsThrowaway(LinecodeManager.LineEntry rLineEntry)
	{
		if (rLineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in rLineEntry.aSetTopicList)
			{
				if (keyValuePair.Key.Equals("buffer") || keyValuePair.Key.Equals("idle"))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Lines without antirequisites are never marked played, so they stay repeatable.
	/// </summary>
	private void SetLinePlayed(LinecodeManager.LineEntry rLineEntry)
	{
		if (rLineEntry.aAntireqList != null && rLineEntry.aAntireqList.Count != 0)
		{
			this.m_aCurrentLinecodes[rLineEntry.sLinecode].bPlayedAlready = true;
		}
	}

	private void GetLineEntriesByCharacter(string sCharacter, string sLimitConversationToTopic, out List<LinecodeManager.LineEntry> aOut)
	{
		List<LinecodeManager.LineEntry> list = new List<LinecodeManager.LineEntry>();
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair in this.m_aCurrentLinecodes)
		{
			// A line with no character is nobody's, in this list and in the NOT list. An empty
			// topic limit accepts every allowed line; otherwise only lines whose first
			// antirequisite equals the limit. A null limit matches nothing here.
			if (keyValuePair.Value.sCharacter != null && keyValuePair.Value.sCharacter.Equals(sCharacter) && this.IsEntryAllowed(keyValuePair.Value) && ((sLimitConversationToTopic == string.Empty) || (keyValuePair.Value.sConversationEndingAntirequisite != null && keyValuePair.Value.sConversationEndingAntirequisite.Equals(sLimitConversationToTopic))))
			{
				list.Add(keyValuePair.Value);
			}
		}
		// Sorted by priority ascending, as GetRandomizedPotentials requires; LINQ orderby is
		// stable for equal priorities.
		aOut = (from rLineEntry in list
		orderby rLineEntry.priority
		select rLineEntry).ToList<LinecodeManager.LineEntry>();
	}

	private void GetLineEntriesNOTByCharacter(string sCharacter, string sLimitConversationToTopic, out List<LinecodeManager.LineEntry> aOut)
	{
		List<LinecodeManager.LineEntry> list = new List<LinecodeManager.LineEntry>();
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair in this.m_aCurrentLinecodes)
		{
			if (keyValuePair.Value.sCharacter != null && !keyValuePair.Value.sCharacter.Equals(sCharacter) && this.IsEntryAllowed(keyValuePair.Value) && ((sLimitConversationToTopic == string.Empty) || (keyValuePair.Value.sConversationEndingAntirequisite != null && keyValuePair.Value.sConversationEndingAntirequisite.Equals(sLimitConversationToTopic))))
			{
				list.Add(keyValuePair.Value);
			}
		}
		aOut = (from rLineEntry in list
		orderby rLineEntry.priority
		select rLineEntry).ToList<LinecodeManager.LineEntry>();
	}

	private bool GetLineEntryByLinecode(string sLinecode, out LinecodeManager.LineEntry rLineEntry)
	{
		// Dictionary lookups throw on a null key, so null is mapped to an empty key.
		if (sLinecode == null)
		{
			sLinecode = string.Empty;
		}
		return this.m_aCurrentLinecodes.TryGetValue(sLinecode, out rLineEntry);
	}

	/// <summary>
	/// A line is allowed when unplayed, every prerequisite topic matches its value, and no
	/// antirequisite topic matches its value.
	/// </summary>
	private bool IsEntryAllowed(LinecodeManager.LineEntry rLineEntry)
	{
		if (rLineEntry.bPlayedAlready)
		{
			return false;
		}
		if (rLineEntry.aPrereqList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in rLineEntry.aPrereqList)
			{
				if (!this.m_gTopicManager.GetTopicValue(keyValuePair.Key, false).Equals(keyValuePair.Value))
				{
					return false;
				}
			}
		}
		if (rLineEntry.aAntireqList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair2 in rLineEntry.aAntireqList)
			{
				if (this.m_gTopicManager.GetTopicValue(keyValuePair2.Key, false).Equals(keyValuePair2.Value))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Scenes are read as JSON arrays S0, S1, S2 and so on, stopping at the first missing index, so
	/// a gap hides every later scene.
	/// </summary>
	private void LoadLinecodes()
	{
		JSONNode jsonnode = JSONNode.Parse(this.m_sJSONContent);
		string str = "S";
		int num = 0;
		string text = "S0";
		while (jsonnode[text] != null)
		{
			Dictionary<string, LinecodeManager.LineEntry> dictionary = new Dictionary<string, LinecodeManager.LineEntry>();
			for (int i = 0; i < jsonnode[text].Count; i++)
			{
				LinecodeManager.LineEntry lineEntry = new LinecodeManager.LineEntry();
				lineEntry.sLinecode = (string)jsonnode[text][i]["linecode"];
				string text2 = (string)jsonnode[text][i]["lineenglish"];
				if (text2 != null)
				{
					lineEntry.sLineEnglishJalrano = text2;
				}
				string text3 = (string)jsonnode[text][i]["lineitalian"];
				if (text3 != null)
				{
					lineEntry.sLineItalian = text3;
				}
				string text4 = (string)jsonnode[text][i]["linefrench"];
				if (text4 != null)
				{
					lineEntry.sLineFrench = text4;
				}
				string text5 = (string)jsonnode[text][i]["linespanish"];
				if (text5 != null)
				{
					lineEntry.sLineSpanish = text5;
				}
				string text6 = (string)jsonnode[text][i]["linegerman"];
				if (text6 != null)
				{
					lineEntry.sLineGerman = text6;
				}
				string text7 = (string)jsonnode[text][i]["linerussian"];
				if (text7 != null)
				{
					lineEntry.sLineRussian = text7;
				}
				string text8 = (string)jsonnode[text][i]["linebportuguese"];
				if (text8 != null)
				{
					lineEntry.sLinePortuguese = text8;
				}
				lineEntry.sCharacter = (string)jsonnode[text][i]["character"];
				if (lineEntry.sCharacter == null)
				{
					Debug.LogError("Character is null for linecode " + lineEntry.sLinecode);
				}
				else
				{
					// Enum.Parse throws for a character name not in CHARACTERS, which aborts
					// loading; the result itself is discarded.
					Convert.ToInt32(Enum.Parse(typeof(LinecodeManager.CHARACTERS), lineEntry.sCharacter));
				}
				lineEntry.sExpression = (string)jsonnode[text][i]["expression"];
				lineEntry.priority = jsonnode[text][i]["priority"].AsInt;
				lineEntry.bPlayedAlready = false;
				// Condition and topic lists are split on any run of non-word characters, so
				// commas, spaces and mixed separators all work.
				string pattern = "\\W+";
				if (jsonnode[text][i]["prerequisites"] != null && !jsonnode[text][i]["prerequisites"].Equals(string.Empty))
				{
					string[] array = Regex.Split((string)jsonnode[text][i]["prerequisites"], pattern);
					lineEntry.aPrereqList = new Dictionary<string, bool>();
					foreach (string key in array)
					{
						try
						{
							lineEntry.aPrereqList.Add(key, true);
						}
						catch (ArgumentException)
						{
							Debug.LogError("An prerequisite with Key = " + key + " already exists.");
						}
					}
				}
				if (jsonnode[text][i]["antirequisites"] != null && !jsonnode[text][i]["antirequisites"].Equals(string.Empty))
				{
					string[] array3 = Regex.Split((string)jsonnode[text][i]["antirequisites"], pattern);
					lineEntry.aAntireqList = new Dictionary<string, bool>();
					if (array3.Length > 0)
					{
						// The first listed antirequisite becomes the topic that ends this line's
						// conversation and is used to limit conversations.
						lineEntry.sConversationEndingAntirequisite = array3[0];
					}
					foreach (string key2 in array3)
					{
						try
						{
							lineEntry.aAntireqList.Add(key2, true);
						}
						catch (ArgumentException)
						{
							Debug.LogError("An antirequisite with Key = " + key2 + " already exists.");
						}
					}
				}
				if (jsonnode[text][i]["topics"] != null && !jsonnode[text][i]["topics"].Equals(string.Empty))
				{
					string[] array5 = Regex.Split((string)jsonnode[text][i]["topics"], pattern);
					lineEntry.aSetTopicList = new Dictionary<string, bool>();
					foreach (string key3 in array5)
					{
						try
						{
							lineEntry.aSetTopicList.Add(key3, true);
						}
						catch (ArgumentException)
						{
							Debug.LogError("An topic with Key = " + key3 + " already exists.");
						}
					}
				}
				// Duplicate linecodes within one scene throw here and stop loading.
				dictionary.Add(lineEntry.sLinecode, lineEntry);
			}
			this.m_aLinecodesByScene.Add(text, dictionary);
			num++;
			text = str + num.ToString();
		}
		// Starts in S1, not S0; if S1 is absent the current scene stays empty.
		this.SetCurrentScene("S1");
	}

	/// <summary>
	/// Chooses as conversation ender the antirequisite shared by the most lines in the scene; on
	/// ties the first one met keeps it.
	/// </summary>
	private void SetConversationEndingsComplex(ref Dictionary<string, LinecodeManager.LineEntry> aLinecodes)
	{
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair in aLinecodes)
		{
			LinecodeManager.LineEntry value = keyValuePair.Value;
			if (value.aAntireqList != null)
			{
				foreach (KeyValuePair<string, bool> keyValuePair2 in value.aAntireqList)
				{
					string key = keyValuePair2.Key;
					int num;
					if (dictionary.TryGetValue(key, out num))
					{
						dictionary[key] = ++num;
					}
					else
					{
						dictionary.Add(key, 1);
					}
				}
			}
		}
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair3 in aLinecodes)
		{
			LinecodeManager.LineEntry value2 = keyValuePair3.Value;
			if (value2.aAntireqList != null)
			{
				int num2 = 0;
				string sConversationEndingAntirequisite = null;
				foreach (KeyValuePair<string, bool> keyValuePair4 in value2.aAntireqList)
				{
					int num3;
					if (dictionary.TryGetValue(keyValuePair4.Key, out num3))
					{
						if (num2 < num3)
						{
							num2 = num3;
							sConversationEndingAntirequisite = keyValuePair4.Key;
						}
					}
					else
					{
						Debug.Log("ERROR: could not find antireq count for " + keyValuePair4.Key);
					}
				}
				value2.sConversationEndingAntirequisite = sConversationEndingAntirequisite;
			}
		}
	}

	public TopicManager m_gTopicManager;

	private string currentLanguage = "en";

	private string m_DialogJSON;

	public string m_sBufferTopic = "buffer";

	private string m_sJSONContent;

	private string m_sCurrentScene;

	private bool m_bSetUseJalranoLines;

	public string lastLineCode = string.Empty;

	public string lastPassengerLineCode = string.Empty;

	private Dictionary<string, LinecodeManager.LineEntry> m_aCurrentLinecodes = new Dictionary<string, LinecodeManager.LineEntry>();

	private Dictionary<string, Dictionary<string, LinecodeManager.LineEntry>> m_aLinecodesByScene = new Dictionary<string, Dictionary<string, LinecodeManager.LineEntry>>();

	public TextAsset textFile;

	private class LineEntry
	{
		public string sLinecode;

		public string sLineEnglishJalrano;

		public string sLineItalian;

		public string sLineSpanish;

		public string sLineFrench;

		public string sLineRussian;

		public string sLineGerman;

		public string sLinePortuguese;

		public string sCharacter;

		public string sExpression;

		public int priority;

		public Dictionary<string, bool> aPrereqList;

		public Dictionary<string, bool> aAntireqList;

		public Dictionary<string, bool> aSetTopicList;

		public bool bPlayedAlready;

		public string sConversationEndingAntirequisite;
	}

	private enum CHARACTERS
	{
		Lella,
		Olga,
		Angelo,
		Edoardo,
		Valerio,
		Jacky,
		Cecchini,
		Lenzi,
		Benny,
		Duccio,
		Loic,
		Lorenza,
		Giovanni,
		Hippie
	}
}
