/*
 * Turns player input into the shared StatesManager state each frame and drives its update loop.
 * Update reads button toggles, sets the aim point from the camera, copies flags into
 * states.states, then calls states.Tick and the animator hook's Tick. FixedUpdate reads the
 * movement axes, writes the camera-relative direction into states.inp, calls states.FixedTick and
 * raises OnCarFire with the last car-fire value. UI buttons reach it through the public Input* and
 * Switch* methods, which only set fields that are read on the next frame. Nothing ticks until
 * Start has run InitGame, which initialises the StatesManager.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace FENRARA
{
    public class InputHadler : MonoBehaviour
    {
        public GameObject PlayerController;
        public CameraManager camHolder;
        public StatesManager states;
        public bool isPlayerOn = true;


        float horizontal;
        float vertical;
        private bool runInput;
        private bool aimInput;
        private bool crouchInput;
        private bool fireInput;
        private bool switchWeaponInput;
        private bool swimInput;
        private bool isInit;
        /// <summary>
        /// Raised every physics step while anything is subscribed, passing the value last stored by
        /// CarFireInput, so listeners see a held state rather than single presses.
        /// </summary>
        public delegate void CarFire(bool input);
        public static event CarFire OnCarFire;
        private bool carFireInput;

        public void CarFireInput(bool input)
        {
            print("===1 "+ carFireInput);
            carFireInput = input;
        }

        float delta;
        void Start()
        {
            InitGame();
        }

        /// <summary>
        /// Sets isInit first so Update and FixedUpdate start ticking. When the player is off, the
        /// controller object is disabled; otherwise it is registered as the global player
        /// reference.
        /// </summary>
        void InitGame()
        {
            isInit = true;
            states.Init();
            if (!isPlayerOn)
            {
                PlayerController.SetActive(false);
            }
            else
            {
                AllRef.instance.PlayerMain = PlayerController;
            }


        }

        /// <summary>
        /// Camera aim toggle used only by ChangeCameraState and ResetCameraState. It is separate
        /// from aimInput, which drives the character's aiming flag.
        /// </summary>
        private bool isAiming;
        void Update()
        {
            if (!isInit)
            {
                return;
            }
            delta = Time.deltaTime;
            GetInput_Update();
            HandleAimAnimation();
            UpdateStates_Update();
            states.Tick(delta);
            states.animHook.Tick();
        }

        public void ChangeCameraState()
        {
            if (isAiming == true)
            {
                AllRef.instance.CameraManagerObj.GetComponent<CameraManager>().ChangeState("Human");
                Character.Instance.Cam.isController = true;
            }
            else
            {
                AllRef.instance.CameraManagerObj.GetComponent<CameraManager>().ChangeState("HumanAiming");
                Character.Instance.Cam.isController = false;
            }
            isAiming = !isAiming;
        }

        public void ResetCameraState()
        {
            isAiming = false;
            AllRef.instance.CameraManagerObj.GetComponent<CameraManager>().ChangeState("Human");
        }

        void FixedUpdate()
        {
            if (!isInit)
            {
                return;
            }

            delta = Time.fixedDeltaTime;
            GetInput_Fixed();
            UpdateStates_Fixed();
            states.FixedTick(delta);
            if (OnCarFire != null)
            {
                OnCarFire(carFireInput);
            }
        }

       
        private bool FIRE1bool;
        private bool FIRE2bool;
        private bool FIRE3bool;
        private bool SWIMbool;
        /// <summary>
        /// Each call flips aiming, so a button sends one call per press. The bomb button is shown
        /// only while not aiming.
        /// </summary>
        public void MyInputAim()
        {
            aimInput = !aimInput;
            Character.Instance.BombBTN.SetActive(!aimInput);
        }

        void GetInput_Update()
        {
            // Button toggles are read only while the humanoid controller is active; the axes in
            // GetInput_Fixed are read regardless.
            if (AllRef.instance.charactermanager.currenctControllerType != "Humanoid")
            {
                return;
            }
            if (CrossPlatformInputManager.GetButtonDown("Jump"))
            {
                crouchInput = !crouchInput;
            }

            if(SWIMbool)
            {
                swimInput = true;
            }
            else
            {
                swimInput = false;
            }
            
        }

        public void InputFIRE1(bool input)
        {
            fireInput = input;
        }

        /// <summary>
        /// The argument is unused; every call toggles aiming through MyInputAim.
        /// </summary>
        public void InputFIRE2(bool input)
        {
            MyInputAim();
        }


        public void InputFIRE3(bool input)
        {
            runInput = input;
        }

        public void InputSWIM(bool input)
        {
            SWIMbool = input;
        }

        void UpdateStates_Update()
        {
            //Using the void to update booleans according to the Input

            states.states.isAiming = aimInput;
            // Shooting needs aiming and fire held together, and underwater needs being on water
            // with swim held; the other flags copy input directly.
            states.states.isShooting = states.states.isAiming && fireInput;
            states.states.isCrouching = crouchInput;
            states.states.isRunning = runInput;
            states.states.isUnderwater = states.states.isOnWater && swimInput;

        }

        void HandleAimAnimation()//aiming control stuff
        {
            Ray r = new Ray(camHolder.cameraTrans.position, camHolder.cameraTrans.forward);
            // The aim target is the point 30 units ahead along the camera's forward ray.
            states.inp.aimPosition = r.GetPoint(30);
        }

        void GetInput_Fixed()
        {
            horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
            vertical = CrossPlatformInputManager.GetAxis("Vertical");
        }

        void UpdateStates_Fixed()
        {
            states.inp.horizontal = horizontal;
            states.inp.vertical = vertical;

            // Sum of the absolute axes, capped at 1: horizontal 0.6 and vertical 0.7 give 1.3,
            // stored as 1, while 0.3 alone gives 0.3.
            states.inp.moveAmount = Mathf.Clamp01(Mathf.Abs(horizontal) + Mathf.Abs(vertical));
            Vector3 v = Vector3.zero;
            if (camHolder != null)
            {
                v = camHolder.transform.forward * vertical;
                v += camHolder.transform.right * horizontal;
                // Flattening before Normalize keeps speed independent of camera pitch and makes
                // diagonal input as fast as straight input; speed scaling comes from moveAmount
                // instead.
                v.y = 0;
            }
            v.Normalize();
            states.inp.moveDirection = v;
            states.inp.rotateDirection = camHolder.transform.forward;

        }

       

        public void SwitchMainWeapon()
        {
            RunTimeWeapons rw = states.weaponManager.mainWeapon;
            // Does nothing if this weapon is already equipped or the character is aiming.
            // Otherwise it hides the current model, equips the new one and plays the Switch state
            // at once.
            if (states.weaponManager.curWeapon == rw ||states.states.isAiming == true)
            {
                return;
            }

            states.weaponManager.curWeapon.modelInstance.SetActive(false);
            states.EquipRuntimeWeapon(rw);
            states.anim.CrossFade("Switch", 0);
          
        }

        public void SwitchSecondaryWeapon()
        {
            RunTimeWeapons rw = states.weaponManager.secondaryWeapon;
            if (states.weaponManager.curWeapon == rw || states.states.isAiming == true)
            {
                return;
            }

            states.weaponManager.curWeapon.modelInstance.SetActive(false);
            states.EquipRuntimeWeapon(rw);
            states.anim.CrossFade("Switch", 0);
        }
    }
}
