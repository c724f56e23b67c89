/*
 * Serializable data holders, one class per numbered challenge, holding the scene references,
 * limits and run-time flags each challenge needs. Unity serializes their public fields, so a
 * component holding them can set them in the Inspector, and the two HideInInspector fields stay
 * serialized but hidden there. The classes share no state or methods; CHALLENGE1 and CHALLENGE6
 * carry no fields.
 */
using UnityEngine;

[System.Serializable]
public class CHALLENGE1 {
}

[System.Serializable]
public class CHALLENGE2 {
	public int maxCollisions;
}

[System.Serializable]
public class CHALLENGE3 {
	public car rival;
}

[System.Serializable]
public class CHALLENGE4 {
	/// <summary>
	/// Hidden from the Inspector, so it keeps the 0 default unless code assigns it.
	/// </summary>
	[HideInInspector] public float maxTime = 0.0f;
	/// <summary>
	/// Starts at zero and is visible in the Inspector, unlike maxTime above.
	/// </summary>
	public float elapsedTime = 0.0f;
}

[System.Serializable]
public class CHALLENGE5 {
	public Traffic terrorist;
	/// <summary>
	/// Defaults to false.
	/// </summary>
	public bool terroristLost=false;
	public int maxIndexDistance;
	public int maxDistanceAbs;
	public Color carColor;
}

[System.Serializable]
public class CHALLENGE6 {
}

[System.Serializable]
public class CHALLENGE7 {
	public car police;
	/// <summary>
	/// Both flags default to false.
	/// </summary>
	public bool arrested=false;
	public bool arrestDone=false;
	public FMODUnity.StudioEventEmitter sirenSound;
}

[System.Serializable]
public class CHALLENGE8 {
	public car[] racers;
	public GameObject raceEnd;
	public CheckRaceEnd checkRaceEnd;
	public GameObject raceStart;
	/// <summary>
	/// Starts at 4.
	/// </summary>
	public int currentPosition=4;
	public GameObject[] raceLights;
	public FMODUnity.StudioEventEmitter lightsSound;
	public FMODUnity.StudioEventEmitter startSound;
}

[System.Serializable]
public class CHALLENGE9 {
	/// <summary>
	/// Hidden from the Inspector, so it can't be assigned there.
	/// </summary>
	[HideInInspector] public RoadBlock hospitalStop;
	public Color carColor;
}
