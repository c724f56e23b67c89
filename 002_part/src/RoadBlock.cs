/*
 * Holds data for one block, all set in the inspector: three arrays of point transforms, rock and
 * sand renderers, foam meshes, sign texts, type flags, an index and two spline lengths. Its own
 * code does nothing with them, so any behaviour comes from code that reads these fields.
 */
using UnityEngine;

[System.Serializable]
public class RoadBlock : MonoBehaviour {
	
	public Transform[] leftPoints; 
	public Transform[] middlePoints;
	 public Transform[] rightPoints; 
	
	public Renderer rightRock;
	public Renderer leftRock;
	
	public Mesh rightFoam;
	public Mesh leftFoam;
	
	public Renderer rightSand;
	public Renderer leftSand;
	
	public TextMesh topSignText;
	public TextMesh bottomSignText;
	
	public int blockIndex;
	
	public bool isBranch = false;
	public bool isFork = false;
	public bool isStraight = false;
	public bool isStop = false;
	/// <summary>
	/// Starts as an empty string rather than null, so comparing it needs no null check.
	/// </summary>
	public string stopTopic = string.Empty;
	
	public int mPointIndex;
	
	public float rightSplineLenght;
	public float leftSplineLenght;

	public void  Main (){}
}
