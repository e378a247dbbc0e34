/*
 * Controls an on-foot third-person character. Update reads the axes, snaps the body to the ground
 * below and sets the drag; FixedUpdate, only while grounded, pushes the body along camera-relative
 * directions, turns it and feeds the animator. Named CharStates presets supply move and turn
 * speeds, and ChangeState switches between them by id. Die and Revive play animator states, and
 * Revive also resets Character health.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using System.Collections.Generic;

public class TPSController : MonoBehaviour, IKillable
{
    #region Public Variables
    [HideInInspector]
    public float moveSpeed;
    [HideInInspector]
    public float turnSpeed;
    public float groundOffset;

    /// <summary>
    /// The ground ray starts 1 unit above the pivot, so the default length of 1 reaches exactly
    /// down to the pivot.
    /// </summary>
    public float groundCheckDistance = 1f;
    #endregion
   
    #region Private Variables
    float horizontal;
    float vertical;
    bool aiming;
    Vector3 moveVector;

    Rigidbody playerRigidbody;
    Character playerHolder;
    Animator anim;
    Camera cam;
    Transform camHolder;
    TouchPad touchPad;
    CharStates currentState;

    bool grounded;

    public List<CharStates> charStates;
    public string activeStateID;

    public State playerState;

    public enum State
    {
        idle = 0,
        moving
    }
    #endregion

    #region Singleton
    /// <summary>
    /// Set in Awake, so the most recently awakened controller wins, and it is null before any has
    /// awakened.
    /// </summary>
    public static TPSController TPS
    {
        get
        {
            return tps;
        }
    }

    static TPSController tps;

    #endregion

    #region Builtin Methods
    void Awake()
    {
        tps = this;
        anim = GetComponent<Animator>();
        playerHolder = GetComponentInParent<Character>();
        playerRigidbody = GetComponent<Rigidbody>();

        touchPad = FindObjectOfType<TouchPad>();

        cam = Camera.main;                                                          // to access main camera
        camHolder = cam.transform.root;                                             //Getting the root of the camera(this is what the camera follow, which the "touchpad" will rotate)
    }

    /// <summary>
    /// Awake has already run for this object, so playerHolder is assigned.
    /// </summary>
    void OnEnable()
    {
        playerHolder.crossHiar.gameObject.SetActive(playerHolder.aiming);
    }

    void OnDisable()
    {
    }

	void Start ()
    {
        DefaultState();
    }

    /// <summary>
    /// With an empty list, a "Normal" preset is created with move speed 9, turn speed 10 and jump
    /// power 5; otherwise the first entry in the list becomes the active preset.
    /// </summary>
    void DefaultState()
    {
        if (charStates.Count == 0)
        {
            CharStates instance = new CharStates();
            instance.stateId = "Normal";
            instance.moveSpeed = 9f;
            instance.turnSpeed = 10f;
            instance.jumpPower = 5f;

            charStates.Add(instance);

            currentState = instance;
            activeStateID = instance.stateId;


        }
        else
        {
            currentState = charStates[0];
            activeStateID = currentState.stateId;
        }
    }

    /// <summary>
    /// Returns the first preset whose id matches; with no match it returns a new, empty preset
    /// whose stateId is null, which ChangeState rejects.
    /// </summary>
    CharStates GetState(string id)
    {
        CharStates instance = new CharStates();

        for (int i = 0; i < charStates.Count; i++)
        {
            if(id == charStates[i].stateId)
            {
                instance = charStates[i];
                break;
            }
        }
        return instance;
    }

    public void ChangeState(string id)
    {
        CharStates instance = GetState(id);

        if(!string.IsNullOrEmpty(instance.stateId))
        {
            currentState = instance;
            activeStateID = currentState.stateId;
        }
    }

    void Update ()
    {
        InputHandle();
        FindGround();
        Character.Instance.crossHiar.gameObject.SetActive(aiming);

        // Sensitivity is set back to 1 every frame, and a TouchPad must exist in the scene because
        // Awake found it.
        touchPad.Xsensitivity = 1;
        touchPad.Ysensitivity = 1;
    }

    void FixedUpdate()
    {

        // With no ground under the character, no movement force is applied.
        if (grounded)
            HandleMovement();
    }

    void InputHandle()
    {
        horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
        vertical = CrossPlatformInputManager.GetAxis("Vertical");
        // aiming is forced to true every frame, so a value written by Aim lasts only until the
        // next Update, and HandleMovement takes the aiming branch.
        aiming = true;

        // The state is idle only when both axes are exactly zero.
        playerState = (horizontal == 0 && vertical == 0) ? State.idle : State.moving;
    }

    /// <summary>
    /// Flips the shared aiming flag, then switches the camera state and the speed preset to match.
    /// </summary>
    public void Aim()
    {
        playerHolder.aiming = !playerHolder.aiming;
        aiming = playerHolder.aiming;
        Character.Instance.crossHiar.gameObject.SetActive(aiming);

        HandleAiming();
    }

    void HandleMovement()
    {
        moveSpeed = currentState.moveSpeed;
        turnSpeed = currentState.turnSpeed;

        Vector3 direction = Vector3.Scale(cam.transform.up, new Vector3(1, 0, 1));         // We Want Forward direction on Y = 0 (on the grond) because we on that plane only
        // The camera's forward vector is flattened but not renormalised; the later normalisation
        // of moveVector removes the resulting change in length.
        direction = cam.transform.TransformDirection(Vector3.forward);
        direction.y = 0;                                                                    // To kepp direction on the ground coz we multiply it by vertical
        Vector3 right = cam.transform.right;
        moveVector = ((horizontal * right) + (vertical * direction));

        // VelocityChange adds moveSpeed to the velocity every step, and the grounded drag of 10
        // set in FindGround holds it back.
        playerRigidbody.AddForce(moveVector.normalized * moveSpeed, ForceMode.VelocityChange);

        // Without aiming this value is 1 while moving and 0 while idle, since normalising a zero
        // vector gives zero.
        float forward = moveVector.normalized.magnitude;
        float strafe = 0f;
        if (aiming)
        {
            // For example, moving directly toward the character's right gives strafe 1 and forward
            // 0.
            Vector3 localMove = transform.InverseTransformDirection(moveVector);
            localMove.Normalize();
            Debug.DrawRay(Vector3.zero, localMove, Color.red);
            forward = localMove.z;
            strafe = localMove.x;
            AimingRotation(direction);
        }
        else
        {
            HandleRotation();
        }



        anim.SetBool("aiming", aiming);
        anim.SetFloat("forward", forward, 0.2f, Time.deltaTime);
        anim.SetFloat("turn", strafe, 0.2f, Time.deltaTime);
        
    }

    /// <summary>
    /// The Slerp factor is turnSpeed × deltaTime; for example, 10 × 0.02 turns the character 20% of
    /// the remaining angle each physics step.
    /// </summary>
    void AimingRotation(Vector3 camForward)
    {
        Vector3 lookDir = camForward;
        lookDir.y = 0;
        Quaternion targetRot = Quaternion.LookRotation(lookDir);

        transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, turnSpeed * Time.deltaTime);

    }

    /// <summary>
    /// A preset with the id "Aiming" or "Normal" must exist in charStates, or ChangeState keeps the
    /// current one.
    /// </summary>
    void HandleAiming()
    {
        if (aiming)
        {
            CameraManager.singleton.ChangeState("CharacterAiming");
            ChangeState("Aiming");
        }
        else
        {
            CameraManager.singleton.ChangeState("CharacterNormal");
            ChangeState("Normal");
        }
    }

    void HandleRotation()
    {
        // The guard keeps the character from turning toward a movement direction while it is idle.
        if (playerState != State.moving)
            return;

        Vector3 lookDir = moveVector;
        lookDir.y = 0;
        Quaternion targetRot = Quaternion.LookRotation(lookDir);    // rotation to look where player is moving
        
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, turnSpeed * Time.deltaTime);
    }

    /// <summary>
    /// A ray cast from 1 unit above the pivot decides whether the character is grounded, and a hit
    /// snaps the height to the hit point plus groundOffset. The loop only draws debug rays and does
    /// not affect physics.
    /// </summary>
    void FindGround()
    {
        grounded = false;

        Ray ray = new Ray(transform.position + Vector3.up, -Vector3.up);
        Debug.DrawRay(transform.position + Vector3.up, -Vector3.up * groundCheckDistance, Color.red, .1f);
        RaycastHit hitinfo;

        if(Physics.Raycast(ray, out hitinfo, groundCheckDistance))
        {
            grounded = true;
            Vector3 pos = transform.position;
            pos.y = hitinfo.point.y + groundOffset;
            transform.position = pos;
        }

        // Drag is 10 on the ground and 0 in the air.
        playerRigidbody.drag = grounded ? 10 : 0;

        Vector3 rayStartPos = transform.position + (Vector3.up * 2f);

        for (int i = -1; i <=1; i++)
        {
            Vector3 lightRay = rayStartPos + (transform.right * i);
            Debug.DrawRay(lightRay, transform.forward * 4, Color.red, 0);
            lightRay += transform.forward;
            Debug.DrawRay(lightRay, -Vector3.up * 2, Color.red, 0);
        }

        anim.SetBool("onGround", grounded);
        // Attacking is allowed only while grounded.
        Character.Instance.canAttack = grounded;

        if (!grounded)
            playerRigidbody.velocity += -Vector3.up * .3f;
    }

    #endregion

    /// <summary>
    /// Acts only while the current controller type is "Humanoid"; it plays the Death state and
    /// changes nothing else.
    /// </summary>
    public void Die()
    {
        Debug.LogError("Trying to call Die - TPS");
        if (AllRef.instance.charactermanager.currenctControllerType != "Humanoid")
            return;


        Debug.LogError("Die has run - TPS");
        anim.CrossFade("Death", 0);
    }

    /// <summary>
    /// Clearing IsDead lets Health accept damage again.
    /// </summary>
    public void Revive()
    {
        anim.CrossFade("Locomotion", 0);
        Character.Instance.myHealth.CurrentHealth = Character.Instance.myHealth.StartingHealth;
        Character.Instance.myHealth.IsDead = false;
    }
}

/// <summary>
/// A named speed preset selected by ChangeState; jumpPower is not read by this controller.
/// </summary>
[System.Serializable]
public class CharStates
{
    public string stateId;
    public float moveSpeed;
    public float turnSpeed;
    public float jumpPower;

}
