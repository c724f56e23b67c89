// Stand-in for the Google Play Games plug-in's GooglePlayGames.PlayGamesPlatform (headless: no service; the achievements screen is a log line).
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		// Achievement ids reported so far (a trophy manager adds to it).
		public static readonly List<string> Reported = new List<string>();
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public void ShowAchievementsUI()
		{
			Engine.Output("[achievements] " + (Reported.Count == 0 ? "none reported" : string.Join(", ", Reported)));
		}
	}
}
