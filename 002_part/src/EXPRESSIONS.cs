/*
 * Serializable pair of an expression name and the sprite shown for it.
 */
using UnityEngine;

[System.Serializable]
public class EXPRESSIONS
{
	public string expressionName;

	public Sprite expressionTexture;
}
