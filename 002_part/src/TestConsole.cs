/*
 * Declares a serializable console target enum, with None as 0.
 */
using UnityEngine;

[System.Serializable]
public enum TestConsole
{
	None,
	PS4,
	WiiU,
	XboxOne,
	Vita,
}; //ENUM
