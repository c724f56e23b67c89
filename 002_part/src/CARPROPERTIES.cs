/*
 * Holds one car's tuning values, body, collider, colours, wheel transforms and sound type as a
 * serializable record. The constructor gives default speed, acceleration, turning and grip values
 * that the inspector can change.
 */
using System;
using UnityEngine;

[Serializable]
public class CARPROPERTIES
{
	public string elementName;

	public CARS carName;

	public float rarity;

	public GameObject carBody;

	public float topSpeed;

	public float minSpeed;

	public float accelTime;

	public float decelTime;

	public float topTurnSpeed;

	public float grip;

	public float correction;

	public BoxCollider carCollider;

	public Color[] carColors;

	/// <summary>
	/// Still serialized, but hidden from editing in the inspector.
	/// </summary>
	[HideInInspector]
	public Renderer carBodyRenderer;

	public int[] alternateMaterialIndex;

	public Transform[] frontWheels;

	public CarSoundType carSoundType;

	public CARPROPERTIES()
	{
		topSpeed = 4f;
		minSpeed = 2f;
		accelTime = 5f;
		decelTime = 2.5f;
		topTurnSpeed = 120f;
		grip = 0.15f;
		correction = 0.06f;
		// Starts as an empty array, not null.
		alternateMaterialIndex = new int[0];
	}
}
