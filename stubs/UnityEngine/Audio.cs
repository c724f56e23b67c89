// Stand-in for the engine's built-in audio (AudioSource, AudioClip, AudioListener): settings as data, nothing is heard.
namespace UnityEngine
{
	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;
	}

	public sealed class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}
}
