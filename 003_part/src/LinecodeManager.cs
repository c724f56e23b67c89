/*
 * Loads dialog lines from JSON into one dictionary per scene and chooses which lines characters
 * say next, using topic flags held in a TopicManager. Awake gets the JSON, and LoadLinecodes
 * parses scenes S0, S1, … and then selects S1. SetCurrentScene switches the active dictionary,
 * which every lookup reads. Selection keeps lines that match the character, are unplayed and pass
 * their prerequisite and antirequisite topics, then sorts them by priority and picks among ties
 * via Shuffle. Committing a line through ResponsePicked or GetCommentLinecode writes its topics
 * back to the TopicManager and marks it played, which changes what later selections allow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using LanleLia.Text;
using SimpleJSON;
using UnityEngine;

public class LinecodeManager : MonoBehaviour
{
	/// <summary>
	/// Switches the active line set only when the scene key was loaded. An unknown key returns
	/// false and keeps the previous scene, but the cached language is refreshed either way.
	/// </summary>
	public bool SetCurrentScene(string sceneCode)
	{
		Dictionary<string, LinecodeManager.LineEntry> sceneLinecodes;
		bool result = this.m_aLinecodesByScene.TryGetValue(sceneCode, out sceneLinecodes);
		if (result)
		{
			this.m_sCurrentScene = sceneCode;
			this.m_aCurrentLinecodes = sceneLinecodes;
		}
		this.currentLanguage = TextManager.GetInstance().currLang;
		return result;
	}

	/// <summary>
	/// The language is read from TextManager only here and in SetCurrentScene, so GetLineByLinecode
	/// keeps the old language after a change until one of them runs.
	/// </summary>
	public void UpdateLanguage()
	{
		this.currentLanguage = TextManager.GetInstance().currLang;
	}

	public string GetCurrentScene()
	{
		return this.m_sCurrentScene;
	}

	/// <summary>
	/// Serializes the played flags of the current scene only, as linecodes each followed by '#',
	/// e.g. "L1#L4#". Lines without antirequisites are never marked played, so they never appear
	/// here.
	/// </summary>
	public string GetPlayedLinecodes()
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair in this.m_aCurrentLinecodes)
		{
			if (keyValuePair.Value.bPlayedAlready)
			{
				stringBuilder.Append(keyValuePair.Key);
				stringBuilder.Append("#");
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Restores flags written by GetPlayedLinecodes into the current scene, so SetCurrentScene must
	/// run first. The trailing '#' yields an empty token, which is skipped unless "" is a linecode.
	/// Unknown codes are ignored, and flags are only set, never cleared.
	/// </summary>
	public void SetPlayedLinecodes(string playedLinecodes)
	{
		foreach (string key in playedLinecodes.Split('#'))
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
		return this.GetLineEntryByLinecode(sLinecode, out rLineEntry) && this.IsSilence(rLineEntry);
	}

	public bool IsLinecodeThrowaway(string sLinecode)
	{
		LinecodeManager.LineEntry rLineEntry;
		return this.GetLineEntryByLinecode(sLinecode, out rLineEntry) && this.IsThrowaway(rLineEntry);
	}

	/// <summary>
	/// Returns the text for the cached language code. An unknown code or a missing linecode gives
	/// an empty string, while a known code whose translation was absent from the JSON gives null
	/// because that field was never assigned.
	/// </summary>
	public string GetLineByLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		string result;
		if (this.GetLineEntryByLinecode(sLinecode, out lineEntry))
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

	/// <summary>
	/// A linecode missing from the current scene yields 80085 instead of a stored priority.
	/// </summary>
	public int GetPriorityByLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		int result;
		if (this.GetLineEntryByLinecode(sLinecode, out lineEntry))
		{
			result = lineEntry.priority;
		}
		else
		{
			result = 80085;
		}
		return result;
	}

	public string GetExpressionByLinecode(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		string result;
		if (this.GetLineEntryByLinecode(sLinecode, out lineEntry))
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
		string result;
		if (this.GetLineEntryByLinecode(sLinecode, out lineEntry))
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
	/// Candidates are this character's currently allowed lines with no topic limit. After Shuffle,
	/// the first line whose topic list has sTopic as an exact, case-sensitive key wins; when none
	/// does, the result is the empty string.
	/// </summary>
	public string GetLinecodeThatSetsTopicByCharacter(string sCharacter, string sTopic)
	{
		List<LinecodeManager.LineEntry> list = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesByCharacter(sCharacter, string.Empty, out list);
		if (list.Count > 0)
		{
			list.Shuffle();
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
	/// Same search as the by-character version, but over the allowed lines of every other
	/// character. Lines with no character are excluded as well.
	/// </summary>
	public string GetLinecodeThatSetsTopicNOTByCharacter(string sCharacter, string sTopic)
	{
		List<LinecodeManager.LineEntry> list = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesNOTByCharacter(sCharacter, string.Empty, out list);
		if (list.Count > 0)
		{
			list.Shuffle();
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
	/// Builds up to three response choices for sCharacter from its allowed lines, sorted by
	/// priority, with GetRandomizedPotentials reordering ties. When no line qualifies, the result
	/// is an array of three nulls.
	/// </summary>
	public string[] GetResponseLinecodes(string sCharacter, string sLimitConversationToTopic)
	{
		List<LinecodeManager.LineEntry> list = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesByCharacter(sCharacter, sLimitConversationToTopic, out list);
		bool padWithBuffer = true;
		// With no topic limit and fewer than three matching lines, padding is skipped and the
		// unfilled slots stay null. Under a topic limit the method always tries to pad to three.
		if (sLimitConversationToTopic == null || sLimitConversationToTopic.Equals(string.Empty))
		{
			if (list.Count < 3)
			{
				padWithBuffer = false;
			}
		}
		string[] linecodes = new string[3];
		List<LinecodeManager.LineEntry> potentials;
		if (this.GetRandomizedPotentials(ref list, 3, out potentials))
		{
			// The buffer-topic lookup runs at most five times: attemptsLeft goes 4, 3, 2, 1, 0,
			// -1, and the -1 pass logs and breaks. If every lookup succeeds, the loop ends as soon
			// as three entries exist.
			int attemptsLeft = 4;
			while (potentials.Count < 3 && padWithBuffer)
			{
				string linecodeThatSetsTopicByCharacter = this.GetLinecodeThatSetsTopicByCharacter(sCharacter, this.m_sBufferTopic);
				if (linecodeThatSetsTopicByCharacter != string.Empty)
				{
					LinecodeManager.LineEntry rLineEntry;
					this.GetLineEntryByLinecode(linecodeThatSetsTopicByCharacter, out rLineEntry);
					potentials.Add(rLineEntry);
				}
				attemptsLeft--;
				if (attemptsLeft < 0)
				{
					Debug.LogError("buffer topic " + this.m_sBufferTopic + " not found for character " + sCharacter + " scene " + this.m_sCurrentScene);
					break;
				}
			}
			// Silence lines and negative-priority lines mark their slot, and the last such slot is
			// swapped into the middle. E.g. [A, B, S] with S silent gives candidate 2 and ends as
			// [A, S, B]; a candidate already at 1 needs no swap.
			int slot = 0;
			int middleSlotCandidate = -1;
			foreach (LinecodeManager.LineEntry lineEntry in potentials)
			{
				if (this.IsSilence(lineEntry) || lineEntry.priority < 0)
				{
					middleSlotCandidate = slot;
				}
				linecodes[slot] = lineEntry.sLinecode;
				slot++;
			}
			if (middleSlotCandidate > -1 && middleSlotCandidate != 1)
			{
				string swapped = linecodes[1];
				linecodes[1] = linecodes[middleSlotCandidate];
				linecodes[middleSlotCandidate] = swapped;
			}
		}
		return linecodes;
	}

	/// <summary>
	/// Picks one line from the other characters under the topic limit: the lowest priority value,
	/// with ties reordered by Shuffle. Before returning, the pick applies its topics, is marked
	/// played and is stored in lastPassengerLineCode. With no allowed line the result is empty and
	/// nothing changes.
	/// </summary>
	public string GetCommentLinecode(string sCharacter, string sLimitConversationToTopic)
	{
		List<LinecodeManager.LineEntry> list = new List<LinecodeManager.LineEntry>();
		this.GetLineEntriesNOTByCharacter(sCharacter, sLimitConversationToTopic, out list);
		List<LinecodeManager.LineEntry> potentials;
		if (list.Count > 0 && this.GetRandomizedPotentials(ref list, 1, out potentials))
		{
			if (potentials.Count < 1)
			{
				string linecodeThatSetsTopicNOTByCharacter = this.GetLinecodeThatSetsTopicNOTByCharacter(sCharacter, this.m_sBufferTopic);
				if (linecodeThatSetsTopicNOTByCharacter != string.Empty)
				{
					LinecodeManager.LineEntry rLineEntry;
					this.GetLineEntryByLinecode(linecodeThatSetsTopicNOTByCharacter, out rLineEntry);
					potentials.Add(rLineEntry);
				}
			}
			this.SetTopicsForEntry(potentials[0]);
			this.SetLinePlayed(potentials[0]);
			this.lastPassengerLineCode = potentials[0].sLinecode;
			return potentials[0].sLinecode;
		}
		return string.Empty;
	}

	/// <summary>
	/// Sets "idle" from IsSilence first, so a line whose own topics include "idle" overrides it to
	/// true in SetTopicsForEntry. The line is then marked played, recorded and its topics forwarded
	/// to the scene object; an unknown linecode does nothing.
	/// </summary>
	public void ResponsePicked(string sLinecode)
	{
		LinecodeManager.LineEntry rLineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out rLineEntry))
		{
			this.m_gTopicManager.SetTopicTo("idle", this.IsSilence(rLineEntry));
			this.SetLinePlayed(rLineEntry);
			this.lastLineCode = rLineEntry.sLinecode;
			this.SetTopicsForEntry(rLineEntry);
			this.SetWheelspediaTopicsForEntry(rLineEntry);
		}
	}

	/// <summary>
	/// A case-insensitive suffix test: a topic such as "talkEnd" becomes "TALKEND" and matches.
	/// </summary>
	public bool IsTopicEnder(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out lineEntry) && lineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in lineEntry.aSetTopicList)
			{
				if (keyValuePair.Key.ToUpper().EndsWith("END"))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the uppercased topic name, not the stored casing. E.g. topic "Ferry" with sContains
	/// "err" gives "FERRY"; the result is empty when nothing matches.
	/// </summary>
	public string TopicContains(string sLinecode, string sContains)
	{
		LinecodeManager.LineEntry lineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out lineEntry) && lineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in lineEntry.aSetTopicList)
			{
				string topic = keyValuePair.Key.ToUpper();
				if (topic.Contains(sContains.ToUpper()))
				{
					return topic;
				}
			}
		}
		return string.Empty;
	}

	public bool TopicStartsWith(string sLinecode, string sPrefix)
	{
		LinecodeManager.LineEntry lineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out lineEntry) && lineEntry.aSetTopicList != null)
		{
			foreach (KeyValuePair<string, bool> keyValuePair in lineEntry.aSetTopicList)
			{
				string topic = keyValuePair.Key.ToUpper();
				if (topic.StartsWith(sPrefix.ToUpper()))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Compares each topic key case-insensitively.
	/// </summary>
	public bool HasTopic(string sLinecode, string sTopic)
	{
		LinecodeManager.LineEntry lineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out lineEntry) && lineEntry.aSetTopicList != null)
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

	/// <summary>
	/// Setting the conversation-ending antirequisite to true blocks every line that lists it as an
	/// antirequisite. IsEntryAllowed rejects a line when an antirequisite topic equals its stored
	/// true value.
	/// </summary>
	public void TurnOffTopicFor(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out lineEntry) && lineEntry.sConversationEndingAntirequisite != null)
		{
			this.m_gTopicManager.SetTopicTo(lineEntry.sConversationEndingAntirequisite, true);
		}
	}

	public void TurnOffTopic(string sTopic)
	{
		this.m_gTopicManager.SetTopicTo(sTopic, true);
	}

	/// <summary>
	/// True once that topic has been set, for example by TurnOffTopicFor on any line sharing the
	/// same first antirequisite.
	/// </summary>
	public bool IsConversationDoneFor(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		return this.GetLineEntryByLinecode(sLinecode, out lineEntry) && lineEntry.sConversationEndingAntirequisite != null && this.m_gTopicManager.GetTopicValue(lineEntry.sConversationEndingAntirequisite, false);
	}

	public string GetConversationEnderFor(string sLinecode)
	{
		LinecodeManager.LineEntry lineEntry;
		if (this.GetLineEntryByLinecode(sLinecode, out lineEntry) && lineEntry.sConversationEndingAntirequisite != null)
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

	/// <summary>
	/// Without an assigned TextAsset, the JSON comes from the external file of the fixed name. When
	/// that file is missing, the method writes m_DialogJSON under that name and parses that same
	/// content. LoadLinecodes runs here so the scenes exist before any Start method queries them.
	/// </summary>
	private void Awake()
	{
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
				this.WriteToExternalFile("enEN_WheelsOfAurelia.json");
			}
		}
		else
		{
			this.m_sJSONContent = this.textFile.text;
		}
		this.LoadLinecodes();
	}

	/// <summary>
	/// Keeps a copy of the loaded JSON, which WriteToExternalFile writes out.
	/// </summary>
	private void Start()
	{
		this.m_DialogJSON = this.m_sJSONContent;
	}

	/// <summary>
	/// Expects aPrioritizedList sorted ascending by priority and takes up to itemsNeeded entries
	/// from the front. E.g. priorities [1,2,2,2,5] with 3 needed: the 1 is taken, then two of the
	/// three 2s after Shuffle, and the 5 is left. Returns true for any non-empty input, even when
	/// fewer than itemsNeeded exist, and aOut never grows past itemsNeeded.
	/// </summary>
	private bool GetRandomizedPotentials(ref List<LinecodeManager.LineEntry> aPrioritizedList, int itemsNeeded, out List<LinecodeManager.LineEntry> aOut)
	{
		aOut = new List<LinecodeManager.LineEntry>();
		if (aPrioritizedList.Count > 0)
		{
			int index = 0;
			int next = 0;
			int taken = 0;
			List<LinecodeManager.LineEntry> equalPriorityRun = new List<LinecodeManager.LineEntry>();
			while (taken < itemsNeeded && index < aPrioritizedList.Count)
			{
				next = index + 1;
				// Because the list is sorted and earlier ties were consumed as a run, a priority
				// smaller than the next entry's means this priority occurs once.
				if (next < aPrioritizedList.Count && aPrioritizedList[index].priority < aPrioritizedList[next].priority)
				{
					aOut.Add(aPrioritizedList[index]);
					taken++;
				}
				else
				{
					equalPriorityRun.Clear();
					equalPriorityRun.Add(aPrioritizedList[index]);
					while (next < aPrioritizedList.Count && aPrioritizedList[index].priority == aPrioritizedList[next].priority)
					{
						equalPriorityRun.Add(aPrioritizedList[next]);
						next++;
					}
					// Jumps to the last entry of the equal-priority run so the index++ below lands
					// on the next distinct priority.
					index = next - 1;
					equalPriorityRun.Shuffle();
					foreach (LinecodeManager.LineEntry item in equalPriorityRun)
					{
						aOut.Add(item);
						taken++;
						// Stops mid-run once itemsNeeded is reached, and the rest of the run is
						// dropped.
						if (taken > itemsNeeded - 1)
						{
							break;
						}
					}
				}
				index++;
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

	/// <summary>
	/// Writes every topic of the entry with its stored value, which the loader always sets to true.
	/// </summary>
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
		if (this.GetLineEntryByLinecode(sLinecode, out rLineEntry) && rLineEntry.aSetTopicList != null)
		{
			this.SetWheelspediaTopicsForEntry(rLineEntry);
		}
	}

	/// <summary>
	/// Find looks up the receiver by name on each call. If no such object exists, gameObject is
	/// null and the first SendMessage throws. Topic names are sent uppercased.
	/// </summary>
	private void SetWheelspediaTopicsForEntry(LinecodeManager.LineEntry rLineEntry)
	{
		if (rLineEntry.aSetTopicList != null)
		{
			GameObject gameObject = GameObject.Find("Wheelspedia");
			foreach (KeyValuePair<string, bool> keyValuePair in rLineEntry.aSetTopicList)
			{
				gameObject.SendMessage("AddTopic", keyValuePair.Key.ToUpper());
			}
		}
	}

	/// <summary>
	/// A line counts as silence only if it has no antirequisites and either has priority 1 or a
	/// topic keyed exactly "silence" (case-sensitive).
	/// </summary>
	private bool IsSilence(LinecodeManager.LineEntry rLineEntry)
	{
		return (rLineEntry.aAntireqList == null || rLineEntry.aAntireqList.Count == 0) && (rLineEntry.priority == 1 || (rLineEntry.aSetTopicList != null && rLineEntry.aSetTopicList.ContainsKey("silence")));
	}

	/// <summary>
	/// Matches "buffer" or "idle" exactly and case-sensitively; m_sBufferTopic is not consulted.
	/// </summary>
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
	/// Only lines with antirequisites are marked played, so lines without any stay selectable after
	/// being picked. The indexer throws if the entry is not in the current scene.
	/// </summary>
	private void SetLinePlayed(LinecodeManager.LineEntry rLineEntry)
	{
		if (rLineEntry.aAntireqList != null && rLineEntry.aAntireqList.Count != 0)
		{
			this.m_aCurrentLinecodes[rLineEntry.sLinecode].bPlayedAlready = true;
		}
	}

	/// <summary>
	/// The result is sorted ascending by priority, the order GetRandomizedPotentials needs. orderby
	/// is a stable sort, so equal priorities keep dictionary enumeration order.
	/// </summary>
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
		aOut = (from rLineEntry in list
		orderby rLineEntry.priority
		select rLineEntry).ToList();
	}

	/// <summary>
	/// Mirrors GetLineEntriesByCharacter with the character test negated; the topic-limit rule and
	/// the ordering are the same.
	/// </summary>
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
		select rLineEntry).ToList();
	}

	/// <summary>
	/// Null is mapped to the empty string because Dictionary.TryGetValue throws on a null key. The
	/// lookup covers only the current scene.
	/// </summary>
	private bool GetLineEntryByLinecode(string sLinecode, out LinecodeManager.LineEntry rLineEntry)
	{
		if (sLinecode == null)
		{
			sLinecode = string.Empty;
		}
		return this.m_aCurrentLinecodes.TryGetValue(sLinecode, out rLineEntry);
	}

	/// <summary>
	/// A line is allowed when it is unplayed, every prerequisite topic equals its stored value, and
	/// no antirequisite topic equals its stored value. Since the loader stores true for all of
	/// them, prerequisites must be set and antirequisites must not be.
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
			foreach (KeyValuePair<string, bool> keyValuePair in rLineEntry.aAntireqList)
			{
				if (this.m_gTopicManager.GetTopicValue(keyValuePair.Key, false).Equals(keyValuePair.Value))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Reads scenes under keys S0, S1, S2, … and stops at the first key the JSON lacks, so a gap
	/// such as a missing S2 leaves S3 and later unloaded. Language fields absent from a line object
	/// stay null. Calling this twice throws, because the scene keys are added again.
	/// </summary>
	private void LoadLinecodes()
	{
		JSONNode jsonnode = JSONNode.Parse(this.m_sJSONContent);
		string scenePrefix = "S";
		int sceneIndex = 0;
		string sceneKey = "S0";
		while (jsonnode[sceneKey] != null)
		{
			Dictionary<string, LinecodeManager.LineEntry> sceneLinecodes = new Dictionary<string, LinecodeManager.LineEntry>();
			for (int i = 0; i < jsonnode[sceneKey].Count; i++)
			{
				LinecodeManager.LineEntry lineEntry = new LinecodeManager.LineEntry();
				lineEntry.sLinecode = jsonnode[sceneKey][i]["linecode"];
				string english = jsonnode[sceneKey][i]["lineenglish"];
				if (english != null)
				{
					lineEntry.sLineEnglishJalrano = english;
				}
				string italian = jsonnode[sceneKey][i]["lineitalian"];
				if (italian != null)
				{
					lineEntry.sLineItalian = italian;
				}
				string french = jsonnode[sceneKey][i]["linefrench"];
				if (french != null)
				{
					lineEntry.sLineFrench = french;
				}
				string spanish = jsonnode[sceneKey][i]["linespanish"];
				if (spanish != null)
				{
					lineEntry.sLineSpanish = spanish;
				}
				string german = jsonnode[sceneKey][i]["linegerman"];
				if (german != null)
				{
					lineEntry.sLineGerman = german;
				}
				string russian = jsonnode[sceneKey][i]["linerussian"];
				if (russian != null)
				{
					lineEntry.sLineRussian = russian;
				}
				string portuguese = jsonnode[sceneKey][i]["linebportuguese"];
				if (portuguese != null)
				{
					lineEntry.sLinePortuguese = portuguese;
				}
				lineEntry.sCharacter = jsonnode[sceneKey][i]["character"];
				if (lineEntry.sCharacter == null)
				{
					Debug.LogError("Character is null for linecode " + lineEntry.sLinecode);
				}
				else
				{
					// The result is discarded. Enum.Parse throws for a name outside CHARACTERS
					// (case-sensitive), so an unknown character aborts loading.
					Convert.ToInt32(Enum.Parse(typeof(LinecodeManager.CHARACTERS), lineEntry.sCharacter));
				}
				lineEntry.sExpression = jsonnode[sceneKey][i]["expression"];
				lineEntry.priority = jsonnode[sceneKey][i]["priority"].AsInt;
				lineEntry.bPlayedAlready = false;
				// Splits on runs of non-word characters, e.g. "a, b;c" gives a, b and c. A leading
				// separator produces an empty first token.
				string pattern = "\\W+";
				if (jsonnode[sceneKey][i]["prerequisites"] != null && !jsonnode[sceneKey][i]["prerequisites"].Equals(string.Empty))
				{
					string[] prerequisites = Regex.Split(jsonnode[sceneKey][i]["prerequisites"], pattern);
					lineEntry.aPrereqList = new Dictionary<string, bool>();
					foreach (string key in prerequisites)
					{
						// A duplicate key is logged and the later one skipped, so the first is
						// kept.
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
				if (jsonnode[sceneKey][i]["antirequisites"] != null && !jsonnode[sceneKey][i]["antirequisites"].Equals(string.Empty))
				{
					string[] antirequisites = Regex.Split(jsonnode[sceneKey][i]["antirequisites"], pattern);
					lineEntry.aAntireqList = new Dictionary<string, bool>();
					if (antirequisites.Length > 0)
					{
						// The first antirequisite token becomes the conversation ender used by
						// topic limits and TurnOffTopicFor.
						lineEntry.sConversationEndingAntirequisite = antirequisites[0];
					}
					foreach (string key in antirequisites)
					{
						try
						{
							lineEntry.aAntireqList.Add(key, true);
						}
						catch (ArgumentException)
						{
							Debug.LogError("An antirequisite with Key = " + key + " already exists.");
						}
					}
				}
				if (jsonnode[sceneKey][i]["topics"] != null && !jsonnode[sceneKey][i]["topics"].Equals(string.Empty))
				{
					string[] topics = Regex.Split(jsonnode[sceneKey][i]["topics"], pattern);
					lineEntry.aSetTopicList = new Dictionary<string, bool>();
					foreach (string key in topics)
					{
						try
						{
							lineEntry.aSetTopicList.Add(key, true);
						}
						catch (ArgumentException)
						{
							Debug.LogError("An topic with Key = " + key + " already exists.");
						}
					}
				}
				// Throws on a duplicate linecode within a scene.
				sceneLinecodes.Add(lineEntry.sLinecode, lineEntry);
			}
			this.m_aLinecodesByScene.Add(sceneKey, sceneLinecodes);
			sceneIndex++;
			sceneKey = scenePrefix + sceneIndex.ToString();
		}
		this.SetCurrentScene("S1");
	}

	/// <summary>
	/// For each line, replaces the conversation ender with the antirequisite that appears in the
	/// most lines of aLinecodes. E.g. A in three lines and B in five: a line with {A, B} gets B.
	/// Ties keep the first one enumerated because the comparison is strict, and entries are changed
	/// in place.
	/// </summary>
	private void SetConversationEndingsComplex(ref Dictionary<string, LinecodeManager.LineEntry> aLinecodes)
	{
		Dictionary<string, int> antireqCounts = new Dictionary<string, int>();
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair in aLinecodes)
		{
			LinecodeManager.LineEntry lineEntry = keyValuePair.Value;
			if (lineEntry.aAntireqList != null)
			{
				foreach (KeyValuePair<string, bool> antireq in lineEntry.aAntireqList)
				{
					string key = antireq.Key;
					int count;
					if (antireqCounts.TryGetValue(key, out count))
					{
						antireqCounts[key] = ++count;
					}
					else
					{
						antireqCounts.Add(key, 1);
					}
				}
			}
		}
		foreach (KeyValuePair<string, LinecodeManager.LineEntry> keyValuePair in aLinecodes)
		{
			LinecodeManager.LineEntry lineEntry = keyValuePair.Value;
			if (lineEntry.aAntireqList != null)
			{
				int highestCount = 0;
				string sConversationEndingAntirequisite = null;
				foreach (KeyValuePair<string, bool> antireq in lineEntry.aAntireqList)
				{
					int count;
					if (antireqCounts.TryGetValue(antireq.Key, out count))
					{
						if (highestCount < count)
						{
							highestCount = count;
							sConversationEndingAntirequisite = antireq.Key;
						}
					}
					else
					{
						Debug.Log("ERROR: could not find antireq count for " + antireq.Key);
					}
				}
				lineEntry.sConversationEndingAntirequisite = sConversationEndingAntirequisite;
			}
		}
	}

	/// <summary>
	/// Holds every topic flag that selection reads and that picked lines write; it must be assigned
	/// before any selection runs.
	/// </summary>
	public TopicManager m_gTopicManager;

	private string currentLanguage = "en";

	private string m_DialogJSON;

	/// <summary>
	/// The topic that padding lookups search for when too few lines qualify.
	/// </summary>
	public string m_sBufferTopic = "buffer";

	private string m_sJSONContent;

	private string m_sCurrentScene;

	private bool m_bSetUseJalranoLines;

	/// <summary>
	/// Linecode of the last response committed by ResponsePicked.
	/// </summary>
	public string lastLineCode = string.Empty;

	/// <summary>
	/// Linecode of the last line chosen by GetCommentLinecode.
	/// </summary>
	public string lastPassengerLineCode = string.Empty;

	/// <summary>
	/// Refers to one of the dictionaries in m_aLinecodesByScene, not a copy, so played flags set
	/// here persist when switching scenes and back.
	/// </summary>
	private Dictionary<string, LinecodeManager.LineEntry> m_aCurrentLinecodes = new Dictionary<string, LinecodeManager.LineEntry>();

	/// <summary>
	/// Maps a scene key such as "S1" to that scene's lines, keyed by linecode.
	/// </summary>
	private Dictionary<string, Dictionary<string, LinecodeManager.LineEntry>> m_aLinecodesByScene = new Dictionary<string, Dictionary<string, LinecodeManager.LineEntry>>();

	/// <summary>
	/// When set, its text is used instead of the external file.
	/// </summary>
	public TextAsset textFile;

	/// <summary>
	/// A mutable record shared by reference between the scene dictionaries and the selection lists,
	/// so marking it played through any reference affects all of them.
	/// </summary>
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

		/// <summary>
		/// Lower values are offered first, since candidate lists are sorted ascending.
		/// </summary>
		public int priority;

		/// <summary>
		/// Maps a topic name to its required value; loaded values are always true. Null when the
		/// JSON field is absent or empty.
		/// </summary>
		public Dictionary<string, bool> aPrereqList;

		public Dictionary<string, bool> aAntireqList;

		public Dictionary<string, bool> aSetTopicList;

		public bool bPlayedAlready;

		/// <summary>
		/// The first antirequisite token as loaded, or the most common one once
		/// SetConversationEndingsComplex has run.
		/// </summary>
		public string sConversationEndingAntirequisite;
	}

	/// <summary>
	/// Used only to validate character names while loading.
	/// </summary>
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
