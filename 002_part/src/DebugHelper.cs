using UnityEngine;

/// <summary>
/// Debug menu actions that reach into the level.
/// </summary>
public static class DebugHelper
{
	/// <summary>
	/// Shows the level's FPS counter, the object the mission manager holds for it.
	/// </summary>
	public static void AvtivateFPSCounter()
	{
		MissionManager missionManager = (MissionManager)Object.FindObjectOfType(typeof(MissionManager));
		if (missionManager)
			missionManager.FPSCounter.SetActive(true);
	}
}
