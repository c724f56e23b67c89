/*
 * Serializable pairing of one character with its named portrait sprites.
 */
using UnityEngine;

[System.Serializable]
public class CHARACTERSEXPRESSIONS
{
	public CHARACTERS character;

	public EXPRESSIONS[] expressions;
}
