// Stand-in for the engine's UnityEngine.TextMesh (3D text label): its text and colour as data.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}
}
