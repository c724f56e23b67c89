/*
 * Stores a map position and scale as Inspector-editable component data.
 */
using UnityEngine;

[System.Serializable]
public class MenuBackgroundPosition : MonoBehaviour 
{
	public Vector3 Map_Pos;
	public Vector3 Map_Scale;
}
