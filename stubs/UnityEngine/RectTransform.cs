// Stand-in for the engine's UnityEngine.RectTransform and RectTransformUtility: anchors, size, pivot, rect, screen-point test.
namespace UnityEngine
{
	public partial class RectTransform : Transform
	{
		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		// The parent's rect (zero for a root), a root canvas's rect follows the screen.
		Rect ParentRect() { return m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }

		// The point of the parent's rect that anchoredPosition is measured from.
		Vector2 AnchorReference()
		{
			Rect p = ParentRect();
			return new Vector2(p.x + p.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
				p.y + p.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
		}

		public Rect rect
		{
			get
			{
				Canvas.DriveRoot(this);
				Rect p = ParentRect();
				float w = p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
				float h = p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		public Vector2 anchoredPosition
		{
			get { Vector2 r = AnchorReference(); return new Vector2(m_LocalPosition.x - r.x, m_LocalPosition.y - r.y); }
			set { Vector2 r = AnchorReference(); m_LocalPosition = new Vector3(r.x + value.x, r.y + value.y, m_LocalPosition.z); }
		}
		// Anchors and pivot keep anchoredPosition, as the engine does when a script sets them.
		public Vector2 anchorMin { get { return m_AnchorMin; } set { Vector2 a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { Vector2 a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; } }
		public Vector2 pivot { get { return m_Pivot; } set { Vector2 a = anchoredPosition; m_Pivot = value; anchoredPosition = a; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		public Vector2 offsetMax
		{
			get { Vector2 a = anchoredPosition; return new Vector2(a.x + m_SizeDelta.x * (1f - m_Pivot.x), a.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
			set
			{
				Vector2 o = offsetMax, a = anchoredPosition;
				float dx = value.x - o.x, dy = value.y - o.y;
				m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
				anchoredPosition = new Vector2(a.x + dx * m_Pivot.x, a.y + dy * m_Pivot.y);
			}
		}

		// A screen point in this rect's local space (overlay canvases: world space is screen pixels).
		internal Vector2 ScreenToLocal(Vector2 screenPoint)
		{
			Canvas.DriveRoot(this);
			Vector3 l = InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, position.z));
			return new Vector2(l.x, l.y);
		}
	}

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) { return RectangleContainsScreenPoint(rect, screenPoint); }
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			Vector2 p = rect.ScreenToLocal(screenPoint);
			Rect r = rect.rect;
			return p.x >= r.x && p.x <= r.x + r.width && p.y >= r.y && p.y <= r.y + r.height;
		}
	}
}
