using System;
using UnityEngine;
using UnityEngine.UI;

public class MyBikeCam : MonoBehaviour {
    public Transform target;			// The target the camera follows
						    
    public float smooth = 0.3f;			// How "warped" the camera movement feels when following the target. 
						    
    float yVelocity = 0.0f;				// Current velocity of vertical movement
    float xVelocity = 0.0f;				// Current velocity of horizontal movement

    public float distance = 5.0f;		// How far from the target the camera is
    public float height = 1.0f;			// How "high" off the ground the camera is. (Should be - positive if the ground is lower, negative if the ground is higher)
    public float Angle = 20f;			// The "angle" of the camera on the X axis
						    
    public LayerMask lineOfSightMask = 0;	// What layers the camera can pass through.
						    
    float thisAngle = -150.0f;			// Stores the angle of the X axis (? May be useless)

    [Serializable]
    public class BikeUIClass{				// Info on the UI
	public Image tachometerNeedle;		// The image of the tachometer's needle
	public Image barShiftGUI;			// The bar that tells the player when to change gears
	public Text speedText;				// Text of the speed
	public Text GearText;				// Text of the gear
    }

    [HideInInspector]
    public int Switch;					// For future use

    int gearst = -2;
    private float restTime = 0f;		// The amount of time until the player can rest the bike again
    Rigidbody myRigidbody;

    public void RestBike()
    {
	if(restTime == 0){
	    // Force is applied once, not per frame, so its size must be large enough to lift the bike
	    // in a single step.
	    myRigidbody.AddForce(Vector3.up * 500000f);		// Launches the bike up
	    // Keeps only the yaw, zeroing pitch and roll, so the bike faces the same way but stands
	    // upright.
	    myRigidbody.MoveRotation(Quaternion.Euler(0f, transform.eulerAngles.y, 0f));	// Rotates the bike back to its firing angle without rolling it
	    // RestBike only acts when restTime is exactly zero; Update's MoveTowards lands on zero
	    // exactly, ending the cooldown.
	    restTime = 2f;		// Cool down at 2 seconds. Change this as you need to.
	}
    }

    void Start(){
    }

    // Update is called once per frame
    void Update () {
	if(!target){								// Return if there is no target (duh?)
	    return;
	}

	// Read every frame so a swapped target is picked up; RestBike relies on this having run at
	// least once.
	myRigidbody = target.GetComponent<Rigidbody>();				// Locks onto the target's rigidbody
	
	if(Input.GetKeyDown (KeyCode.G)){					// When the player presses the g key,
	    RestBike();								// Call the RestBike function
	}

	if(Input.GetKeyDown (KeyCode.R)){					// When the player presses the r key,
	    // Reloads the current scene by index and discards all level state.
	    Application.LoadLevel(Application.loadedLevel);			// Refreshes the current level
	}

	if(restTime != 0f){							// If restTime is not equel to 0,
	    restTime = Mathf.MoveTowards(restTime, 0, Time.deltaTime);	// Count down restTime in time with Time.deltaTime
	}

	// Camera Positioning
	if(Switch == 0){							// If the camera is facing the same direction as the target,
	    // xAngle is computed but unused; the camera pitch below is fixed at Angle.
	    float xAngle = Mathf.SmoothDampAngle(transform.eulerAngles.x, target.eulerAngles.x + Angle, ref xVelocity, smooth);	// Reorients the camera so that the camera always follows at the same distance
	    float yAngle = Mathf.SmoothDampAngle(transform.eulerAngles.y, target.eulerAngles.y, ref yVelocity, smooth);			// " "
	    transform.eulerAngles = new Vector3(Angle,yAngle,0f);	// ^
	    Vector3 direction = transform.rotation * -Vector3.forward;	// ^
	    // Raycasts backward from the pivot, so walls on the mask pull the camera closer instead of
	    // letting it clip through.
	    float targetDistance = AdjustLineOfSight(target.position + new Vector3(0f, height, 0f), direction);	// ^

	    // positionning
	    transform.position = target.position 
		+ new Vector3(0f, height, 0f) 
		+ direction * targetDistance;					// Sets the position of the camera
	}
    }

    float AdjustLineOfSight(Vector3 target, Vector3 direction){
	RaycastHit hit;
	
	// Returns the hit distance when geometry lies within distance, otherwise the full distance.
	if (Physics.Raycast(target, direction, out hit, distance, lineOfSightMask.value)){
	    return hit.distance;
	}else{
	    return distance;
	}
    }
}
