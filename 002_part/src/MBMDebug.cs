/*
 * In debug builds only, creates the manager object and the Wheelspedia pair from prefabs when no
 * object with those names exists. A new manager triggers a coroutine that loads the save data and
 * then the game parameters.
 */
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
		if (Debug.isDebugBuild) 
		{
			// The clone is renamed to this exact name, so a later Awake finds it and makes no
			// second copy.
			if (GameObject.Find ("LanleLiaManager") == null) 
			{
				newMBM = Instantiate (MBM, Vector3.zero, Quaternion.identity);
				newMBM.name = "LanleLiaManager";
				StartCoroutine (DebugLoad ());
			}
			
			// Only the Wheelspedia name is checked, and the popup is created along with it.
			if (GameObject.Find ("Wheelspedia") == null) {
				GameObject popup = Instantiate (whelspediaPopup, Vector3.zero, Quaternion.identity);
				popup.name = "WheelspediaPopup";
				
				GameObject wheelspedia = Instantiate (whelspedia, Vector3.zero, Quaternion.identity);
				wheelspedia.name = "Wheelspedia";
			}
		}
	}
	
	public virtual System.Collections.IEnumerator DebugLoad()
	{
		// Waiting one frame lets the new manager's Start run before Load is called.
		yield return null;
		newMBM.GetComponent <LanleLia.Save.SaveManager> ().Load ();
		GameClass.LoadParameters ();
	}
}
