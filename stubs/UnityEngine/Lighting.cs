// Stand-in for the engine's lights, projectors and scene render settings: plain data, nothing is lit.
namespace UnityEngine
{
	public enum LightShadows { None, Hard, Soft }

	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public LightShadows shadows { get; set; } = LightShadows.None;
	}

	public sealed class Projector : Behaviour
	{
		public Material material { get; set; }
		public float orthographicSize { get; set; }
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
	}
}
