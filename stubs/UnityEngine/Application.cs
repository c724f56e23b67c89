// Stand-in for the engine's UnityEngine.Application, SystemInfo and Cursor (headless player on a phone).
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
		Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public delegate void LowMemoryCallback();
		public static event LowMemoryCallback lowMemory;

		// Set by the start program.
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.IPhonePlayer;
		public static string dataPath { get; set; } = Path.GetFullPath("Assets");
		public static string streamingAssetsPath { get; set; } = Path.Combine(Path.GetFullPath("Assets"), "StreamingAssets");
		public static string persistentDataPath { get; set; } = Path.GetFullPath("data");
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string version { get; set; } = "1.0";

		public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; } }
		/// <summary>
		/// Always true here; in Unity it is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// A repeat call does nothing, and the first only sets Engine.QuitRequested and broadcasts
		/// OnApplicationQuit, unlike Unity, where the player shuts down.
		/// </summary>
		public static void Quit()
		{
			if (Engine.QuitRequested) return;
			Engine.QuitRequested = true;
			Engine.Broadcast("OnApplicationQuit");
		}
		/// <summary>
		/// This only writes the URL to the output, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Engine.Output("[OpenURL] " + url); }
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
		public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
		// The start program's way to send the operating system's low-memory warning.
		public static void RaiseLowMemory() { lowMemory?.Invoke(); }
	}

	public static class SystemInfo
	{
		public static string deviceModel = "Phone";
		public static int systemMemorySize = 4096;
		public static int graphicsMemorySize = 1024;
		public static int processorCount = 8;
		public static int processorFrequency = 2400;
		public static string graphicsDeviceName = "Headless GPU";
		public static string graphicsDeviceVendor = "Headless";
		public static string graphicsDeviceVersion = "OpenGL ES 3.0 (headless)";
		public static Rendering.GraphicsDeviceType graphicsDeviceType = Rendering.GraphicsDeviceType.OpenGLES3;
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType { OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, Vulkan = 21, Null = 4 }
}
