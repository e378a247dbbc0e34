/*
 * Enemy AI that patrols NavMesh waypoints, chases the current player controller once it comes
 * within StartChaseDistance, and attacks inside AttackRange. FixedUpdate moves AIState from Idle
 * to Run, from Run to Chase, and from Chase to Attack or back to Run, then calls FindState, which
 * carries out each state's movement. Range enemies fire through the GunScript on the same object.
 * Weapon triggers lower health, and at zero Die lowers LevelManager's objective count and disables
 * the agent, the gun and this component.
 */
using UnityEngine;
using UnityEngine.AI;

public class Patrol : MonoBehaviour,IKillable
{
    public enum EnemyType
    {
        Melee,
        Range
    };

    public enum State
    {

        Idle,
        walk,
        Run,
        Attack,
        Die,
        Chase,
        Retrieve
    }

    public bool isHelicoptor = false;
    public bool isFlying = false; 
    public GameObject Smoke;
   

    public Transform[] points;

    /// <summary>
    /// Index of the waypoint to head for next; GotoNextPoint sends the agent there and then
    /// advances it cyclically.
    /// </summary>
    public int destPoint = 0;

    public float walkspeed = 2.5f;
    public float runspeed = 4.5f;
   
    private NavMeshAgent agent;

    /// <summary>
    /// Chase starts inside StartChaseDistance and ends beyond LoseDistance; a gap between the two
    /// keeps the state from flipping on every physics step.
    /// </summary>
    public float StartChaseDistance;

    public float LoseDistance;

    public float AttackRange;

    public int health = 100;


    public EnemyType enemytype;
    public State AIState = State.Idle;

    Animator anim;
    bool isDead = false; 
    
    public Color RayColor = Color.white;

    void Start()
	{
		agent = GetComponent<NavMeshAgent>();
        anim = GetComponent<Animator>();

        // With auto-braking off, the agent does not slow down as it nears a waypoint, so the
        // patrol legs follow on without stopping.
        agent.autoBraking = false;

		agent.speed = walkspeed;
    
	}

   public void Revive()
    {
        
    }

    void GotoNextPoint()
	{
		// With no waypoints the agent keeps whatever destination it already has.
		if (points.Length == 0)
			return;

		agent.destination = points[destPoint].position;

		// Wraps around: with three points the index runs 0, 1, 2, 0.
		destPoint = (destPoint + 1) % points.Length;
	}

    void FixedUpdate()
    {
        if(!isDead && AllRef.instance.PlayerMain != null)
        {


            if (AIState == State.Idle)
            {

                // Idle lasts a single step; the enemy switches straight to Run, which serves as
                // the patrol state.
                AIState = State.Run;

            }
            else if (AIState == State.Run)
            {

                if (Vector3.Distance(transform.position, AllRef.instance.charactermanager.currentController.transform.position) < StartChaseDistance)
                {

                    AIState = State.Chase;

                    // The stopping distance doubles as the attack trigger, since Chase switches to
                    // Attack once the target is closer than it.
                    agent.stoppingDistance = AttackRange;
                    agent.speed = runspeed;

                }
            }


            if (AIState == State.Chase)
            {

                if (Vector3.Distance(transform.position, AllRef.instance.charactermanager.currentController.transform.position) > LoseDistance)
                {

                    // Clearing the stopping distance lets the agent reach waypoints again once it
                    // returns to patrolling.
                    agent.stoppingDistance = 0;

                    GotoNextPoint();

                    AIState = State.Run;
                }
                else if (Vector3.Distance(transform.position, AllRef.instance.charactermanager.currentController.transform.position) < agent.stoppingDistance && !AllRef.instance.PlayerHealth.IsDead)
                {
                    AIState = State.Attack;
                    anim.SetBool("Walk", false);
                    anim.SetBool("Run", false);
                    anim.SetBool("Shoot", true);

                    // The very large drag holds the rigidbody in place while shooting; it drops
                    // back to 0.05 when the chase resumes.
                    GetComponent<Rigidbody>().drag = 50000f;
                    GetComponent<NavMeshAgent>().isStopped = true;


                    anim.SetBool("Run", false);

                    print("Heyyyyyaaaahhhhhhh Fire In the HOLE");
                }

            }
            else if (AIState == State.Attack)
            {
                if (Vector3.Distance(transform.position, AllRef.instance.charactermanager.currentController.transform.position) < AttackRange)
                {
                    if(enemytype == EnemyType.Melee)
                    {
                        MeleeAttacks();
                    }
                    else
                    {
                            // Range enemies fire only while the animator's base layer is in the
                            // Shoot state, so no shot is fired during the transition into it.
                            if (anim.GetCurrentAnimatorStateInfo(0).IsName("Shoot"))
                            {
                                RangeAttacks();
                            }
                    }
                }
                else if (Vector3.Distance(transform.position, AllRef.instance.charactermanager.currentController.transform.position) > AttackRange + 1f)
                {
                    AIState = State.Chase;
                    anim.SetBool("Shoot", false);
                    anim.SetBool("Run", true);
                    GetComponent<Rigidbody>().drag = 0.05f;
                    GetComponent<NavMeshAgent>().isStopped = false;

                    Chase();
                }
            }



            // Runs after the transitions, so the new state's movement applies in the same physics
            // step.
            FindState();
        }
    }

