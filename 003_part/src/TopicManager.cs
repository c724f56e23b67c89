using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the dialogue topics, upper-cased, for the whole run; the recently set ones are kept
/// until the dialogue system has checked them.
/// </summary>
public class TopicManager : MonoBehaviour
{
	public void InitializeTopicManager()
	{
		TopicManager.m_aTopicSettings = new Dictionary<string, bool>();
		TopicManager.m_recentTopics.Clear();
	}

	public void SetTopicTo(string sTopic, bool bValue)
	{
		string key = sTopic.ToUpper();
		TopicManager.m_aTopicSettings[key] = bValue;
		TopicManager.m_recentTopics.Add(key);
	}

	public bool GetTopicValue(string sTopic, bool bDefault)
	{
		bool result;
		if (TopicManager.m_aTopicSettings.TryGetValue(sTopic.ToUpper(), out result))
		{
			return result;
		}
		return bDefault;
	}

	public static Dictionary<string, bool> m_aTopicSettings = new Dictionary<string, bool>();

	public static HashSet<string> m_recentTopics = new HashSet<string>();
}
