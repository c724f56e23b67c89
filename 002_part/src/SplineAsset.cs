using UnityEngine;

/// <summary>
/// A lane spline kept as an asset; RoadGenerator.CreateSpline reuses it when it has points and
/// overwriteSpline is off.
/// </summary>
public class SplineAsset : ScriptableObject
{
	public LTSpline spline;
}
