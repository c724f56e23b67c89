/*
 * Latches the race result once, on the first trigger entry by a car: the player wins unless that
 * car is AI.
 */
using UnityEngine;


[System.Serializable]
public class CheckRaceEnd : MonoBehaviour {

	public bool raceFinished = false;
	public bool playerWon = false;

	
	public virtual void OnTriggerEnter(Collider other) 
	{
		if (!raceFinished)
		{
			car car = (car)other.gameObject.GetComponentInParent(typeof(car));
			if (car)
			{
				raceFinished = true;
				playerWon = !car.aiCar;
			}
		}
	}

}
