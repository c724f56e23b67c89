/*
 * Holds a car's settings and runtime state as public fields, with no methods of its own: the
 * chosen car and a table of per-car properties, speed, acceleration and turning limits, direction
 * vectors, dust, collision points, current track data, collider and lights.
 */
using UnityEngine;

[System.Serializable]
public class fakeCar : MonoBehaviour
{
    public bool aiCar;
    public bool trafficCar;

    //CURRENT CAR
    public CARS selectedCar;

    //CARS PROPERTIES
    public CARPROPERTIES[] carsProperties = new CARPROPERTIES[13];

    //CAR PROPERTIES
    public float topSpeed = 100;
    public float minSpeed = 10;
    public float accelTime = 1;
    public float decelTime = 1;
    public float topTurnSpeed = 100;
    public float grip = 1;
    public float correction = 1;

    //DIRECTION AND VELOCITY VECTOR
    public Vector3 realDirection = Vector3.forward;
    /// <summary>
    /// Both direction vectors start as Vector3.forward.
    /// </summary>
    public Vector3 desiredDirection = Vector3.forward;
    public float currentSpeed;
    public float currentTurnSpeed;

    //DUST
    public ParticleSystem dust;
    public int dustAngle = 5;

    //COLLISION POINTS
    public Transform[] collisionPoints;

    //CURRENT TRACK
    public GameObject currentTrack;
    public RoadBlock currentRoadBlock;
    public Transform[] currentTrackPoints;
    public LayerMask roadLayerMask;
    public bool collisionNow;
    public bool increasingSpeed;

    public BoxCollider carCollider;

    //CURRENT CAR

    public GameObject currentCar;
    public Light carLights;
}
