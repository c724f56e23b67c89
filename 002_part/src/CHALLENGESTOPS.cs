/*
 * Serializable wrapper around one array of GameObjects, which Unity can show and edit in the
 * inspector.
 */
using UnityEngine;

[System.Serializable]
public class CHALLENGESTOPS {
	
	public GameObject[] stops; 	

}
