using System.Collections;
using UnityEngine;

/// <summary>
/// The game's audio levels, 0 to 1: music and sound effects as the options set them, and the
/// world level over both, which a level starts at 1 and fades out at its end; and whether the
/// audio is paused.
/// </summary>
public static class FMODIntegration
{
	public static float musicVolume = 1f;
	public static float sfxVolume = 1f;
	public static float worldVolume = 1f;
	public static bool paused;

	public static void SetMusicVolume(float volume)
	{
		musicVolume = volume;
	}

	public static void SetSFXVolume(float volume)
	{
		sfxVolume = volume;
	}

	public static void SetWorldVolume(float volume)
	{
		worldVolume = volume;
	}

	public static void PauseAudio(bool pause)
	{
		paused = pause;
	}

	/// <summary>
	/// Lowers the world level from where it is to 0 over the given seconds.
	/// </summary>
	public static IEnumerator FadeOutWorldVolume(float seconds)
	{
		float start = worldVolume;
		for (float t = 0; t < seconds; t += Time.deltaTime)
		{
			SetWorldVolume(Mathf.Lerp(start, 0f, t / seconds));
			yield return null;
		}
		SetWorldVolume(0f);
	}
}
