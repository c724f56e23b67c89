/*
 * Declares the serializable starting points, from the intro through the Siena variants.
 */
using UnityEngine;

[System.Serializable]
public enum StartFrom
{
	Intro = 0,
	Roma,
	Civitavecchia,
	Bracciano,
	Piombino, 
	SienaAngelo,
	SienaOlga
};
