// Stand-in for the engine's UnityEngine.RectOffset (headless, only the members the game calls).
namespace UnityEngine
{
	[System.Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}
}
