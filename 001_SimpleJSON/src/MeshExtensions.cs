using System.Collections.Generic;
using UnityEngine;

public static class MeshExtensions {
    /// <summary>
    /// A new mesh with only the given sub-mesh: the vertices its triangles use, in order of first
    /// use, with their normals and UVs, and the triangles re-indexed to them.
    /// </summary>
    public static Mesh GetSubmesh(this Mesh mesh, int submesh) {
        int[] source = mesh.GetTriangles(submesh);
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;
        Vector2[] uv = mesh.uv;
        var newIndex = new Dictionary<int, int>();
        var newVertices = new List<Vector3>();
        var newNormals = new List<Vector3>();
        var newUV = new List<Vector2>();
        int[] triangles = new int[source.Length];
        for (int i = 0; i < source.Length; i++) {
            int index;
            if (!newIndex.TryGetValue(source[i], out index)) {
                index = newVertices.Count;
                newIndex.Add(source[i], index);
                newVertices.Add(vertices[source[i]]);
                if (normals.Length == vertices.Length) newNormals.Add(normals[source[i]]);
                if (uv.Length == vertices.Length) newUV.Add(uv[source[i]]);
            }
            triangles[i] = index;
        }
        var result = new Mesh();
        result.vertices = newVertices.ToArray();
        if (newNormals.Count > 0) result.normals = newNormals.ToArray();
        if (newUV.Count > 0) result.uv = newUV.ToArray();
        result.triangles = triangles;
        return result;
    }
}
