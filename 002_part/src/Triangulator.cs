using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cuts a simple polygon (x and z of the terrain outline, as TerrainCreator gives it) into
/// triangles by clipping ears. The indices point into the same points, and every triangle runs
/// clockwise seen from above, the front face the engine shows, so the mesh faces up.
/// </summary>
[Serializable]
public class Triangulator : MonoBehaviour
{
	private Vector2[] points = new Vector2[0];

	public virtual void initTriangulator(Vector2[] polygon)
	{
		points = polygon;
	}

	public virtual int[] Triangulate()
	{
		List<int> triangles = new List<int>();
		List<int> ring = new List<int>();
		for (int i = 0; i < points.Length; i++)
		{
			ring.Add(i);
		}
		// Twice the signed area; positive means counter-clockwise seen from above, so the ring is
		// turned round to run clockwise.
		float area = 0;
		for (int i = 0; i < points.Length; i++)
		{
			Vector2 a = points[i];
			Vector2 b = points[(i + 1) % points.Length];
			area += a.x * b.y - b.x * a.y;
		}
		if (area > 0)
		{
			ring.Reverse();
		}
		// Walks the ring clipping ears. A full turn without one means the outline crosses itself;
		// the current corner is clipped then, so the walk still ends.
		int k = 0;
		int misses = 0;
		while (ring.Count > 2)
		{
			int count = ring.Count;
			int prev = ring[(k + count - 1) % count];
			int curr = ring[k % count];
			int next = ring[(k + 1) % count];
			Vector2 u = points[curr] - points[prev];
			Vector2 v = points[next] - points[prev];
			float turn = Cross(u, v);
			// A corner on a straight edge (within float error) adds nothing and is dropped without
			// a triangle.
			bool flat = Mathf.Abs(turn) <= 1e-6f * (u.x * u.x + u.y * u.y + v.x * v.x + v.y * v.y);
			bool ear = turn < 0 && !AnyInside(ring, prev, curr, next);
			if (ear || flat || misses > count)
			{
				if (!flat)
				{
					triangles.Add(prev);
					triangles.Add(curr);
					triangles.Add(next);
				}
				ring.RemoveAt(k % count);
				misses = 0;
			}
			else
			{
				k++;
				misses++;
			}
			if (ring.Count > 0)
			{
				k %= ring.Count;
			}
		}
		return triangles.ToArray();
	}

	private bool AnyInside(List<int> ring, int a, int b, int c)
	{
		for (int i = 0; i < ring.Count; i++)
		{
			int p = ring[i];
			if (p == a || p == b || p == c)
			{
				continue;
			}
			// Strictly inside the clockwise triangle: right of all three edges.
			if (Cross(points[b] - points[a], points[p] - points[a]) < 0 &&
				Cross(points[c] - points[b], points[p] - points[b]) < 0 &&
				Cross(points[a] - points[c], points[p] - points[c]) < 0)
			{
				return true;
			}
		}
		return false;
	}

	private static float Cross(Vector2 u, Vector2 v)
	{
		return u.x * v.y - u.y * v.x;
	}
}
