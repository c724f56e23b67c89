// Stand-in for the LeanTween plug-in's LTSpline: a Catmull-Rom path through the inner points, walked at constant speed.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LTSpline
{
	// Samples taken per segment between two control points when measuring the path.
	public static int SUBLINE_COUNT = 20;

	public Vector3[] pts;
	// The path resampled at equal distances: entry i lies at ratio i / (ptsAdjLength - 1).
	public Vector3[] ptsAdj;
	public int ptsAdjLength;
	public float distance;

	// The first and last points only shape the ends (tangents); the path runs from pts[1] to pts[pts.Length - 2].
	public LTSpline(Vector3[] pts)
	{
		this.pts = (Vector3[])pts.Clone();
		var dense = new List<Vector3>();
		for (int i = 0; i + 3 < pts.Length; i++)
			for (int s = i == 0 ? 0 : 1; s <= SUBLINE_COUNT; s++)
				dense.Add(CatmullRom(pts[i], pts[i + 1], pts[i + 2], pts[i + 3], (float)s / SUBLINE_COUNT));
		var along = new float[dense.Count];
		for (int i = 1; i < dense.Count; i++) along[i] = along[i - 1] + Vector3.Distance(dense[i - 1], dense[i]);
		distance = along[dense.Count - 1];
		ptsAdjLength = dense.Count;
		ptsAdj = new Vector3[ptsAdjLength];
		int j = 0;
		for (int k = 0; k < ptsAdjLength; k++)
		{
			float d = distance * k / (ptsAdjLength - 1);
			while (j < dense.Count - 2 && along[j + 1] < d) j++;
			float seg = along[j + 1] - along[j];
			ptsAdj[k] = seg > 0f ? Vector3.LerpUnclamped(dense[j], dense[j + 1], (d - along[j]) / seg) : dense[j];
		}
	}

	static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
	}

	// The position at this ratio (0..1, clamped) of the path's length.
	public Vector3 point(float ratio)
	{
		float f = Mathf.Clamp01(ratio) * (ptsAdjLength - 1);
		int i = Mathf.Min((int)f, ptsAdjLength - 2);
		return Vector3.LerpUnclamped(ptsAdj[i], ptsAdj[i + 1], f - i);
	}

	public void place(Transform transform, float ratio) { place(transform, ratio, Vector3.up); }

	// Puts the transform at the ratio, facing along the path.
	public void place(Transform transform, float ratio, Vector3 worldUp)
	{
		const float step = 0.001f;
		Vector3 at = point(ratio);
		Vector3 ahead = ratio + step <= 1f ? point(ratio + step) - at : at - point(ratio - step);
		transform.position = at;
		transform.LookAt(at + ahead, worldUp);
	}

	public void drawGizmo(Color color)
	{
		Gizmos.color = color;
		for (int i = 1; i < ptsAdjLength; i++) Gizmos.DrawLine(ptsAdj[i - 1], ptsAdj[i]);
	}
}
