// Stand-in for the engine's UnityEngine.Canvas, CanvasGroup, CanvasRenderer and RenderMode (headless, only the members the game calls).
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
		public float scaleFactor { get; set; } = 1f;

		static readonly System.Action s_Ticker = DriveAll;
		public Canvas() { if (!Engine.Tickers.Contains(s_Ticker)) Engine.Tickers.Add(s_Ticker); }
		static void DriveAll() { foreach (var go in Engine.LiveObjects()) if (go.transform.parent == null) DriveRoot(go.transform); }

		// A root overlay canvas covers the screen: its rect is the screen size over the scale factor, centred, scaled.
		// Done every frame and before any rect is read.
		internal static void DriveRoot(Transform t)
		{
			var root = t.root as RectTransform;
			var canvas = root == null ? null : root.gameObject.GetComponent<Canvas>();
			if (canvas == null || !canvas.enabled || canvas.renderMode != RenderMode.ScreenSpaceOverlay) return;
			var scaler = root.gameObject.GetComponent<UI.CanvasScaler>();
			float s = scaler != null && scaler.enabled ? scaler.ComputeScale() : canvas.scaleFactor;
			canvas.scaleFactor = s;
			root.m_AnchorMin = root.m_AnchorMax = Vector2.zero;
			root.m_Pivot = new Vector2(0.5f, 0.5f);
			root.m_SizeDelta = new Vector2(Screen.width / s, Screen.height / s);
			root.m_LocalPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			root.m_LocalRotation = Quaternion.identity;
			root.m_LocalScale = new Vector3(s, s, s);
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }

		// Whether the enabled groups above t (up to one that ignores its parents) all allow it.
		internal static bool Allow(Transform t, System.Func<CanvasGroup, bool> rule)
		{
			for (; t != null; t = t.parent)
				foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!rule(g)) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}
	}

	public sealed class CanvasRenderer : Component
	{
		Color m_Color = Color.white;
		public Color GetColor() { return m_Color; }
		public void SetColor(Color color) { m_Color = color; }
		public float GetAlpha() { return m_Color.a; }
		public void SetAlpha(float alpha) { m_Color.a = alpha; }
	}
}
