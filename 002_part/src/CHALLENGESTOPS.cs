using UnityEngine;
#pragma warning disable 219 // CS0219: variable is assigned but its value is never used

// NEW [SERIALIZABLE CLASS]
[System.Serializable]
public class CHALLENGESTOPS {
	
	public GameObject[] stops; 	

}
