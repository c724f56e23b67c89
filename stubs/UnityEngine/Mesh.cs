// Stand-in for the engine's UnityEngine.Mesh and CombineInstance: real vertex and index data, normals, bounds, combining.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		Bounds m_Bounds;

		/// <summary>
		/// Always true in this stub; in Unity a mesh imported without read/write access reports
		/// false.
		/// </summary>
		public bool isReadable { get { return true; } }
		public int vertexCount { get { return m_Vertices.Length; } }
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Copy(value); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Copy(value); } }
		public void SetColors(List<Color> inColors) { m_Colors = inColors.ToArray(); }
		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count > value) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
			}
		}

		// All sub-meshes' indices in order; assigning makes a single sub-mesh and recalculates the bounds.
		public int[] triangles
		{
			get
			{
				var all = new List<int>();
				foreach (var s in m_SubMeshes) all.AddRange(s);
				return all.ToArray();
			}
			set
			{
				subMeshCount = 1;
				SetTriangles(value, 0);
			}
		}
		public int[] GetTriangles(int submesh) { return (int[])m_SubMeshes[submesh].Clone(); }
		public void SetTriangles(int[] triangles, int submesh)
		{
			// Indices are stored unchecked here; Unity reports an error when any index points past
			// the vertex array.
			m_SubMeshes[submesh] = Copy(triangles);
			RecalculateBounds();
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			var b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (var v in m_Vertices) b.Encapsulate(v);
			m_Bounds = b;
		}

		// Each vertex normal is the normalised sum of the area-weighted normals of the triangles that use it.
		public void RecalculateNormals()
		{
			var n = new Vector3[m_Vertices.Length];
			foreach (var s in m_SubMeshes)
				for (int i = 0; i + 2 < s.Length; i += 3)
				{
					Vector3 a = m_Vertices[s[i]], b = m_Vertices[s[i + 1]], c = m_Vertices[s[i + 2]];
					Vector3 f = Vector3.Cross(b - a, c - a);
					n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_UV = new Vector2[0]; m_Colors = new Color[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
		// Appends every instance's vertices (moved by its matrix) and the indices of its chosen sub-mesh, re-indexed;
		// one sub-mesh in all when merging, else one per instance. A channel missing from some meshes is filled with zeros.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var verts = new List<Vector3>();
			var norms = new List<Vector3>();
			var uvs = new List<Vector2>();
			var cols = new List<Color>();
			var subs = new List<int[]>();
			var merged = new List<int>();
			bool anyN = false, anyUV = false, anyC = false;
			foreach (var ci in combine)
			{
				if (ci.mesh == null) continue;
				var m = ci.mesh;
				anyN |= m.m_Normals.Length > 0; anyUV |= m.m_UV.Length > 0; anyC |= m.m_Colors.Length > 0;
			}
			foreach (var ci in combine)
			{
				var m = ci.mesh;
				if (m == null) continue;
				int offset = verts.Count;
				Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
				Matrix4x4 inv = mat.inverse;
				for (int i = 0; i < m.m_Vertices.Length; i++)
				{
					verts.Add(mat.MultiplyPoint3x4(m.m_Vertices[i]));
					if (anyN)
					{
						Vector3 v = i < m.m_Normals.Length ? m.m_Normals[i] : Vector3.zero;
						// Normals go through the inverse transpose, so non-uniform scale keeps them perpendicular.
						norms.Add(new Vector3(inv[0, 0] * v.x + inv[1, 0] * v.y + inv[2, 0] * v.z,
							inv[0, 1] * v.x + inv[1, 1] * v.y + inv[2, 1] * v.z,
							inv[0, 2] * v.x + inv[1, 2] * v.y + inv[2, 2] * v.z).normalized);
					}
					if (anyUV) uvs.Add(i < m.m_UV.Length ? m.m_UV[i] : Vector2.zero);
					if (anyC) cols.Add(i < m.m_Colors.Length ? m.m_Colors[i] : new Color(0f, 0f, 0f, 0f));
				}
				int sub = ci.subMeshIndex;
				int[] src = sub >= 0 && sub < m.m_SubMeshes.Count ? m.m_SubMeshes[sub] : new int[0];
				var tris = new int[src.Length];
				for (int i = 0; i < src.Length; i++) tris[i] = src[i] + offset;
				if (mergeSubMeshes) merged.AddRange(tris); else subs.Add(tris);
			}
			m_Vertices = verts.ToArray(); m_Normals = norms.ToArray(); m_UV = uvs.ToArray(); m_Colors = cols.ToArray();
			m_SubMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : subs;
			if (m_SubMeshes.Count == 0) m_SubMeshes.Add(new int[0]);
			RecalculateBounds();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}
}
