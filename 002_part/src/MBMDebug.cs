using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MBMDebug : MonoBehaviour 
{
	public GameObject MBM;
	public GameObject whelspedia;
	public GameObject whelspediaPopup;
	
	GameObject newMBM;
	
	public virtual void Awake()
	{
		// Only in development builds; release builds rely on the managers already existing in the
		// scene.
		if (Debug.isDebugBuild) 
		{
			// The manager is found by name, so renaming it here would make every later scene spawn
			// a duplicate.
			if (GameObject.Find ("LanleLiaManager") == null) 
			{
				newMBM = Instantiate (MBM, Vector3.zero, Quaternion.identity) as GameObject;
				newMBM.name = "LanleLiaManager";
				StartCoroutine (DebugLoad ());
			}
			
			// Popup and main window are created together, keyed only on the main object's name.
			if (GameObject.Find ("Wheelspedia") == null) {
				GameObject WPop = Instantiate (whelspediaPopup, Vector3.zero, Quaternion.identity) as GameObject;
				WPop.name = "WheelspediaPopup";
				
				GameObject W = Instantiate (whelspedia, Vector3.zero, Quaternion.identity) as GameObject;
				W.name = "Wheelspedia";
			}
		}
	}
	
	public virtual System.Collections.IEnumerator DebugLoad()
	{
		// Waits one frame so the new manager's own Awake and Start run before loading into it.
		yield return null;
		newMBM.GetComponent <LanleLia.Save.SaveManager> ().Load ();
		GameClass.LoadParameters ();
	}
}
