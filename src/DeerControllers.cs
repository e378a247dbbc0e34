/*
 * Moves an animal character with a rigidbody, using a small state machine. In the normal state,
 * Update raycasts for ground, switches to onAir when none is found, and drives the animator.
 * FixedUpdate reads cross-platform input and sets velocity and rotation relative to the camera. In
 * onAir, FixedUpdate pulls the body down each step until the ray finds ground again, then resets
 * it to normal. The same loop regenerates the shared Character health. Dying marks the game as
 * lost through GameManager and LevelManager. A short-lived sphere trigger damages and knocks back
 * enemies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;


/// <summary>
/// The vualting state has no handling in either loop, so a deer in that state stands idle until
/// curState is changed elsewhere.
/// </summary>
public enum DeerState
{
    normal,
    onAir,
    vualting

}


    public class DeerControllers : MonoBehaviour, IKillable
    {
      
        public float moveSpeed;
        public float rotateSpeed;
        public CameraManager camHolder;
        public DeerStates states;
        public bool smoothMove;
    [Space]
        public DeerState curState;
        //components
        Animator anim;
        Rigidbody rigid;
        Vector3 move;

        float vertical;
        float horizontal;
        float moveAmount;
        /// <summary>
        /// Set from Time.deltaTime in both Update and FixedUpdate. Inside FixedUpdate Unity returns
        /// the fixed timestep, so rotation and health regeneration scale with physics steps.
        /// </summary>
        float delta;
        /// <summary>
        /// Counts up while airborne and is reset to zero on landing.
        /// </summary>
        float airTime;
        bool isDead;
        float x, y;
        bool fireInput;
    public float thrust = 200f;

    [SerializeField]
    void Start()
        {
            rigid = GetComponent<Rigidbody>();
            anim = GetComponent<Animator>();
        }

        private void Update()
        {
        // A dead deer skips all ground checks, input, movement and animation.
        if (isDead)
        {
            return;
        }
            delta = Time.deltaTime;

            switch(curState)
            {
                case DeerState.normal:
                    // Ground is checked here as well as in FixedUpdate, so the switch to onAir can
                    // happen between physics steps.
                    states.onGround = OnGround();
                    HandleGround();

                    HandleAnimationNormal();
                    break;
                case DeerState.onAir:
                    break;
                case DeerState.vualting:
                    
                    break;
            }
            
        }

        private void FixedUpdate()
        {
        if (isDead)
        {
            return;
        }
            delta = Time.deltaTime;

            switch (curState)
            {
                case DeerState.normal:
                    states.onGround = OnGround();
                    InputHandle();
                    DeerMovement();
                    DeerRotation();
                    ChangeInput();
                    break;
                case DeerState.onAir:
                    states.onGround = OnGround();
                    // While airborne no input is read. Only the downward pull and the landing
                    // check run until the ray finds ground.
                    HandleAirtime();
                    break;
                case DeerState.vualting:
                    break;
            }

        // Health regenerates at 2 points per second of delta and stops once it reaches
        // StartingHealth. It may overshoot by at most one step's worth.
        if (Character.Instance.myHealth.CurrentHealth < Character.Instance.myHealth.StartingHealth)
        {
            Character.Instance.myHealth.CurrentHealth += delta * 2;
        }
        
    }

        /// <summary>
        /// The ray starts 2.5 units above the pivot and is 3.3 long, so it finds ground up to 0.8
        /// below the pivot. Ground 0.5 below is hit at distance 3.0, and the deer is snapped onto
        /// the hit point. Ground 1.0 below is at 3.5, beyond reach, so this returns false.
        /// </summary>
        bool OnGround()
        {
        Vector3 origin = gameObject.transform.position;
        origin.y += 2.5f;
        Vector3 dir = -Vector3.up;
        float distance = 3.3f;
        Debug.DrawRay(origin, dir * distance, Color.red);
        Ray ray = new Ray(origin, dir);
        RaycastHit hit;

        if (Physics.Raycast(ray,out hit,distance))
        {
            transform.position = hit.point;
            return true;
        }
        return false;
        }

        void InputHandle()
        {
            vertical = CrossPlatformInputManager.GetAxis("Vertical");
            horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
        fireInput = CrossPlatformInputManager.GetButton("Fire1");
        }

        void HandleGround()
        {
            if (!states.onGround)
            {
                curState = DeerState.onAir;
            }
        }

        /// <summary>
        /// Each physics step adds 0.5 downward to velocity on top of gravity. On landing the state,
        /// moveAmount, velocity and airTime all reset, so movement restarts from rest.
        /// </summary>
        void HandleAirtime()
        {
            airTime += Time.deltaTime;
            rigid.velocity += Vector3.down * 0.5f;
            if (states.onGround)
            {
                curState = DeerState.normal;
                moveAmount = 0;
                rigid.velocity = Vector3.zero;
                airTime = 0;
            }
        }

        void ChangeInput()
        {
        }

        void DeerMovement()
        {
            // Drag is chosen from the moveAmount of the previous step, since moveAmount is
            // recomputed below. A deer that has just stopped slides one more step with zero drag,
            // and drag 4 damps it after that.
            if (moveAmount > 0.05f || !states.onGround)
            {
                rigid.drag = 0;
            }
            else
            {
                rigid.drag = 4;
            }

            // Both axes are summed and clamped. Vertical 0.6 with horizontal 0.6 gives 1.2,
            // clamped to 1, so diagonal input is not faster than straight input.
            moveAmount = Mathf.Clamp01(Mathf.Abs(vertical) + Mathf.Abs(horizontal));
            
            
            if(camHolder!=null)
            {
                // The direction is taken from the camera holder's forward and right and flattened
                // onto the ground plane. Without a camera holder the deer simply runs along its
                // own forward.
                move = camHolder.transform.forward * vertical;
                move += camHolder.transform.right * horizontal;
                move.y = 0;
            }
            else
            {
                move = transform.forward;
            }
            move = move.normalized;
            // Because move is normalized, speed comes only from moveSpeed times moveAmount. This
            // velocity replaces the previous one on every step instead of adding to it.
            rigid.velocity = move * (moveSpeed * moveAmount);
        }



        void DeerRotation()
        {
            Vector3 targetDir = move;
            targetDir.y = 0;

            // With no input the target keeps the current facing, so LookRotation never receives a
            // zero vector and the deer does not spin back.
            if (targetDir == Vector3.zero)

                targetDir = transform.forward;


            Quaternion targetRotation = Quaternion.LookRotation(targetDir);
            // Slerp closes a fraction rotateSpeed * delta of the remaining angle each step. At
            // rotateSpeed 10 and a 0.02 timestep, that is 20% per physics step.
            Quaternion newRotation = Quaternion.Slerp(transform.rotation, targetRotation, rotateSpeed * delta);
            transform.rotation = newRotation;
        }


        void HandleAnimationNormal()
        {
            // The animator's vertical parameter carries overall speed and is damped over 0.3
            // seconds. Horizontal is always driven toward 0.
            anim.SetFloat("vertical", moveAmount, 0.3f, delta);
            anim.SetFloat("horizontal", 0, 0.3f, delta);

            anim.SetBool("onAir", !states.onGround);
        }

    public void Die()
    {
        isDead = true;
        moveSpeed = 0;
        // "Loose" is the status string that LevelManager checks. OnLevelCheck still reports a win
        // instead if no objectives remain.
        GameManager.Instance.GameStatus = "Loose";
        LevelManager.Instance.OnLevelCheck();
    }

    public void Revive()
    {
        isDead = false;
        // Restores a fixed speed of 33 rather than the inspector value that Die set to zero.
        moveSpeed = 33;
    }

    public void RinoHit()
    {
        anim.Play("Hit");
        AllRef.instance.FXRino.Play();
        StartCoroutine(hitwait());
    }

    /// <summary>
    /// The sphere trigger is live for only 0.05 seconds per hit, which limits damage to enemies
    /// touched during that window.
    /// </summary>
    IEnumerator hitwait()
    {
        GetComponent<SphereCollider>().enabled = true;
        yield return new WaitForSeconds(0.05f);
        GetComponent<SphereCollider>().enabled = false;
    }
    public void OnTriggerEnter(Collider col)
    {
        if(col.tag=="Enemy")
        {
            print("taking damage"+ col.name);
            // The enemy's rigidbody mass is set to 8 before the push, so each hit moves the same
            // mass by thrust along the collider's up axis, and then 100 damage is applied.
            col.GetComponentInParent<Rigidbody>().mass = 8;
            col.GetComponentInParent<Rigidbody  >().AddForce(col.transform.up * thrust);
            col.GetComponentInParent<Health>().TakeDamage(100);
        }

    }
}


[System.Serializable]
public class DeerStates
{
    /// <summary>
    /// DeerControllers reads and writes only onGround. The other flags are not touched by the code
    /// here.
    /// </summary>
    public bool onGround;
    public bool isShooting;
    public bool isAiming;
    public bool isCrouching;
    public bool isRunning;
    public bool onOverride;
}
