/*
 * Builds a row of display cars for a car-selection screen, one per enum value whose save-map entry
 * reads "unlocked", and lets the player step through them and cycle their paint colours.
 * GenerateCars parents each car here, spaced carDistance apart along local X, and keeps
 * unlockedCars and colorsIndex in step by list position. Moving the selection slides this object
 * rather than the cars, so the chosen car lands under the parent's origin. Each Update copies the
 * chosen car's enum value and colour index into static fields that other code can read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SelectCar : MonoBehaviour {
	
	[System.NonSerialized]
	public static int selectedCar = -1;
	[System.NonSerialized]
	public static int colorIndex = 0;
	
	public bool active = false;
	/// <summary>
	/// True while ChangeSelection is sliding; both ChangeSelection and CanChangeSelection refuse a
	/// new move until it clears.
	/// </summary>
	public bool changingSelection = false;
	public float carDistance = 0.8f;
	public int currentSelection = 0;
	public float maxAnimTime = 0.5f;
	public car defaultCar;
	public List<int> colorsIndex = new List<int>();
	public List<car> unlockedCars = new List<car>();
	public float rotationSpeed = 100;

	public virtual void Awake () {
		GenerateCars();
	}
	
	/// <summary>
	/// Finds the list position whose car has the given enum value and snaps there without
	/// animating; if several match the last wins, and if none match currentSelection is kept.
	/// Example: carDistance 0.8 and a match at position 2 give X -1.6, cancelling the car's own
	/// 1.6.
	/// </summary>
	public virtual void SetSelecterCar ( int carIndex  ){
		for (int index = 0; index < unlockedCars.Count; index++) {
			if ((int) unlockedCars[index].selectedCar == carIndex) {
				currentSelection = index;
			}
		}

		transform.localPosition = new Vector3 ((-currentSelection * carDistance), transform.localPosition.y, transform.localPosition.z);
	}
	
	public virtual void SetSelectedCarIndex ( int carIndex  ){
		currentSelection = carIndex;
	}

	public virtual void GenerateCars (  ){
		currentSelection = 0;

		for (int index = unlockedCars.Count - 1; index >= 0; index--) Destroy(unlockedCars[index].gameObject); 

		unlockedCars = new List<car>();
		UnlockCars (); 
		
		// The 13 enum values are checked in order, and each value's name is its save-map key; the
		// static unlockEverything flag bypasses the check.
		for (int index = 0; index < 13; index++){
			if ( LanleLia.Save.SaveMap.GetString ( System.Enum.GetName( typeof(CARS) ,(CARS) index  ) , "locked" ) == "unlocked" || splash.unlockEverything == true) {
				car newCar = Instantiate ( defaultCar , Vector3.zero, Quaternion.identity);
				unlockedCars.Add (newCar);

				newCar.transform.parent = transform;
				// List position N sits at N * carDistance, which is why the container moves to -N
				// * carDistance.
				newCar.transform.localPosition = new Vector3 ((unlockedCars.Count - 1) * carDistance, newCar.transform.localPosition.y, newCar.transform.localPosition.z);
				newCar.transform.localEulerAngles = new Vector3 (0, -120, 0);
				newCar.trafficCar = true;
				newCar.trafficScript.spawned = false;
				newCar.trafficScript.enabled = false;
				newCar.trafficScript.CancelInvoke();
				newCar.selectingCar = true;
				newCar.enabled = false;
				
				newCar.selectedCar = (CARS) index;
				
				newCar.CarSetup();
				
				// A random start colour from this car's palette, which ChangeColor then steps
				// once; with four colours a roll of 3 wraps to 0.
				int colorIndex = Random.Range(0, newCar.carsProperties[index].carColors.Length);
				colorsIndex.Add (colorIndex);
				
				newCar.CarSetup();
				ChangeColor (newCar, colorsIndex.Count - 1);	
			}
		}
	}

	public virtual void Start (  ){}

	public virtual void UnlockCars ()
	{
		LanleLia.Save.SaveMap.SetString ("Fiat127", "unlocked");
		LanleLia.Save.SaveMap.SetString ("Citroen2cv", "unlocked");
		LanleLia.Save.SaveMap.SetString ("Datsun240z", "unlocked");
		LanleLia.Save.SaveMap.SetString ("FordCapri", "unlocked");
	}
	
	public virtual void DebugUnlockCars (  ){
		LanleLia.Save.SaveMap.SetString ("LanciaStratos", "unlocked");
		LanleLia.Save.SaveMap.SetString ("LanciaAurelia", "unlocked");
		LanleLia.Save.SaveMap.SetString ("CitroenSM", "unlocked");
		LanleLia.Save.SaveMap.SetString ("LotusEsprit", "unlocked");
		LanleLia.Save.SaveMap.SetString ("Renault4GTL", "unlocked");
		LanleLia.Save.SaveMap.SetString ("VolkswagenTransporter", "unlocked");
		LanleLia.Save.SaveMap.SetString ("InnocentiMini", "unlocked");
		LanleLia.Save.SaveMap.SetString ("PiaggioApe", "unlocked");
		LanleLia.Save.SaveMap.SetString ("Police", "unlocked");
	}
	
	public virtual void LockCars (  ){
		LanleLia.Save.SaveMap.SetString ("LanciaStratos", string.Empty);
		LanleLia.Save.SaveMap.SetString ("LanciaAurelia", string.Empty);
		LanleLia.Save.SaveMap.SetString ("CitroenSM", string.Empty);
		LanleLia.Save.SaveMap.SetString ("LotusEsprit", string.Empty);
		LanleLia.Save.SaveMap.SetString ("Renault4GTL", string.Empty);
		LanleLia.Save.SaveMap.SetString ("VolkswagenTransporter", string.Empty);
		LanleLia.Save.SaveMap.SetString ("InnocentiMini", string.Empty);
		LanleLia.Save.SaveMap.SetString ("PiaggioApe", string.Empty);
		LanleLia.Save.SaveMap.SetString ("Police", string.Empty); 
	}

	/// <summary>
	/// Both lists are indexed before any check, so at least one car must exist and currentSelection
	/// must be in range.
	/// </summary>
	public virtual void Update ()
	{
		selectedCar = (int) unlockedCars[currentSelection].selectedCar;
		colorIndex = colorsIndex[currentSelection];

		for (int index = 0; index < unlockedCars.Count; index++) {
			if (!unlockedCars[index].enabled) unlockedCars[index].enabled = true;
			// The chosen car spins at rotationSpeed degrees per second; the others turn back
			// toward their spawn yaw of -120 at the same rate.
			if (index == currentSelection) unlockedCars[index].transform.Rotate (0, Time.deltaTime * rotationSpeed, 0);
			else unlockedCars[index].transform.rotation = Quaternion.RotateTowards(unlockedCars[index].transform.rotation, Quaternion.Euler(new Vector3(0, -120, 0)), Time.deltaTime * rotationSpeed);
		}

		if (Debug.isDebugBuild || Application.isEditor) {
			if ( Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.A) ) DebugUnlockCars();
		}
	}
	
	public virtual void ChangeColor (  ){
		ChangeColor(unlockedCars[currentSelection], currentSelection);
	}
	
	/// <summary>
	/// Steps the car's colour index by one through its own palette. Example: three colours and a
	/// current index of 2 give 3, which exceeds 2, so it wraps to 0.
	/// </summary>
	public virtual void ChangeColor ( car thisCar , int  carIndex ){
		int currentColor = colorsIndex[carIndex];
		int newColor = currentColor + 1;
		if (newColor > thisCar.carsProperties[(int)thisCar.selectedCar].carColors.Length - 1) newColor = 0;
		// Every alternate material index takes the next colour; a car without any keeps its colour.
		for (int index = 0; index < thisCar.carsProperties[(int)thisCar.selectedCar].alternateMaterialIndex.Length; index++) {
			thisCar.carCollider.GetComponent<Renderer>().materials[thisCar.carsProperties[(int)thisCar.selectedCar].alternateMaterialIndex[index]].color = thisCar.carsProperties[(int)thisCar.selectedCar].carColors[newColor];
			colorsIndex[carIndex] = newColor;
		}	
	}
	
	/// <summary>
	/// True only when no slide is running and the new position stays within 0..Count-1; three cars,
	/// selection 2 and direction +1 give 3, so false.
	/// </summary>
	public virtual bool CanChangeSelection ( int  direction ){
		bool canChange;
		if (changingSelection) canChange = false;
		else {
			int newSelection = currentSelection + direction;
			if (newSelection > unlockedCars.Count - 1) {
				newSelection = unlockedCars.Count - 1;
				canChange = false;
			}
			else if (newSelection < 0) {
				newSelection = 0;
				canChange = false;
			}
			else canChange = true;
		}

		return canChange;	
	}

	public virtual IEnumerator ChangeSelection ( int  direction , GameObject  dialogue  ){
		if (changingSelection) yield break;
		
		int newSelection = currentSelection + direction;
		if (newSelection > unlockedCars.Count - 1) newSelection = unlockedCars.Count - 1;
		else if (newSelection < 0) newSelection = 0;

		changingSelection = true;
		dialogue.SetActive (false);
		
		float animTime = maxAnimTime;
		while (animTime > 0){
			animTime -= Time.deltaTime;
			// animTime / maxAnimTime falls from 1 toward 0, moving X from -currentSelection to
			// -newSelection; Mathf.Lerp clamps the last frame's overshoot, so X ends exactly on
			// the target.
			float positionX = Mathf.Lerp (-newSelection, -currentSelection, animTime / maxAnimTime) * carDistance;
			transform.localPosition = new Vector3 (positionX, transform.localPosition.y, transform.localPosition.z);
			yield return null;
		}

		// The selection changes only after the slide, so Update keeps spinning the old car while
		// the row moves.
		currentSelection = newSelection;
		changingSelection = false;
	}

	public virtual void MoveSelection ( float position  ){
		float positionX = -position * carDistance;
		transform.localPosition = new Vector3 (positionX, transform.localPosition.y, transform.localPosition.z);
	}

	public virtual void Main (){}
}
