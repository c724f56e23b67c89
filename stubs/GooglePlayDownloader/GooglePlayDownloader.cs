// Stand-in for the Android expansion-file (OBB) plug-in: the expansion folder is `obb` in the data folder.
using System.IO;
using System.Linq;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid() { return Application.platform == RuntimePlatform.Android; }

	public static string GetExpansionFilePath() { return Path.Combine(Application.persistentDataPath, "obb"); }

	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (!Directory.Exists(expansionFilePath)) return null;
		return Directory.GetFiles(expansionFilePath, "main.*.obb").FirstOrDefault();
	}

	public static void FetchOBB() { Engine.Output("[GooglePlayDownloader] expansion file download requested"); }
}
