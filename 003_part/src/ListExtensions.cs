using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
	/// <summary>
	/// Shuffles in place (Fisher-Yates) with the engine's seeded random generator, so seeded runs
	/// repeat.
	/// </summary>
	public static void Shuffle<T>(this List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}
