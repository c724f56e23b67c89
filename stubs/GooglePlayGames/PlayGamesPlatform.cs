// Stand-in for the Google Play Games plug-in's GooglePlayGames.PlayGamesPlatform (headless: no service; the achievements screen is a log line).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		// Achievement ids reported so far (a trophy manager adds to it).
		public static readonly List<string> Reported = new List<string>();
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		// Signs in as the local platform does: Social.SignInSucceeds answers.
		public ILocalUser localUser { get; } = new Local().localUser;

		// Makes this the platform behind Social.
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public void ShowAchievementsUI()
		{
			Engine.Output("[achievements] " + (Reported.Count == 0 ? "none reported" : string.Join(", ", Reported)));
		}
	}
}