    public void FindState()
	{
		switch (AIState) {
	
		case State.Run:

			// Waypoint reached (within 0.5 units and no path still being computed): drop to walk
			// speed and head for the next point.
			if (!agent.pathPending && agent.remainingDistance < 0.5f) {


				agent.speed = walkspeed;
				GetComponent<Animator> ().SetBool ("Walk", true);
				GetComponent<Animator> ().SetBool ("Run", false);

				transform.LookAt (null);
				GotoNextPoint ();
			}

			break;
	
		case State.Chase:
			Chase ();
			break;
		case State.Retrieve:
			Retrieve ();
			break;
		}
	}

	public void Chase()
	{
		GetComponent<Animator> ().SetBool ("Walk", false);
		GetComponent<Animator> ().SetBool ("Run", true);

       
		// Distances above are measured to the current controller, while the destination is
		// PlayerMain. It is refreshed on every physics step during a chase, so the agent follows a
		// moving target.
		agent.destination = AllRef.instance.PlayerMain.transform.position;

    }

    public void Retrieve()
	{
		GotoNextPoint();

	}
	public void MeleeAttacks()
	{

    }
	public void RangeAttacks()
	{
        // The target's height is replaced with the enemy's own y, so LookAt turns it only about
        // the vertical axis.
        Vector3 targetPosition = new Vector3(AllRef.instance.charactermanager.currentController.transform.position.x,
                                       this.transform.position.y,
                                       AllRef.instance.charactermanager.currentController.transform.position.z);
        this.transform.LookAt(targetPosition);

        GetComponent<GunScript>().Shoot();
	}

   public void OnHit()
    {
        // Each hit removes 100, so at the default health of 100 one hit kills.
        health -= 100;

        if (health <= 0)
        {
            // Die runs first because it disables the GunScript itself before that component is
            // destroyed; the whole object is removed five seconds later, leaving time for the
            // death animation.
            Die();
            Destroy(GetComponent<GunScript>());
            Debug.LogError("hideeee");
            Destroy(gameObject, 5f);

            isDead = true;
            Destroy(GetComponent<Patrol>());
           
        }
    }

    public void OnTriggerEnter(Collider Collide)
    {
        // Only triggers tagged Weapon whose parent is not tagged Enemy count, so one enemy's
        // weapon does not hurt another.
        if (Collide.tag == "Weapon" && Collide.transform.parent.tag != "Enemy" && health >= 0)
        {
            OnHit();
        }
    }


   public void OnCollisionEnter(Collision Collide)
    {
        if(Collide.collider.tag == "Car")
        {
           
        }
    }



    public void Die()
    {
        Debug.LogError("Trying to call Die - Patrol");
        // Removes this enemy's minimap marker.
        GetComponent<bl_MiniMapItem>().DestroyItem(false);

        GetComponent<Rigidbody>().drag = 0.051f;

        if (isHelicoptor)
        {
            GetComponent<BoxCollider>().isTrigger = false;

        }


        if (isFlying)
        {
            GetComponent<CapsuleCollider>().isTrigger = false;

        }

        Smoke.SetActive(true);
        isDead = true;

        // Each death lowers the level's remaining objectives by one before LevelManager checks the
        // level state.
        LevelManager.Instance.Objectives--;

        LevelManager.Instance.OnLevelCheck();

        // A zero-length cross-fade jumps straight to the Death state.
        GetComponent<Animator>().CrossFade("Death", 0f);

        // Destroying the agent stops navigation, and disabling this component stops FixedUpdate,
        // so the dead enemy neither moves nor changes state.
        Destroy(agent);
        this.enabled = false;
        GetComponent<GunScript>().enabled = false;
        AllRef.instance.EnemyHealthSlider.gameObject.SetActive(false);


    }

	void OnDrawGizmos()
	{
		Gizmos.color = RayColor;

		// Draws lines between consecutive waypoints and spheres at each point except the first;
		// the last point is not joined back to the first.
		for (int i = 0; i < points.Length; i++)
		{
			Vector3 current = points[i].position;
			if (i > 0)
			{
				Vector3 previous = points[i - 1].position;
				Gizmos.DrawLine (previous, current);
				Gizmos.DrawWireSphere (current, 0.5f);
			}
		}
	}
}
