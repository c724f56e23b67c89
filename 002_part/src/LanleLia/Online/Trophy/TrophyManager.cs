using GooglePlayGames;
using LanleLia.Save;
using UnityEngine;

namespace LanleLia.Online.Trophy
{
	/// <summary>
	/// Unlocks trophy id once: records it in the save as "achievement{id}" (the ending screen shows
	/// those) and reports it to the platform's achievement service under that name. That service,
	/// Google Play Games, is made the social platform when the manager wakes.
	/// </summary>
	public class TrophyManager : MonoBehaviour
	{
		public virtual void Awake()
		{
			PlayGamesPlatform.Activate();
		}

		public virtual void UnlockTrophy(int id)
		{
			if (SaveMap.GetBool("achievement" + id))
				return;
			SaveMap.SetBool("achievement" + id, true);
			PlayGamesPlatform.Reported.Add("achievement" + id);
		}
	}
}
