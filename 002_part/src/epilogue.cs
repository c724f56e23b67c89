/*
 * Serializable holder for an array of background textures.
 */
using UnityEngine;
[System.Serializable]
public class epilogue {
	public Texture2D[] backgrounds;
}
