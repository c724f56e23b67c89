// Stand-in for the engine's UnityEngine.Renderer, MeshRenderer and MeshFilter: materials, world bounds, visibility.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Shared = new Material[0];
		[System.NonSerialized] Material[] m_Instances = new Material[0];

		public bool enabled { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
			set { if (m_Shared.Length == 0) sharedMaterials = new[] { value }; else { m_Shared[0] = value; } }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Shared.Clone(); }
			set { m_Shared = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The first read of a slot copies its shared material into this renderer's own instance, which then stays shared.
		Material Instance(int i)
		{
			var shared = m_Shared[i];
			if (shared == null) return null;
			if (m_Instances.Length != m_Shared.Length) System.Array.Resize(ref m_Instances, m_Shared.Length);
			if (m_Instances[i] == shared) return shared;
			var copy = new Material(shared) { name = shared.name + " (Instance)" };
			m_Shared[i] = m_Instances[i] = copy;
			return copy;
		}
		public Material material
		{
			get { return m_Shared.Length > 0 ? Instance(0) : null; }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get
			{
				var result = new Material[m_Shared.Length];
				for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		// World box around the mesh's local bounds moved by the transform; a point at the position without a mesh.
		public Bounds bounds
		{
			get
			{
				var mf = GetComponent<MeshFilter>();
				Mesh mesh = mf != null ? mf.sharedMesh : null;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = mesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = m.MultiplyPoint3x4(local.center), e = local.extents, size = Vector3.zero;
				for (int r = 0; r < 3; r++)
					size[r] = 2f * (Mathf.Abs(m[r, 0]) * e.x + Mathf.Abs(m[r, 1]) * e.y + Mathf.Abs(m[r, 2]) * e.z);
				return new Bounds(c, size);
			}
		}

		// Seen by a camera: enabled on an active object, and the world bounds inside an enabled camera's view.
		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				foreach (var cam in Camera.Active())
					if ((cam.cullingMask & (1 << gameObject.layer)) != 0 && cam.SeesBox(b)) return true;
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		public bool castShadows
		{
			get { return shadowCastingMode != ShadowCastingMode.Off; }
			set { shadowCastingMode = value ? ShadowCastingMode.On : ShadowCastingMode.Off; }
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		[System.NonSerialized] bool m_Owned;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Owned = false; } }
		// The first read copies the shared mesh into this filter's own instance; an assigned mesh is used as it is.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null || m_Owned) return m_Mesh;
				var copy = Instantiate(m_Mesh);
				copy.name = m_Mesh.name + " Instance";
				m_Mesh = copy; m_Owned = true;
				return copy;
			}
			set { m_Mesh = value; m_Owned = true; }
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
