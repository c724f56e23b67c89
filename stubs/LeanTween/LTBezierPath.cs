// Stand-in for the LeanTween plug-in's LTBezierPath: cubic Bezier curves (start, control 1, control 2, end), walked at constant speed.
using System;
using UnityEngine;

public class LTBezierPath
{
	const int Samples = 30;

	public Vector3[] pts;
	public float distance;
	Vector3[] m_Table;
	float[] m_Along;

	// Points in groups of four, one curve per group.
	public LTBezierPath(Vector3[] pts)
	{
		this.pts = (Vector3[])pts.Clone();
		int curves = pts.Length / 4;
		m_Table = new Vector3[curves * Samples + 1];
		m_Along = new float[m_Table.Length];
		m_Table[0] = pts[0];
		for (int c = 0; c < curves; c++)
			for (int s = 1; s <= Samples; s++)
			{
				int k = c * Samples + s;
				m_Table[k] = Bezier(pts[c * 4], pts[c * 4 + 1], pts[c * 4 + 2], pts[c * 4 + 3], (float)s / Samples);
				m_Along[k] = m_Along[k - 1] + Vector3.Distance(m_Table[k - 1], m_Table[k]);
			}
		distance = m_Along[m_Table.Length - 1];
	}

	static Vector3 Bezier(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
	{
		float u = 1f - t;
		return u * u * u * a + 3f * u * u * t * b + 3f * u * t * t * c + t * t * t * d;
	}

	// The position at this ratio (0..1, clamped) of the path's length.
	Vector3 At(float ratio)
	{
		float d = Mathf.Clamp01(ratio) * distance;
		int i = Array.BinarySearch(m_Along, d);
		if (i >= 0) return m_Table[i];
		i = ~i;
		if (i >= m_Table.Length) return m_Table[m_Table.Length - 1];
		float seg = m_Along[i] - m_Along[i - 1];
		return seg > 0f ? Vector3.LerpUnclamped(m_Table[i - 1], m_Table[i], (d - m_Along[i - 1]) / seg) : m_Table[i];
	}

	// Puts the transform at the ratio, facing along the path.
	public void place(Transform transform, float ratio)
	{
		const float step = 0.001f;
		Vector3 at = At(ratio);
		Vector3 ahead = ratio + step <= 1f ? At(ratio + step) - at : at - At(ratio - step);
		transform.position = at;
		transform.LookAt(at + ahead);
	}

	// Draws the path up to the ratio t (all of it when t is negative).
	public void gizmoDraw(float t)
	{
		int last = t < 0f ? m_Table.Length - 1 : (int)(Mathf.Clamp01(t) * (m_Table.Length - 1));
		for (int i = 1; i <= last; i++) Gizmos.DrawLine(m_Table[i - 1], m_Table[i]);
	}
}
