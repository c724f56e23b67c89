// Stand-in for the engine's UnityEngine.Physics and colliders: raycasts against boxes and mesh triangles, trigger enter on overlapping bounds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		internal static readonly List<Collider> All = new List<Collider>();
		public Collider() { All.Add(this); }

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		// The world axis-aligned box around the collider's local box.
		public Bounds bounds
		{
			get
			{
				var m = transform.localToWorldMatrix;
				Bounds local = LocalBox;
				Vector3 c = local.center, e = local.extents;
				var b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		// Ray parameter where the local ray o + t d enters the local box (no hit when it starts inside), with the face's axis.
		internal bool EnterBox(Vector3 o, Vector3 d, float maxDistance, out float t, out int axis)
		{
			Bounds box = LocalBox;
			Vector3 lo = box.min, hi = box.max;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			t = 0f; axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (Mathf.Min(t1, t2) > near) { near = Mathf.Min(t1, t2); axis = i; }
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			t = near;
			return axis >= 0 && near <= far && near >= 0f && near <= maxDistance;
		}

		internal virtual bool Hit(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			var m = transform.worldToLocalMatrix;
			Vector3 d = m.MultiplyVector(ray.direction);
			if (!EnterBox(m.MultiplyPoint3x4(ray.origin), d, maxDistance, out float t, out int axis)) return false;
			var n = Vector3.zero;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			hit = new RaycastHit { point = ray.origin + ray.direction * t, normal = transform.TransformDirection(n).normalized, distance = t, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	public class MeshCollider : Collider
	{
		Mesh m_Mesh;
		bool m_MeshSet;

		// As in the engine, a mesh collider added beside a mesh filter takes the filter's mesh.
		public Mesh sharedMesh
		{
			get
			{
				if (!m_MeshSet) { var f = GetComponent<MeshFilter>(); if (f != null && f.sharedMesh != null) { m_Mesh = f.sharedMesh; m_MeshSet = true; } }
				return m_Mesh;
			}
			set { m_Mesh = value; m_MeshSet = true; }
		}
		/// <summary>
		/// The convex flag is only stored and raycasts still test the triangles, whereas Unity
		/// treats a convex mesh collider as its convex hull.
		/// </summary>
		public bool convex { get; set; }
		internal override Bounds LocalBox { get { var mesh = sharedMesh; return mesh != null ? mesh.bounds : base.LocalBox; } }

		// Nearest triangle hit (both faces), after a test against the mesh's box.
		internal override bool Hit(Ray ray, float maxDistance, out RaycastHit hit)
		{
			// Unlike Unity, whose raycasts skip triangles seen from behind by default, a back face
			// counts as a hit here.
			hit = default(RaycastHit);
			var mesh = sharedMesh;
			if (mesh == null) return false;
			var m = transform.worldToLocalMatrix;
			Vector3 o = m.MultiplyPoint3x4(ray.origin), d = m.MultiplyVector(ray.direction);
			Bounds box = mesh.bounds;
			if (!new Bounds(box.center, box.size + Vector3.one * 1e-4f).IntersectRay(new Ray(o, d))) return false;
			Vector3[] v = mesh.vertices;
			int[] tris = mesh.triangles;
			float best = maxDistance;
			Vector3 bestNormal = Vector3.zero;
			bool found = false;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a;
				Vector3 p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				if (Mathf.Abs(det) < 1e-12f) continue;
				Vector3 s = o - a;
				float u = Vector3.Dot(s, p) / det;
				if (u < 0f || u > 1f) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(d, q) / det;
				if (w < 0f || u + w > 1f) continue;
				float t = Vector3.Dot(e2, q) / det;
				if (t < 0f || t > best) continue;
				best = t; found = true;
				bestNormal = Vector3.Cross(e1, e2);
			}
			if (!found) return false;
			Vector3 n = transform.TransformDirection(bestNormal).normalized;
			if (Vector3.Dot(n, ray.direction) > 0f) n = -n;
			hit = new RaycastHit { point = ray.origin + ray.direction * best, normal = n, distance = best, collider = this };
			return true;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		// The enabled colliders on active scene objects on the masked layers (destroyed ones leave the list in StepTriggers).
		static List<Collider> Live(int layerMask = AllLayers)
		{
			return Collider.All.Where(c => !c.m_Destroyed && c.enabled && c.m_GameObject is GameObject g && !g.m_Destroyed && (layerMask & (1 << g.layer)) != 0 && !g.m_Asset && g.activeInHierarchy).ToList();
		}

		// Nearest hit among the enabled colliders on the layers in layerMask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (var c in Live(layerMask))
			{
				if (c.Hit(ray, maxDistance, out var h) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
			}
			return found;
		}

		static bool Listens(GameObject go)
		{
			return go.m_Components.Any(c => c is MonoBehaviour mb && !mb.m_Destroyed && Engine.FindMethod(mb.GetType(), "OnTriggerEnter", true) != null);
		}

		// Sends OnTriggerEnter(other) to a listening object when its collider's bounds start to overlap another's (one a trigger).
		internal static void StepTriggers()
		{
			Collider.All.RemoveAll(c => c.m_Destroyed || c.m_GameObject is GameObject g && g.m_Destroyed);
			// Unity needs a Rigidbody on one side of a pair and tests the collider shapes; here no
			// Rigidbody is needed and an overlap of the world axis-aligned boxes is enough.
			var now = new HashSet<(Collider, Collider)>();
			var all = Live();
			var listeners = all.Where(c => Listens(c.gameObject)).ToList();
			if (listeners.Count > 0)
			{
				var boxes = all.ToDictionary(c => c, c => c.bounds);
				foreach (var a in listeners)
					foreach (var b in all)
						if (b != a && (a.isTrigger || b.isTrigger) && boxes[a].Intersects(boxes[b])) now.Add((a, b));
			}
			var before = s_Touching;
			s_Touching = now;
			foreach (var pair in now)
				if (!before.Contains(pair) && pair.Item1 && pair.Item2 && pair.Item1.enabled && pair.Item1.gameObject.activeInHierarchy)
					pair.Item1.gameObject.SendMessage("OnTriggerEnter", pair.Item2, SendMessageOptions.DontRequireReceiver);
		}
	}
}
