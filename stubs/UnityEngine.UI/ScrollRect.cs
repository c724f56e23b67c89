// Stand-in for the engine's UnityEngine.UI.ScrollRect, CanvasScaler and layout groups (headless, only the members the game calls).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// No layout runs headless, so the scroll position is kept as a value, held in 0..1 as the clamped movement does.
	public class ScrollRect : UIBehaviour
	{
		Vector2 m_NormalizedPosition;
		public RectTransform content { get; set; }
		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set { m_NormalizedPosition = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y)); }
		}
		public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); } }
		public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); } }
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

		public ScaleMode uiScaleMode { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
		public float matchWidthOrHeight { get; set; }

		// The canvas scale: constant, or the screen against the reference resolution, blended in log space by the match.
		internal float ComputeScale()
		{
			if (uiScaleMode == ScaleMode.ConstantPixelSize) return scaleFactor;
			float w = System.MathF.Log(Screen.width / referenceResolution.x, 2f), h = System.MathF.Log(Screen.height / referenceResolution.y, 2f);
			return System.MathF.Pow(2f, w + (h - w) * matchWidthOrHeight);
		}
	}

	public class HorizontalLayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}
}
