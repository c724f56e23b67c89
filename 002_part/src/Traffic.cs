/*
 * Moves a traffic car along a spline by advancing a path fraction that stays between 0 and 1, and
 * respawns the car when it leaves that range or falls too far from the player. Start and Update
 * turn the component off unless carSystem.trafficCar is set, and Update hides the object once
 * rg.mm.endingDone is true. ResetCar picks a spawn fraction and retries until the car's collider
 * overlaps no car in localTraffic. CheckDistance runs on a timer only after Main is called.
 */
using System;
using UnityEngine;

[Serializable]
public class Traffic : MonoBehaviour
{
	public double currentPathPercent;
	public int direction = 1; //for default traffic cars, 1 = forwards, -1 = backwards
	
	[HideInInspector] public RoadGenerator rg;
	float distanceCheckFrequency = 0.5f;
	[HideInInspector] public int roadLength;
	public car carSystem;
    public Traffic[] localTraffic;

    public float lookatpoint;
	public float speed = 1;
	public float maxSpeed = 1;
	public float tutorialStartPosition;

	bool goTraffic;
	public LTSpline spline;
	Vector3 lookDirection;

	public bool spawned = true;
	public int fakeUpdateCounter;
	[NonSerialized] static int counter;
    [NonSerialized] static int updatesToSkip = 2; 
    
	public virtual void Start(){
        if (!carSystem.trafficCar)
        {
            CancelInvoke();
            enabled = false;
        } else {
            carSystem.rg = rg;
            if (spawned) ResetCar();
            lookatpoint = (float)(currentPathPercent + 0.0005f * direction);
        }
    }
	public virtual void Update(){
        if (rg != null && rg.mm != null && rg.mm.endingDone && spawned)
        {
            StopTraffic();
        } else if (!carSystem.trafficCar)
        {
            CancelInvoke();
            enabled = false;
        } else {
            if(Mathf.Abs((maxSpeed - speed)) < 0.0001f){ speed = maxSpeed; } else { speed = Mathf.Lerp(speed,maxSpeed,0.01f); }
            int pointCount = spline.pts.Length;
            // Dividing by the point count makes speed mean spline points per second; for example,
            // speed 2, deltaTime 0.02 and 100 points give 0.0004 per frame, which is negative when
            // direction is -1.
            float pathIncrement = speed * Time.deltaTime*direction / pointCount;
            currentPathPercent += pathIncrement;
            if(currentPathPercent < 0 || currentPathPercent > 1)
            {
                ResetCar();
            } else {
                float diff = (float)(rg.playerCar.currentPathPercentRight - currentPathPercent);
                // Near the player's fraction, every other frame (updatesToSkip is 2) skips the
                // spline placement and only translates the car.
                if(fakeUpdateCounter != 0 && Mathf.Abs(diff) < 0.015f)
                {
                    // Multiplying by pointCount undoes the earlier division, so the car moves
                    // speed times deltaTime along its current facing.
                    transform.Translate(Vector3.forward * Mathf.Abs(pathIncrement) * pointCount); //raw move
                } else {
                    lookatpoint = (float)(currentPathPercent + 0.0005f * direction);
                    // An aim point past either end of the spline falls back to 0.
                    if (lookatpoint > 1 || lookatpoint < 0) lookatpoint = 0;
                    spline.place(transform, (float)currentPathPercent);
                    transform.LookAt(spline.point(lookatpoint));
                }
                fakeUpdateCounter = (fakeUpdateCounter + 1) % updatesToSkip;
            }

        }
    }
    public virtual void StopTraffic()
    {
        gameObject.SetActive(false);
    }
	public virtual void OnDrawGizmosSelected() {
		spline.drawGizmo(Color.cyan);
	}
	public virtual void CheckDistance(){		
		// The check only runs when the player is on the same road as this car; onBranch being true
		// matches a car whose roadLength equals the secondary road length.
		if(rg.playerCar.onBranch == (roadLength == rg.secondary_road_length)){
			if(spawned){
				float playerOffset = rg.GetTrafficPosition(true, roadLength);
                // Scaling by primary length over own length keeps the window the same distance on
                // either road; for example, primary 1000 and roadLength 500 give 0.18 below and
                // 0.22 above playerOffset.
                float lowRange = 0.09f * rg.primary_road_length / roadLength; //proportional distances
                float highRange = 0.11f * rg.primary_road_length / roadLength; //for transfer between roads
                if (currentPathPercent < playerOffset - lowRange ||
                    currentPathPercent > playerOffset + highRange)
                    ResetCar();
			}
		}
	}
	public virtual void TransferCar(){
		currentPathPercent = -0.05f+rg.GetTrafficPosition(true, roadLength);
	}
    public virtual void ResetCar(){
        carSystem.CarSetup();

        int tries = 150;
        int i = 0;
		while(i<tries)
		{
            i++;
			if(tutorialStartPosition != 0)
            {
                currentPathPercent = tutorialStartPosition;
            } else {
                currentPathPercent = rg.GetTrafficPosition( false, roadLength);
            }
            spline.place(transform, (float)currentPathPercent,lookDirection);
			transform.LookAt(spline.point(lookatpoint));
            bool clear = true;
            // The scan stops at the first null entry, so only the entries before it are compared.
            for (int n = 0; n < localTraffic.Length; n++)
            {
                BoxCollider ownCollider = carSystem.carCollider;
                BoxCollider otherCollider;
                if (localTraffic[n] != null)
                {
                    otherCollider = localTraffic[n].carSystem.carCollider;
                } else
                {
                    break;
                }
                if (ownCollider != null && otherCollider != null)
                {
                    // ownCollider != otherCollider stops the car from blocking itself.
                    if (ownCollider.bounds.Intersects(otherCollider.bounds) && ownCollider != otherCollider) clear = false;
                } else
                {
                    Debug.LogError("Car is missing a collider");
                }
            }
            // Setting i to tries ends the loop; if no clear spot is found in 150 tries, the car
            // keeps the last position it tried.
            if (clear)
            {
                i = tries;
            }
		}
        
    }
    public virtual void ResetPosition(){
		// Only a tutorial car is moved back; otherwise the fraction is left unchanged.
		if(tutorialStartPosition != 0)
        {
            currentPathPercent = tutorialStartPosition;
        }
    }
	public virtual void Main(){
		// The first check runs after distanceCheckFrequency seconds, and later checks repeat at
		// that same interval.
		InvokeRepeating("CheckDistance", distanceCheckFrequency,distanceCheckFrequency);
	}
}
