/*
 * Drives one ship as either a player or an AI vessel, and both modes share the same InputHandler
 * values. In player mode, Update reads the axes and buttons, switches between camera states for
 * aiming and sailing, turns every child Cannon toward the camera's forward direction, and fires at
 * the point where a ray from the screen centre meets the Water layer. In AI mode, Update only
 * calls AIBattleShip.Tick. FixedUpdate then sets the centre of mass and applies smoothed thrust
 * and turning from the input values. Die settles objectives and game status, disables the ship's
 * behaviours and hides the object ten seconds later.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(FLoatObjectScript))]
public class BattleShip : MonoBehaviour, IKillable
{
    public enum ShipType
    { Ally, Enemy}

    #region Scripts References

    [Header("Script References")]
    private FLoatObjectScript floatObject;
    private AIBattleShip aiBattleShip;
    private Cannon[] cannons;
    private AudioSource shipAudio;
    private UnityStandardAssets.CrossPlatformInput.TouchPad touchPad;

    #endregion

    #region Variables

    [SerializeField]
    float timeBetweenAttacks = 3f;
    /// <summary>
    /// sailThreshold and steerThreshold divide Time.deltaTime to form a Lerp factor, so larger
    /// values respond more slowly; at zero the division gives infinity, Lerp clamps it to 1, and
    /// the factor jumps straight to the input.
    /// </summary>
    public float sailSpeed;
    public float sailThreshold;
    public float steerSpeed;
    public float steerThreshold;
    public bool AIShipController;
    [HideInInspector]
    public InputHandler input = new InputHandler();
    [HideInInspector]
    public float timer;
    public ParticleSystem sailEffect;
    /// <summary>
    /// The offset is added in world axes to the ship's position, so it does not turn with the
    /// ship's rotation.
    /// </summary>
    public Vector3 COM;

    #endregion

    #region Private Variables

    float movementFactor;
    float steerFactor;
    bool canFire;
    Transform m_com;
    public ShipType Type;

    #endregion


    #region BuiltIn Methods

    private void Awake()
    {
        floatObject = GetComponent<FLoatObjectScript>();
        cannons = GetComponentsInChildren<Cannon>();
        shipAudio = GetComponent<AudioSource>();

    }

    /// <summary>
    /// aiBattleShip is fetched only here, so AIShipController must already be true at Start for
    /// Update's Tick call to have a target.
    /// </summary>
    void Start()
    {

        if (AIShipController)
        {
            aiBattleShip = GetComponent<AIBattleShip>();
        }
    }

    void Update()
    {
        HandleAudio();

        // Player input is read before aiming and attacking so that both of them see this frame's
        // button presses.
        if (AIShipController)
        {
            aiBattleShip.Tick();
        }
        else
        {
            HandleInput();
            HandleAiming();
            HandleAttacking();
        }
    }

    void FixedUpdate()
    {
        // The centre of mass is updated before thrust and steering so that this step's force uses
        // it.
        Balance();
        Movement();
        Steer();
    }

    #endregion

    #region Core Methods

    /// <summary>
    /// Fire2 is a toggle, so one press enters aiming and the next press leaves it. Fire1 is true
    /// only on the frame of the press. Both names are recorded in InputManager for the key
    /// tutorial.
    /// </summary>
    private void HandleInput()
    {
        input.vertical = CrossPlatformInputManager.GetAxis("Vertical");
        input.horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
        if (CrossPlatformInputManager.GetButtonDown("Fire2"))
        {
            input.aiming = !input.aiming;
            InputManager.Instance.currentInput = "Fire2";
        }
        input.fire = CrossPlatformInputManager.GetButtonDown("Fire1");
        if (input.fire)
            InputManager.Instance.currentInput = "Fire1";
    }

    private void Balance()
    {
        // The child COM transform is created on the first physics step and reused after that.
        if (!m_com)
        {
            m_com = new GameObject("COM").transform;
            m_com.parent = transform;
        }
        m_com.position = COM + transform.position;

        // centerOfMass is local to the rigidbody, so the child's local position is assigned.
        floatObject.objectRigidBody.centerOfMass = m_com.localPosition;


    }

    /// <summary>
    /// Runs every frame, so the camera state, the controller flag and the button visibility are
    /// written again on each call, not only when aiming changes.
    /// </summary>
    private void HandleAiming()
    {
        if (input.aiming)
        {
            CameraManager.singleton.ChangeState("ShipAiming");
            Character.Instance.transformToShipBTN2.SetActive(false);
            AllRef.instance.CameraManagerObj.GetComponent<CameraManager>().isController = false;

        }
        else
        {
            CameraManager.singleton.ChangeState("Ship");
            AllRef.instance.CameraManagerObj.GetComponent<CameraManager>().isController = true;
            Character.Instance.transformToShipBTN2.SetActive(true);

        }

        if ((cannons != null) && (input.aiming))
        {
            for (int i = 0; i < cannons.Length; i++)
            {
                // The multiplier 100 does not change the result, because LookRotation uses only
                // the direction of the vector.
                cannons[i].transform.rotation = Quaternion.LookRotation(CameraManager.singleton.transform.forward * 100);    // rotation to look where player is aiming
            }
        }

        Character.Instance.crossHiar.gameObject.SetActive(input.aiming);
    }

    /// <summary>
    /// The timer keeps counting even while not aiming. Once it reaches timeBetweenAttacks (3 s by
    /// default) and aiming is on, Fire runs every frame, but the cannons shoot only on a frame when
    /// Fire1 is pressed, and that shot resets the timer.
    /// </summary>
    public void HandleAttacking()
    {
        timer += Time.deltaTime;
        canFire = timer >= timeBetweenAttacks;
        if ((!canFire) || (!input.aiming))
            return;

        Fire();
    }
    public void Fire()
    {
        Vector3 position;
        // Integer division picks the screen centre, for example (960, 540) on a 1920×1080 screen.
        Vector3 aimPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);

        Ray camRay = Camera.main.ScreenPointToRay(aimPosition);
        RaycastHit gunOffset;

        position = Vector3.zero;

        // Only the Water layer is hit, within 600 units; a miss falls back to a point 600 units
        // ahead of the camera.
        if (Physics.Raycast(camRay, out gunOffset, 600, LayerMask.GetMask("Water")))
        {
            position = gunOffset.point;
        }
        else
        {
            position = Camera.main.transform.position + Camera.main.transform.forward * 600.0f;
        }
        if ((input.fire) && (cannons != null))
        {
            foreach (Cannon cannon in cannons)
            {
                cannon.Fire(position);
            }

            timer = 0f;
        }
    }

    /// <summary>
    /// Uses the same cooldown as the player path but takes its target directly. It still requires
    /// input.aiming and input.fire to be true, so the caller must set those flags.
    /// </summary>
    public void AIAttacking(Vector3 position)
    {

        timer += Time.deltaTime;
        canFire = timer >= timeBetweenAttacks;
        if ((!canFire) || (!input.aiming))
            return;

        if ((input.fire) && (cannons != null))
        {
            foreach (Cannon cannon in cannons)
            {
                cannon.Fire(position);
            }

            timer = 0f;
        }
    }

    /// <summary>
    /// The Lerp moves the factor toward the vertical axis. For example, with a 0.02 s physics step
    /// and sailThreshold 1, it closes 2% of the gap each step. VelocityChange then adds factor ×
    /// sailSpeed to the velocity every physics step.
    /// </summary>
    private void Movement()
    {
        movementFactor = Mathf.Lerp(movementFactor, input.vertical, Time.deltaTime / sailThreshold);
        floatObject.objectRigidBody.AddForce(transform.forward * movementFactor * sailSpeed, ForceMode.VelocityChange);
    }

    private void Steer()
    {
        // This is the absolute bow-wise component of the unit velocity, in the range 0 to 1. A
        // ship at rest or drifting sideways gets 0, so it cannot turn.
        float currentSpeed = Mathf.Abs(transform.InverseTransformDirection(floatObject.objectRigidBody.velocity.normalized).z);
        steerFactor = Mathf.Lerp(steerFactor, input.horizontal * currentSpeed, Time.deltaTime / steerThreshold);

        // Rotation is applied to the transform directly rather than through rigidbody torque.
        transform.Rotate(0, steerFactor * steerSpeed, 0);
    }

    public void Die()
    {
        Debug.LogError("Trying to call Die - BattleShip");
        // An enemy ship always gets past this guard; any other ship dies only while the current
        // controller type is "Ship".
        if (AllRef.instance.charactermanager.currenctControllerType != "Ship" && Type != ShipType.Enemy)
            return;

        Debug.LogError("Die has run - BattleShip");
        if (AIShipController)
        {
            // Only enemy AI ships raise EnemyKilled (counted by DestroyEnemyShip) and reduce the
            // level's objective count.
            if (Type == ShipType.Enemy)
            {
                AllRef.instance.EnemyHealthSlider.gameObject.SetActive(false);
                print("Enemy Ship Killed");

            GetComponent<bl_MiniMapItem>().DestroyItem(false);
                EventManager.TriggerEvent("EnemyKilled");
                LevelManager.Instance.Objectives--;
                LevelManager.Instance.OnLevelCheck();
            }
            else
            {
                print("Player Ship Killed");
            }
        }
        floatObject.objectRigidBody.drag = 80;
        Behaviour[] comps = GetComponents<Behaviour>();
        Vector3 pos = transform.position;
        // The death effect is placed at height zero beneath the ship.
        pos.y = 0f;

        // The coroutine is started before this component is disabled below; disabling a
        // MonoBehaviour does not stop its coroutines, so the delayed hide still happens.
        StartCoroutine(DestroyingShip());

        SoundManager.Instance.PlayEffect(SoundManager.Instance.death);
        EffectsManager.Instance.PlayEffect(ref EffectsManager.Instance.deathEffect, pos);
        for (int i = 0; i < comps.Length; i++)
            comps[i].enabled = false;

        // The loss of an allied ship ends the level with the status "Loose".
        if (Type == ShipType.Ally)
        {
            GameManager.Instance.GameStatus = "Loose";
            LevelManager.Instance.OnLevelCheck();
        }
        transform.parent = null;

        Debug.LogError("Die has run  Completed - BattleShip");

    }

    IEnumerator DestroyingShip()
    {
        // Uses scaled time, so a paused timescale delays the hide.
        yield return new WaitForSeconds(10);
        gameObject.SetActive(false);
    }

    void HandleAudio()
    {
        if (shipAudio == null)
            return;

        var maxPitch = 2f;

        // Pitch follows the raw vertical axis: 1 gives pitch 2, 0 gives pitch 1, and -1 gives
        // pitch 0.
        shipAudio.pitch = 1f + input.vertical * (maxPitch - 1f);

    }

    #endregion

    #region Getter & Setter

    /// <summary>
    /// Has no effect.
    /// </summary>
    public void Revive()
    {

    }

    #endregion
}
