// Stand-in for the engine's UnityEngine.Gizmos (editor scene-view drawing): the colour as data, nothing is drawn.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
