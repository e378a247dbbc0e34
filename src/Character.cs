/*
 * Runs the player character, which swaps among separate controller objects (humanoid, ship,
 * submarine, car, jet and rino), each with its own UI group and camera state. Every swap follows
 * one pattern. The ChangeTo method hides the outgoing controller and its UI, places the incoming
 * controller and a transformation object at the outgoing pose, and plays a clip on that object. It
 * then resets the three-second cooldown and points currentController at the new controller. A
 * coroutine waits for the clip to end and turns on the new controller, its UI, the camera state
 * and the minimap target. Update, FixedUpdate, water detection and the underwater check all read
 * currentController, and each frame also refreshes the health sliders and polls the T key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENRARA;

/// <summary>
/// Awake reads Health with GetComponent, so this attribute makes Unity add one when the script is
/// attached.
/// </summary>
[RequireComponent(typeof(Health))]
public class Character : Underwater
{
    public delegate void Transformed(string id);
    /// <summary>
    /// Raised, with "T", only when the swap started by ChangeToTransfomer finishes; the vehicle
    /// swaps do not raise it.
    /// </summary>
    public static event Transformed OnTransformed;

    [Header("--------------------")]
    [Header("--Controller Ref")]
    public GameObject humanoidController;
    public GameObject shipController;
    public GameObject submarineController;
    public GameObject carController;
    public GameObject jetController;
    public GameObject rinoController;

    [Header("--Transformation Ref")]
    public GameObject shipToHumanTransformOBJ;
    public GameObject submarineToHumanTransformOBJ;
    public GameObject carToHumanTransformOBJ;
    public GameObject jetToHumanTransformOBJ;
    public GameObject rinoToHumanTransformOBJ;


    [Header("--UI Ref")]
    public CanvasGroup deathUIPack;
    public CanvasGroup humanoidUI;
    public CanvasGroup humanoidUISwim;
    public CanvasGroup shipUI;
    public CanvasGroup submarineUI;
    /// <summary>
    /// Hidden by the swaps to ship and car and during JumpAttack. Restored by the swaps back to
    /// humanoid from ship, car, jet and rino, and at the end of InitiateBomb1.
    /// </summary>
    public CanvasGroup joyStickGroup;
    public CanvasGroup carUI;
    public CanvasGroup JetUI;
    public CanvasGroup RinoUI;
    /// <summary>
    /// Shown by CheckIfUnderWater while underwater is true and hidden otherwise.
    /// </summary>
    public GameObject transformToSubBTN;
    public GameObject transformToShipBTN;
    public GameObject transformToShipBTN2;

    [Header ("--------------------")]
    [Header("--Other")]
    public Transform crossHiar;
    public Slider healthSlider;
    public Slider enemyHealthSlider;
    public Slider allyHealthSlider;
    /// <summary>
    /// Length of the downward ray in FindWater. It is quartered while change is true.
    /// </summary>
    public float waterDetectDistance;

    /// <summary>
    /// Written every frame by FindWater.
    /// </summary>
    public bool onWater;
    public bool aiming;
    public bool canAttack;
    /// <summary>
    /// Overwritten every Update with the camera's forward vector, after anything else set it in the
    /// previous frame.
    /// </summary>
    public Vector3 direction;

    
    /// <summary>
    /// Gets a new target and state at both the start and the end of every swap.
    /// </summary>
    public CameraManager Cam;

    public Health myHealth;

    [Header("--Self Initialize")]
    public string currenctControllerType = "Humanoid";
    /// <summary>
    /// Seconds InitiateBomb1 waits after the JumpAttack animation starts before it spawns the bomb.
    /// </summary>
    public float bombDelayTime = 1.5f;

    [Header("--------------------")]
    public GameObject[] controllers;
    /// <summary>
    /// ChangeToTransfomer hides every entry. Its coroutine then shows index 0 when change is true
    /// and index 1 when change is false.
    /// </summary>
    public CanvasGroup[] UITypes;

    

    /// <summary>
    /// Filled once in Start. Ships created later are not added. Dead ships stay in the array and
    /// are skipped by the health and aiming loops.
    /// </summary>
    private AIBattleShip[] enemies;

    [HideInInspector]
    public GameObject currentController;
    
    private BattleShip playerBattleship;
    private float targetWaterDetectDistance;
    
    /// <summary>
    /// True once transformTimer reaches 3 seconds. Every ChangeTo method returns early while it is
    /// false.
    /// </summary>
    private bool canTransform;
    private bool isaiming = true;
    /// <summary>
    /// Seconds since the last swap. Each swap sets it back to 0, and between swaps it keeps
    /// growing.
    /// </summary>
    private float transformTimer;
    /// <summary>
    /// Toggled by ChangeToTransfomer: false selects controllers[0] and true selects controllers[1].
    /// FindWater also reads it to shorten its ray.
    /// </summary>
    private bool change;
    private int activeControllerIndex;

    [Space]
    private int waterLayer;

     private static Character _instance;

     /// <summary>
     /// Shown at the new controller's pose during the ChangeToTransfomer swap and hidden when its
     /// clip ends.
     /// </summary>
     public GameObject DemoTransformation;
    /// <summary>
    /// Its layer 0 state is what WaitToFinishAnimation polls.
    /// </summary>
    public Animator bikeAimator;

    /// <summary>
    /// Lazy lookup: the first access searches the scene and later accesses reuse the cached
    /// reference. When no Character exists it logs, returns null, and searches again on the next
    /// access.
    /// </summary>
    public static Character Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Character>();
            }
            if (_instance == null)
            {
                Debug.Log("Has No Player Character Script In The Scene");
            }
            return _instance;
        }
    }

    
    void Awake()
    {
        // currentController has to be set before the first Update and FixedUpdate, because
        // FindWater and Tick read its transform right away.
        currentController = humanoidController;
        myHealth = GetComponent<Health>();

    }


    private void OnEnable()
    {
        // Registered under a string key. OnDisable removes the same key and handler pair, so a
        // disabled character ignores the event.
        EventManager.StartListening("AllyKilled", OnAllyKilled);
    }
    private void OnDisable()
    {
        EventManager.StopListening("AllyKilled", OnAllyKilled);
    }

    void Start()
    {
        // Snapshot of the ships in the scene, used by EnemyHealthTrack and AutoAiming.
        enemies = FindObjectsOfType<AIBattleShip>();
        playerBattleship = GetComponentInChildren<BattleShip>();
        waterLayer = LayerMask.GetMask("Water");
        // The crosshair stays hidden until the jet swap turns it on.
        crossHiar.gameObject.SetActive(false);
        activeControllerIndex = 0;
        
        
    }

    private void Update()
    {
        transformTimer += Time.deltaTime;
        // Example: after a swap at time 0, the cooldown opens on the first frame where the summed
        // deltaTime reaches 3.0, which is about frame 180 at 60 fps.
        canTransform = transformTimer >= 3.0f;

        healthSlider.value = myHealth.CurrentHealth;

        // FindObjectsOfType returns an empty array, not null, when nothing matches. So this search
        // runs only while the field has never been assigned.
        if (enemies == null)
        {
            enemies = FindObjectsOfType<AIBattleShip>();
        }

        // Polls the T key, which can start a swap in the same frame, before water detection reads
        // currentController.
        ChangeControllerInput();

        direction = CameraManager.singleton.transform.forward;

        FindWater();
        EnemyHealthTrack();
    }

    private void FixedUpdate()
    {
        // Tick refreshes underwater first, so CheckIfUnderWater reads this physics step's value.
        Tick();
        
            CheckIfUnderWater();
        
    }

    

    public void JumpAttack()
    {
        // Blocking raycasts on both groups stops UI input until InitiateBomb1 restores it.
        joyStickGroup.blocksRaycasts = false;
        humanoidUI.blocksRaycasts = false;
        Animator animator = humanoidController.GetComponent<Animator>();
        animator.Play("JumpAttack");
        // The bomb and its hit window come later, from the coroutine, so they line up with the
        // animation rather than with the button press.
        StartCoroutine(InitiateBomb1());
    }

        IEnumerator InitiateBomb1()
    {
        // With the default of 1.5 s, the bomb appears 1.5 s after the animation is started.
        yield return new WaitForSeconds(bombDelayTime);
        Shaker.Instance.shakeAmount = 1.0f;
        Shaker.Instance.shakeDuration = 1.0f;
        Shaker.Instance.shakeSpeed = 3.5f;
        Shaker.Instance.StartShake();

        // Spawns the bomb prefab, a field declared just below, 5 units ahead along the humanoid's
        // forward axis with no rotation, and destroys it after 2.3 s.
        GameObject bullet = Instantiate(bomb,humanoidController.GetComponent<FENRARA.StatesManager>().gameObject.transform.position + humanoidController.GetComponent<FENRARA.StatesManager>().gameObject.transform.forward*5, Quaternion.identity);
        Destroy(bullet, 2.3f);
        // The humanoid's sphere collider is on for about 0.05 s, so overlaps with it can only
        // register in that short window.
        humanoidController.GetComponent<SphereCollider>().enabled = true;
        yield return new WaitForSeconds(0.05f);
        humanoidController.GetComponent<SphereCollider>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        // These smaller shake values are set without starting a new shake. With the default delay,
        // UI input returns about 2.05 s (1.5 + 0.05 + 0.5) after JumpAttack.
        Shaker.Instance.shakeAmount = 0.3f;
        Shaker.Instance.shakeDuration = 0.1f;
        Shaker.Instance.shakeSpeed = 1f;
        humanoidUI.blocksRaycasts = true;
        joyStickGroup.blocksRaycasts = true;
    }

    public GameObject BombBTN; 
	public GameObject bomb; 
	public void InitiateBomb()
	{
        print("bomb has run");
		// Unlike InitiateBomb1, this spawns at the character root's own position and rotation, and
		// the bomb lives 1.3 s.
		GameObject bullet = Instantiate(bomb,transform.position,transform.rotation); 
		Destroy(bullet,1.3f);
	}

    void EnemyHealthTrack()
    {
        // The first pass adds up StartingHealth of living enemy-type ships for the slider maximum.
        // The second pass adds up their CurrentHealth for its value. Example: two living enemies,
        // each starting at 100, one at 60 and one at 100, give max 200 and value 160. Once the one
        // at 60 dies it drops out of both sums, giving max 100 and value 100, so the bar shows
        // only the living enemies.
        float totalEnemyHealth = 0;

        for (int i = 0; i < enemies.Length; i++)
        {
            // Ships of any other type in the array are ignored, so allies never count toward the
            // enemy bar.
            if (enemies[i].battleShip.Type == BattleShip.ShipType.Enemy)
            {
                if (enemies[i].myHealth.IsDead)
                {
                    continue;
                }
                totalEnemyHealth = totalEnemyHealth + enemies[i].myHealth.StartingHealth;
            }
        }
        enemyHealthSlider.maxValue = totalEnemyHealth;

        //Enemy Health
        float currentEnemyHealth = 0;
        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i].battleShip.Type == BattleShip.ShipType.Enemy)
            {
                if (enemies[i].myHealth.IsDead)
                {
                    continue;
                }
                currentEnemyHealth = currentEnemyHealth + enemies[i].myHealth.CurrentHealth;
            }
        }
        enemyHealthSlider.value = currentEnemyHealth;
    }

    void AutoAiming()
    {
        // Returns before anything changes when there is no main camera or aiming is off. This
        // includes the enemy slider, whose active state then stays as it was.
        if (Camera.main == null || !aiming)
        {
            return;
        }

        for (int i = 0; i < enemies.Length; i++)
        {
            GameObject target = null;

            // Starts at infinity so the first living enemy always becomes the target.
            float cDistance = Mathf.Infinity;

            for (int j = 0; j < enemies.Length; j++)
            {
                if (enemies[j].GetComponent<Health>().IsDead)
                {
                    continue;
                }

                float distance = Vector3.Distance(currentController.transform.position, enemies[j].transform.position);

                // Uses <=, so when two enemies are equally close the later one in the array wins.
                if (distance <= cDistance)
                {
                    cDistance = distance;
                    target = enemies[j].gameObject;
                }
            }

            // No living enemy: aim straight ahead from the camera and park the crosshair at screen
            // centre horizontally, at two thirds of the screen height.
            if (target == null)
            {
                direction = currentController.transform.forward * 10f;
                direction = Camera.main.transform.TransformDirection(Vector3.forward) * 10f;
                crossHiar.gameObject.transform.position = new Vector2(Screen.width / 2, Screen.height / 1.5f);
                return;
            }

            Vector3 enemyPos = target.transform.position;
            // Assigning to a Vector2 drops the depth, so only the x and y viewport fractions reach
            // the window test below.
            Vector2 viewportPoint = Camera.main.WorldToViewportPoint(enemyPos);

            Vector3 dirToEnemy = enemyPos - currentController.transform.position;
            float angle = Vector3.Angle(currentController.transform.forward, dirToEnemy);
            float distanceToenemy = dirToEnemy.magnitude;

            // Locks on only if the enemy lies in the middle 80% of the view horizontally and the
            // middle 60% vertically, within 50 degrees of the controller's forward and within 90
            // units. Example: an enemy at viewport (0.5, 0.5), 30 degrees off and 60 units away
            // locks on. The same enemy at 95 units falls back to the screen centre.
            if (viewportPoint.x <= 0.9f && viewportPoint.x >= 0.1f && viewportPoint.y <= 0.8f && viewportPoint.y >= 0.2f && angle <= 50f && distanceToenemy <= 90f)
            {
                if (!aiming)
                {
                    direction = dirToEnemy;
                }
                
                Vector3 enemy = target.transform.position;
                // Places the crosshair one unit above the enemy's pivot, at a fixed screen depth
                // of 10.
                Vector3 screenPoint = Camera.main.WorldToScreenPoint(enemy + Vector3.up);
                screenPoint.z = 10.0f;
                crossHiar.transform.position = screenPoint;
            }
            else
            {
                direction = Camera.main.transform.TransformDirection(Vector3.forward) * 10f;
                crossHiar.gameObject.transform.position = new Vector2(Screen.width / 2, Screen.height / 2);
            }
        }
        enemyHealthSlider.gameObject.SetActive(aiming);
    }

    void ChangeControllerInput()
    {
        // Keyboard shortcut for the same swap as the button that calls ChangeToTransfomer.
        if (Input.GetKeyDown(KeyCode.T))
        {
            ChangeToTransfomer();
        }
    }

    

    public void ChangeToTransfomer()
    {
        // The input is recorded before the dead and cooldown checks, so it is set even when the
        // swap is refused.
        InputManager.Instance.currentInput = "T";

        if (myHealth.IsDead)
        {
            return;
        }

        if (!canTransform || myHealth.IsDead)
        {
            return;
        }

        // Everything is switched off first. The incoming controller and its UI are switched back
        // on only when the clip ends.
        for (int i = 0; i < controllers.Length; i++)
        {
            controllers[i].SetActive(false);
        }
        for (int i = 0; i < UITypes.Length; i++)
        {
            UITypes[i].alpha = 0f;
            UITypes[i].blocksRaycasts = false;
        }
        
        // The outgoing controller's transform, so the incoming one starts at the same place and
        // heading.
        Transform outgoing = currentController.transform;
        change = !change;
        // Example: change starts false, so the first call flips it to true and picks index 1, and
        // the next call flips it back to false and picks index 0.
        activeControllerIndex = change == false ? 0 : 1;
        

        SoundManager.Instance.PlayEffect(SoundManager.Instance.transformingSound);
        controllers[activeControllerIndex].transform.position = outgoing.position;
        controllers[activeControllerIndex].transform.rotation = outgoing.rotation;

        Rigidbody rigidbody = controllers[activeControllerIndex].GetComponent<Rigidbody>();
        // The velocity is read from the outgoing controller before currentController is
        // reassigned. It is written to the incoming body after that body is zeroed, so the new
        // controller keeps the old one's speed.
        Vector3 vel = currentController.GetComponent<Rigidbody>().velocity;

        rigidbody.velocity = Vector3.zero;

        Cam.target = controllers[activeControllerIndex].transform;
        currentController = controllers[activeControllerIndex];

        rigidbody.velocity = vel;

        DemoTransformation.transform.position = currentController.transform.position;
        DemoTransformation.transform.rotation = currentController.transform.rotation;
        DemoTransformation.SetActive(true);
        Cam.target = currentController.transform;



        // change true plays ShipToRobot with the aiming camera. change false plays RobotToShip,
        // lifts both the transformation object and the new controller 4 units, and uses the normal
        // camera.
        if (change == true)
        {
            print("ShipToRobot");
            bikeAimator.CrossFade("ShipToRobot", 0);
            Cam.ChangeState("CharacterAiming");

        }
        else
        {
            print("RobotToShip");
            bikeAimator.CrossFade("RobotToShip", 0);
            DemoTransformation.transform.position = currentController.transform.position +
            Vector3.up * 4;
            currentController.transform.position = currentController.transform.position + Vector3.up * 4;

            Cam.ChangeState("Normal");
        }
        
        // Starts the three-second cooldown again.
        transformTimer = 0;

        StartCoroutine(WaitToFinishAnimation());
    }

    /// <summary>
    /// Polls layer 0 of bikeAimator each frame until normalizedTime reaches 1, which is one full
    /// play of the state. A looping state whose time passes 1 also ends the wait. The first poll is a
    /// frame later, once the crossfade has taken effect, as in every wait for a transformation below.
    /// </summary>
    IEnumerator WaitToFinishAnimation()
    {
        yield return null;
        while (bikeAimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        // Raised after the clip, so listeners see the swap only once it has finished.
        if (OnTransformed != null)
            OnTransformed("T");

        DemoTransformation.SetActive(false);

        // currentController already points at the incoming controller, which was set when the swap
        // began.
        currentController.SetActive(true);

        // The UI choice follows change, with index 0 for true and 1 for false, the opposite of the
        // controller indices picked in ChangeToTransfomer.
        if (change == true)
        {
            UITypes[0].alpha = 1;
            UITypes[0].blocksRaycasts = true;
        }
        else
        {
            UITypes[1].alpha = 1;
            UITypes[1].blocksRaycasts = true;
        }
        
    
        StopCoroutine(WaitToFinishAnimation());
    }

    






    public void ChangeToSubmarineFromTransformer()
    {
        if (!canTransform || myHealth.IsDead)
        {
            return;
        }

        // Leaves the joystick group as it is, unlike the ship and car swaps.
        humanoidController.SetActive(false);
        humanoidUI.alpha = 0;
        humanoidUI.blocksRaycasts = false;
        

        SoundManager.Instance.PlayEffect(SoundManager.Instance.transformingSound);
        

        // The submarine takes the humanoid's pose with no vertical offset, unlike the ship, car,
        // jet and rino swaps.
        submarineController.transform.position = currentController.transform.position;
        submarineController.transform.rotation = currentController.transform.rotation;

        // currentController is still the outgoing humanoid here, so it is the humanoid's velocity
        // that is cleared.
        Rigidbody rigidbody = currentController.GetComponent<Rigidbody>();

        rigidbody.velocity = Vector3.zero;
        
        
        submarineToHumanTransformOBJ.transform.position = currentController.transform.position;
        submarineToHumanTransformOBJ.transform.rotation = currentController.transform.rotation;
        submarineToHumanTransformOBJ.SetActive(true); 

        // During the clip the camera follows the transformation object, because neither controller
        // is active yet.
        Cam.target = submarineToHumanTransformOBJ.transform;
        Cam.ChangeState("TransformationState");
        // A zero-length crossfade jumps straight into the state at the next update, so the wait
        // loop measures this clip alone.
        submarineToHumanTransformOBJ.GetComponent<Animator>().CrossFade("HumanToSub", 0f);
        // currentController is set after StartCoroutine. The coroutine yields a frame before its
        // wait loop, so it reads the new controller.
        StartCoroutine(WaitToFinishAnimationToSubmarineFromTransformer());
        transformTimer = 0;
        // Reassigned only after all the pose copies above, which still have to read the outgoing
        // controller.
        currentController = submarineController;
        currenctControllerType = "Submarine";
    }

    IEnumerator WaitToFinishAnimationToSubmarineFromTransformer()
    {
        yield return null;
        while (submarineToHumanTransformOBJ.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        submarineToHumanTransformOBJ.SetActive(false);

        // Activates the submarine, which was set as currentController when the swap began.
        currentController.SetActive(true);

        submarineUI.alpha = 1;
        submarineUI.blocksRaycasts = true;

        Cam.target = currentController.transform;
        Cam.ChangeState("Submarine");
        // The minimap follows the new controller only once the swap has finished.
        AllRef.instance.blminimap.m_Target = currentController;
        StopCoroutine(WaitToFinishAnimationToSubmarineFromTransformer());
    }

    //---------------------------------------------------------------------------

    public void ChangeToTransformerFromSubmarine()
    {

        if (!canTransform || myHealth.IsDead)
        {
            return;
        }

        // Mirror of ChangeToSubmarineFromTransformer: hide the submarine, play the reverse clip on
        // the same object, then hand over to the humanoid.
        submarineController.SetActive(false);
        submarineUI.alpha = 0;
        submarineUI.blocksRaycasts = false;
        

        SoundManager.Instance.PlayEffect(SoundManager.Instance.transformingSound);

        // The humanoid reappears at the submarine's current position and rotation.
        humanoidController.transform.position = currentController.transform.position;
        humanoidController.transform.rotation = currentController.transform.rotation;

        Rigidbody rigidbody = currentController.GetComponent<Rigidbody>();

        // Clears the outgoing submarine's velocity.
        rigidbody.velocity = Vector3.zero;

        
        submarineToHumanTransformOBJ.transform.position = currentController.transform.position;
        submarineToHumanTransformOBJ.transform.rotation = currentController.transform.rotation;
        submarineToHumanTransformOBJ.SetActive(true);

        Cam.target = submarineToHumanTransformOBJ.transform;
        Cam.ChangeState("TransformationState");
        submarineToHumanTransformOBJ.GetComponent<Animator>().CrossFade("SubToHuman", 0f);
        StartCoroutine(WaitToFinishAnimationToTransformerFromSubmarine());
        transformTimer = 0;
        currentController = humanoidController;
        currenctControllerType = "Humanoid";
    }

    IEnumerator WaitToFinishAnimationToTransformerFromSubmarine()
    {
        yield return null;
        while (submarineToHumanTransformOBJ.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        submarineToHumanTransformOBJ.SetActive(false);

        currentController.SetActive(true);

        // Only the humanoid UI comes back here. The joystick group is not restored on this path.
        humanoidUI.alpha=  1;
        humanoidUI.blocksRaycasts = true;

        Cam.target = currentController.transform;
        Cam.ChangeState("Human");
        AllRef.instance.blminimap.m_Target = currentController;
        StopCoroutine (WaitToFinishAnimationToTransformerFromSubmarine());
    }

    //SHIP --------------------------------------------------------


    public void ChangeToShipFromTransformer()
    {

        if (!canTransform || myHealth.IsDead)
        {
            return;
        }

        // The joystick group is hidden too, and ChangeToTransformerFromShip restores it.
        humanoidController.SetActive(false);
        humanoidUI.alpha = 0;
        humanoidUI.blocksRaycasts = false;

        joyStickGroup.alpha = 0;
        joyStickGroup.blocksRaycasts = false;

        SoundManager.Instance.PlayEffect(SoundManager.Instance.transformingSound);

        // Lifts the humanoid 8 units before copying its pose. The ship, the transformation object
        // and the clip therefore start 8 units above where the humanoid stood.
        currentController.transform.position = currentController.transform.position + Vector3.up * 8;
        shipController.transform.position = currentController.transform.position;
        shipController.transform.rotation = currentController.transform.rotation;

        Rigidbody rigidbody = currentController.GetComponent<Rigidbody>();

        // Clears the humanoid's velocity after the lift.
        rigidbody.velocity = Vector3.zero;


        shipToHumanTransformOBJ.transform.position = currentController.transform.position;
        shipToHumanTransformOBJ.transform.rotation = currentController.transform.rotation;
        shipToHumanTransformOBJ.SetActive(true);

        Cam.target = shipToHumanTransformOBJ.transform;
        Cam.ChangeState("TransformationState");
        shipToHumanTransformOBJ.GetComponent<Animator>().CrossFade("HumanToShip", 0f);
        StartCoroutine(WaitToFinishAnimationToShipFromTransformer());
        transformTimer = 0;
        currentController = shipController;
        currenctControllerType = "Ship";
    }

    IEnumerator WaitToFinishAnimationToShipFromTransformer()
    {
        yield return null;
        // Polls the shared ship object's animator. The reverse swap uses the same object, so a new
        // swap started before this loop ends would change the state being polled.
        while (shipToHumanTransformOBJ.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }


        shipToHumanTransformOBJ.SetActive(false);

        currentController.SetActive(true);
        
        shipUI.alpha = 1;
        shipUI.blocksRaycasts = true;

        Cam.target = currentController.transform;
        Cam.ChangeState("Ship");
        AllRef.instance.blminimap.m_Target = currentController;
        StopCoroutine(WaitToFinishAnimationToShipFromTransformer());
    }

    //---------------------------------------------------------------------------

    public void ChangeToTransformerFromShip()
    {

        if (!canTransform || myHealth.IsDead)
        {
            return;
        }

        // Mirror of the ship entry swap, with no vertical offset on the way back.
        shipController.SetActive(false);
        shipUI.alpha = 0;
        shipUI.blocksRaycasts = false;


        SoundManager.Instance.PlayEffect(SoundManager.Instance.transformingSound);


        humanoidController.transform.position = currentController.transform.position;
        humanoidController.transform.rotation = currentController.transform.rotation;

        Rigidbody rigidbody = currentController.GetComponent<Rigidbody>();

        rigidbody.velocity = Vector3.zero;


        shipToHumanTransformOBJ.transform.position = currentController.transform.position;
        shipToHumanTransformOBJ.transform.rotation = currentController.transform.rotation;
        shipToHumanTransformOBJ.SetActive(true);

        Cam.target = shipToHumanTransformOBJ.transform;
        Cam.ChangeState("TransformationState");
        shipToHumanTransformOBJ.GetComponent<Animator>().CrossFade("ShipToHuman", 0f);
        StartCoroutine(WaitToFinishAnimationToTransformerFromShip());
        transformTimer = 0;
        currentController = humanoidController;
        currenctControllerType = "Humanoid";
    }

    IEnumerator WaitToFinishAnimationToTransformerFromShip()
    {
        yield return null;
        while (shipToHumanTransformOBJ.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        shipToHumanTransformOBJ.SetActive(false);

        currentController.SetActive(true);

        // Restores the joystick group that ChangeToShipFromTransformer hid.
        joyStickGroup.alpha = 1;
        joyStickGroup.blocksRaycasts = true;

        humanoidUI.alpha = 1;
        humanoidUI.blocksRaycasts = true;

        Cam.target = currentController.transform;
        Cam.ChangeState("Human");
        AllRef.instance.blminimap.m_Target = currentController;
        StopCoroutine(WaitToFinishAnimationToTransformerFromShip());
    }

    // Car --------------------------------------------------------------------------

    public void ChangeToCarFromTransformer()
    {
        if (!canTransform || myHealth.IsDead)
        {
            return;
        }

        // The car swap also hides the joystick group, and ChangeToTransformerFromCar brings it
        // back.
        humanoidController.SetActive(false);
        humanoidUI.alpha = 0;
        humanoidUI.blocksRaycasts = false;

        joyStickGroup.alpha = 0;
        joyStickGroup.blocksRaycasts = false;

        SoundManager.Instance.PlayEffect(SoundManager.Instance.transformingSound);

        // Lifts the humanoid 1 unit before the car takes its pose.
        currentController.transform.position = currentController.transform.position + Vector3.up * 1;
        carController.transform.position = currentController.transform.position;
        carController.transform.rotation = currentController.transform.rotation;

        Rigidbody rigidbody = currentController.GetComponent<Rigidbody>();

        rigidbody.velocity = Vector3.zero;


        carToHumanTransformOBJ.transform.position = currentController.transform.position;
        carToHumanTransformOBJ.transform.rotation = currentController.transform.rotation;
        carToHumanTransformOBJ.SetActive(true);

        Cam.target = carToHumanTransformOBJ.transform;
        Cam.ChangeState("TransformationState");
        carToHumanTransformOBJ.GetComponent<Animator>().CrossFade("HumanToCar", 0f);
        StartCoroutine(WaitToFinishAnimationToCarFromTransformer());
        transformTimer = 0;
        currentController = carController;
        currenctControllerType = "Car";
    }

    IEnumerator WaitToFinishAnimationToCarFromTransformer()
    {
        yield return null;
        while (carToHumanTransformOBJ.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }


        carToHumanTransformOBJ.SetActive(false);

        currentController.SetActive(true);

        carUI.alpha = 1;
        carUI.blocksRaycasts = true;

        Cam.target = currentController.transform;
        Cam.ChangeState("Car");
        // Smooth follow stays on while driving and is switched off again when the car-to-humanoid
        // swap completes.
        Cam.isSmoothFollow = true;
        AllRef.instance.blminimap.m_Target = currentController;
        StopCoroutine(WaitToFinishAnimationToCarFromTransformer());
    }

    //---------------------------------------------------------------------------

    public void ChangeToTransformerFromCar()
    {
        if (!canTransform || myHealth.IsDead)
        {
            return;
        }

        // Mirror of the car entry swap: hide the car, play CarToHuman, hand over to the humanoid.
        carController.SetActive(false);
        carUI.alpha = 0;
        carUI.blocksRaycasts = false;
        


        SoundManager.Instance.PlayEffect(SoundManager.Instance.transformingSound);



        humanoidController.transform.position = currentController.transform.position;
        humanoidController.transform.rotation = currentController.transform.rotation;

        Rigidbody rigidbody = currentController.GetComponent<Rigidbody>();

        rigidbody.velocity = Vector3.zero;


        carToHumanTransformOBJ.transform.position = currentController.transform.position;
        carToHumanTransformOBJ.transform.rotation = currentController.transform.rotation;
        carToHumanTransformOBJ.SetActive(true);

        Cam.target = carToHumanTransformOBJ.transform;
        Cam.ChangeState("TransformationState");
        carToHumanTransformOBJ.GetComponent<Animator>().CrossFade("CarToHuman", 0f);
        StartCoroutine(WaitToFinishAnimationToTransformerFromCar());
        transformTimer = 0;
        currentController = humanoidController;
        currenctControllerType = "Humanoid";
    }

    IEnumerator WaitToFinishAnimationToTransformerFromCar()
    {
        yield return null;
        while (carToHumanTransformOBJ.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        carToHumanTransformOBJ.SetActive(false);

        currentController.SetActive(true);

        joyStickGroup.alpha = 1;
        joyStickGroup.blocksRaycasts = true;

        humanoidUI.alpha = 1;
        humanoidUI.blocksRaycasts = true;

        Cam.target = currentController.transform;
        Cam.ChangeState("Human");
        // Turns off the smooth follow that the car swap switched on.
        Cam.isSmoothFollow = false;
        AllRef.instance.blminimap.m_Target = currentController;
        StopCoroutine(WaitToFinishAnimationToTransformerFromCar());
    }

    // JET --------------------------------------------------------------------------

    public void ChangeToJetFromTransformer()
    {
        if (!canTransform || myHealth.IsDead)
        {
            return;
        }

        // Unlike the ship and car swaps, the joystick group stays as it is here.
        humanoidController.SetActive(false);
        humanoidUI.alpha = 0;
        humanoidUI.blocksRaycasts = false;


        SoundManager.Instance.PlayEffect(SoundManager.Instance.transformingSound);

        // Lifts the humanoid 1 unit before the jet takes its pose.
        currentController.transform.position = currentController.transform.position + Vector3.up * 1;
        jetController.transform.position = currentController.transform.position;
        jetController.transform.rotation = currentController.transform.rotation;

        Rigidbody rigidbody = currentController.GetComponent<Rigidbody>();

        rigidbody.velocity = Vector3.zero;


        jetToHumanTransformOBJ.transform.position = currentController.transform.position;
        jetToHumanTransformOBJ.transform.rotation = currentController.transform.rotation;
        jetToHumanTransformOBJ.SetActive(true);

        Cam.target = jetToHumanTransformOBJ.transform;
        Cam.ChangeState("TransformationState");
        jetToHumanTransformOBJ.GetComponent<Animator>().CrossFade("HumanToJet", 0f);
        StartCoroutine(WaitToFinishAnimationToJetFromTransformer());
        transformTimer = 0;
        currentController = jetController;
        currenctControllerType = "Jet";
    }
    
    IEnumerator WaitToFinishAnimationToJetFromTransformer()
    {
        yield return null;
        while (jetToHumanTransformOBJ.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }


        jetToHumanTransformOBJ.SetActive(false);

        currentController.SetActive(true);

        JetUI.alpha = 1;
        JetUI.blocksRaycasts = true;

        Cam.target = currentController.transform;
        Cam.ChangeState("Jet");
        Cam.isSmoothFollow = true;
        // The crosshair appears only once the jet is active, and the swaps back from jet and rino
        // hide it.
        crossHiar.gameObject.SetActive(true);
        AllRef.instance.blminimap.m_Target = currentController;
        StopCoroutine(WaitToFinishAnimationToJetFromTransformer());
    }

    //---------------------------------------------------------------------------

    public void ChangeToTransformerFromJet()
    {

        if (!canTransform || myHealth.IsDead)
        {
            return;
        }

        // Mirror of the jet entry swap. The crosshair and smooth follow are switched off at the
        // start rather than after the clip.
        jetController.SetActive(false);
        JetUI.alpha = 0;
        JetUI.blocksRaycasts = false;
        crossHiar.gameObject.SetActive(false);


        SoundManager.Instance.PlayEffect(SoundManager.Instance.transformingSound);

        // Only the position is copied, so the humanoid keeps the rotation it had when it entered
        // the jet.
        humanoidController.transform.position = currentController.transform.position;
        
        Rigidbody rigidbody = currentController.GetComponent<Rigidbody>();

        rigidbody.velocity = Vector3.zero;


        jetToHumanTransformOBJ.transform.position = currentController.transform.position;
        jetToHumanTransformOBJ.transform.rotation = currentController.transform.rotation;
        jetToHumanTransformOBJ.SetActive(true);

        Cam.target = jetToHumanTransformOBJ.transform;
        Cam.ChangeState("TransformationState");
        Cam.isSmoothFollow = false;
        jetToHumanTransformOBJ.GetComponent<Animator>().CrossFade("JetToHuman", 0f);
        StartCoroutine(WaitToFinishAnimationToTransformerFromJet());
        transformTimer = 0;
        currentController = humanoidController;
        currenctControllerType = "Humanoid";
    }

    IEnumerator WaitToFinishAnimationToTransformerFromJet()
    {
        yield return null;
        while (jetToHumanTransformOBJ.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        jetToHumanTransformOBJ.SetActive(false);

        currentController.SetActive(true);

        // The joystick group is restored here even though the jet entry swap left it unchanged.
        joyStickGroup.alpha = 1;
        joyStickGroup.blocksRaycasts = true;

        humanoidUI.alpha = 1;
        humanoidUI.blocksRaycasts = true;

        Cam.target = currentController.transform;
        Cam.ChangeState("Human");
        AllRef.instance.blminimap.m_Target = currentController;
        StopCoroutine(WaitToFinishAnimationToTransformerFromJet());
    }

    // Rino --------------------------------------------------------------------------

    public void ChangeToRinoFromTransformer()
    {

        if (!canTransform || myHealth.IsDead)
        {
            return;
        }

        // Same pattern as the jet entry swap: no joystick change and a 1 unit lift.
        humanoidController.SetActive(false);
        humanoidUI.alpha = 0;
        humanoidUI.blocksRaycasts = false;


        SoundManager.Instance.PlayEffect(SoundManager.Instance.transformingSound);

        currentController.transform.position = currentController.transform.position + Vector3.up * 1;
        rinoController.transform.position = currentController.transform.position;
        rinoController.transform.rotation = currentController.transform.rotation;

        Rigidbody rigidbody = currentController.GetComponent<Rigidbody>();

        rigidbody.velocity = Vector3.zero;


        rinoToHumanTransformOBJ.transform.position = currentController.transform.position;
        rinoToHumanTransformOBJ.transform.rotation = currentController.transform.rotation;
        rinoToHumanTransformOBJ.SetActive(true);

        Cam.target = rinoToHumanTransformOBJ.transform;
        Cam.ChangeState("TransformationState");
        rinoToHumanTransformOBJ.GetComponent<Animator>().CrossFade("HumanToRino", 0f);
        StartCoroutine(WaitToFinishAnimationToRinoFromTransformer());
        transformTimer = 0;
        currentController = rinoController;
        currenctControllerType = "Rino";
    }

    IEnumerator WaitToFinishAnimationToRinoFromTransformer()
    {
        yield return null;
        while (rinoToHumanTransformOBJ.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }


        rinoToHumanTransformOBJ.SetActive(false);

        currentController.SetActive(true);

        RinoUI.alpha = 1;
        RinoUI.blocksRaycasts = true;

        Cam.target = currentController.transform;
        Cam.ChangeState("Rino");
        // Smooth follow is on while in rino and is switched off at the start of the swap back.
        Cam.isSmoothFollow = true;
        AllRef.instance.blminimap.m_Target = currentController;
        StopCoroutine(WaitToFinishAnimationToRinoFromTransformer());
    }

    //---------------------------------------------------------------------------

    public void ChangeToTransformerFromRino()
    {
        if (!canTransform || myHealth.IsDead)
        {
            return;
        }

        // Mirror of the rino entry swap. The crosshair is hidden as on leaving the jet.
        rinoController.SetActive(false);
        RinoUI.alpha = 0;
        RinoUI.blocksRaycasts = false;
        crossHiar.gameObject.SetActive(false);


        SoundManager.Instance.PlayEffect(SoundManager.Instance.transformingSound);


        // As with the jet, only the position is copied and the humanoid's rotation is left
        // unchanged.
        humanoidController.transform.position = currentController.transform.position;

        Rigidbody rigidbody = currentController.GetComponent<Rigidbody>();

        rigidbody.velocity = Vector3.zero;


        rinoToHumanTransformOBJ.transform.position = currentController.transform.position;
        rinoToHumanTransformOBJ.transform.rotation = currentController.transform.rotation;
        rinoToHumanTransformOBJ.SetActive(true);

        Cam.target = rinoToHumanTransformOBJ.transform;
        Cam.ChangeState("TransformationState");
        Cam.isSmoothFollow = false;
        rinoToHumanTransformOBJ.GetComponent<Animator>().CrossFade("RinoToHuman", 0f);
        StartCoroutine(WaitToFinishAnimationToTransformerFromRino());
        transformTimer = 0;
        currentController = humanoidController;
        currenctControllerType = "Humanoid";
    }

    IEnumerator WaitToFinishAnimationToTransformerFromRino()
    {
        yield return null;
        while (rinoToHumanTransformOBJ.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        rinoToHumanTransformOBJ.SetActive(false);

        currentController.SetActive(true);

        // Restores the joystick group, which the rino entry swap left unchanged.
        joyStickGroup.alpha = 1;
        joyStickGroup.blocksRaycasts = true;

        humanoidUI.alpha = 1;
        humanoidUI.blocksRaycasts = true;

        Cam.target = currentController.transform;
        Cam.ChangeState("Human");
        AllRef.instance.blminimap.m_Target = currentController;
        StopCoroutine(WaitToFinishAnimationToTransformerFromRino());
    }


    public void HumanTransformBtnSwith()
    {
    }

    void CheckIfUnderWater()
    {
        // Goes through the static Instance rather than this object, so the buttons belong to
        // whichever Character Instance resolves to.
        if (underwater)
        {
            Instance.transformToSubBTN.SetActive(true);
            Instance.transformToShipBTN.SetActive (true);
        }
        else
        {
            Instance.transformToSubBTN.SetActive(false);
            Instance.transformToShipBTN.SetActive(false);
        }
    }
    void FindWater()
    {
        // Example: with waterDetectDistance 20, the ray reaches 20 units down, or 5 units while
        // change is true.
        targetWaterDetectDistance = waterDetectDistance;

        if (change == true)
        {
            targetWaterDetectDistance = waterDetectDistance / 4;
        }

        // Casts straight down from the active controller, so the result always follows whichever
        // controller is current.
        Ray ray = new Ray(currentController.transform.position, -Vector3.up);

        Debug.DrawRay(currentController.transform.position, -Vector3.up * targetWaterDetectDistance, Color.green);
        RaycastHit waterHit;

        // Only colliders on the Water layer count. Any other hit, or no hit, clears onWater.
        if (Physics.Raycast(ray,out waterHit,targetWaterDetectDistance,waterLayer))
        {
            onWater = true;
        }
        else
        {
            onWater = false;
        }
    }

    void OnAllyKilled()
    {
        // Losing any ally ends the level as lost. LevelManager decides what follows from the
        // status.
        GameManager.Instance.GameStatus = "Loose";

        LevelManager.Instance.OnLevelCheck();
    }

    private void OnRevive()
    {
        // Resets the shared Health to full before reviving the controllers.
        myHealth.IsDead = false;
        myHealth.CurrentHealth = myHealth.StartingHealth;

        foreach (GameObject controller in controllers)
        {
            // GetComponent returns null when a controller has no IKillable, so every entry in
            // controllers needs one.
            IKillable killable = controller.GetComponent<IKillable>();
            killable.Revive();
        }

    }
    public override void Tick()
    {
        // Compares only the active controller's height. A y exactly equal to waterHeight counts as
        // underwater.
        underwater = currentController.transform.position.y <= waterHeight;
    }
}
