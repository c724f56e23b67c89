using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Game data files by bare name: a copy written to the persistent data folder is read first,
/// else the one shipped in the streaming assets.
/// </summary>
public static class WoAFile
{
	public static bool Exists(string sFilename)
	{
		return File.Exists(Path.Combine(Application.persistentDataPath, sFilename)) || File.Exists(Path.Combine(Application.streamingAssetsPath, sFilename));
	}

	public static string ReadAllText(string sFilename)
	{
		string path = Path.Combine(Application.persistentDataPath, sFilename);
		if (!File.Exists(path))
		{
			path = Path.Combine(Application.streamingAssetsPath, sFilename);
		}
		return File.ReadAllText(path);
	}

	public static void WriteAllText(string sFilename, string sContent)
	{
		File.WriteAllText(Path.Combine(Application.persistentDataPath, sFilename), sContent);
	}
}
