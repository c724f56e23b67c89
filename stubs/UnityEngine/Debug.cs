// Stand-in for the engine's UnityEngine.Debug: log lines go to Engine.Output; the drawing helpers draw nothing headless.
namespace UnityEngine
{
	public static class Debug
	{
		// Set by the start program: whether this is a debug build.
		public static bool debugBuild;
		public static bool isDebugBuild { get { return debugBuild; } }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
		public static void Log(object message) { Engine.Output(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Engine.Output("Warning: " + Text(message)); }
		public static void LogError(object message) { Engine.Output("Error: " + Text(message)); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
