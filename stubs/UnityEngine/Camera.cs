// Stand-in for the engine's UnityEngine.Camera: view settings as data, Camera.main, and real projection maths.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		float m_Aspect = -1f;

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public RenderTexture targetTexture { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		// Width over height of the target (the screen, or the target texture) unless set.
		public float aspect { get { return m_Aspect > 0f ? m_Aspect : (float)Width / Height; } set { m_Aspect = value; } }

		// The first enabled camera tagged MainCamera on an active object.
		public static Camera main { get { return Active().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
		internal static IEnumerable<Camera> Active()
		{
			return Engine.LiveObjects().Where(g => g.m_Components.Any(c => c is Camera) && g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled);
		}

		// Headless: nothing is drawn.
		public void Render() { }

		int Width { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int Height { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		// Half the view's width and height at distance d in front of the camera.
		float HalfHeight(float d) { return orthographic ? orthographicSize : d * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		// A world point in the camera's own frame: x right, y up, z the distance along the view direction.
		Vector3 ToLocal(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - transform.position); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = ToLocal(position);
			float h = HalfHeight(l.z), w = h * aspect;
			return new Vector3((l.x / w + 1f) * 0.5f, (l.y / h + 1f) * 0.5f, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Width, v.y * Height, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z), w = h * aspect;
			var l = new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * l;
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Width, position.y / Height, position.z));
		}
		// From the near plane through the screen point (away from the eye, or straight ahead when orthographic).
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 a = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 b = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(a, (b - a).normalized);
		}

		// False only when all eight corners of the box lie outside one plane of the view volume.
		internal bool SeesBox(Bounds b)
		{
			var c = new Vector3[8];
			for (int i = 0; i < 8; i++)
				c[i] = ToLocal(new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z));
			for (int plane = 0; plane < 6; plane++)
			{
				bool allOut = true;
				foreach (var l in c)
				{
					float h = HalfHeight(l.z), w = h * aspect;
					float s = plane == 0 ? l.z - nearClipPlane : plane == 1 ? farClipPlane - l.z : plane == 2 ? w + l.x : plane == 3 ? w - l.x : plane == 4 ? h + l.y : h - l.y;
					if (s >= 0f) { allOut = false; break; }
				}
				if (allOut) return false;
			}
			return true;
		}
	}
}
