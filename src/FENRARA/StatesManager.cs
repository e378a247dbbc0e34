/*
 * Character controller driven by InputHadler. Tick runs each frame for rotation, animation,
 * shooting and water checks, and FixedTick runs each physics step for ground detection and
 * Rigidbody velocity. Both dispatch on curState, and only normal and swimming do work;
 * CheckIfUnderWater switches between those two by height. Init must run first and in order: it
 * builds the model and Animator, creates the Rigidbody, indexes weapons, builds and equips both
 * weapons and prepares the ragdoll. Once Die sets states.isDead, both ticks return immediately.
 */
using UnityEngine;

namespace FENRARA
{
    public class StatesManager : MonoBehaviour, IKillable
    {
        public ResourcesManager r_manager;
        public ControllerStates states;
        public ControllerStats stats;
        public InputVariables inp;
        public WeaponManager weaponManager;

        [HideInInspector]
        public Health health;
        [HideInInspector]
        public Transform weaponHolder;
        [HideInInspector]
        public AnimatorHook animHook;

        public GameObject activeModel;

        /// <summary>
        /// Heights compared with transform.position.y. Below underWaterValue the character counts
        /// as in water, and while swimming it is pulled toward aboveWaterValue.
        /// </summary>
        public float underWaterValue = 4f;
        public float aboveWaterValue = 3.5f;

        public Rigidbody rigid;
        public Collider controllerCollider;
        public Animator anim;

        public CharStates curState;

        [HideInInspector]
        public Transform referencesParent;
        [HideInInspector]
        public LayerMask ignoreLayers;

        public LayerMask ignoreGroundCheckLayers;
        [HideInInspector]
        public float delta;

        /// <summary>
        /// Seconds since the last shot, compared with the current weapon's fireRate in
        /// HandleAttacking.
        /// </summary>
        [HideInInspector]
        public float attackTimer;
        public float thrust = 200f;
        private Rigidbody[] rag_rigids;
        private Collider[] rag_cols;

        public bool debugAim;

        public void Init()
        {
            // Raycast masks: ignoreLayers excludes layer 9, and the ground check excludes layers
            // 4, 9 and 10.
            ignoreLayers = ~(1 << 9);
            ignoreGroundCheckLayers = ~((1 << 4) | (1 << 9) | (1 << 10));

            // Order matters. CreateModel creates animHook and the Rigidbody, r_manager must be
            // indexed before weapons are looked up, and the ragdoll scan needs the instantiated
            // model.
            CreateModel();

            animHook.Init(this);

            r_manager.Init();

            Init_WeaponManager();

            SetupRagdoll();
        }

        void CreateModel()
        {
            if (activeModel == null) return;

            // The prefab reference is replaced by its instance, which is parented under this
            // object at zero offset.
            GameObject newModel = Instantiate(activeModel, Vector3.zero, Quaternion.identity);
            activeModel = newModel;

            //Setup our model
            activeModel.transform.parent = this.transform;
            activeModel.transform.localPosition = Vector3.zero;
            activeModel.transform.localEulerAngles = Vector3.zero;

            SetupAnimator();
            AddReferences();
        }

        void SetupAnimator()
        {
            anim = this.gameObject.GetComponent<Animator>();
            Animator activeAnimator = activeModel.GetComponent<Animator>();

            // The model's avatar moves to the Animator on this object and the model's own Animator
            // is destroyed, so a single Animator on the root drives the model.
            anim.avatar = activeAnimator.avatar;

            Destroy(activeAnimator);

            animHook = this.gameObject.AddComponent<AnimatorHook>();
        }

        void AddReferences()
        {
            rigid = gameObject.AddComponent<Rigidbody>();
            // Drag 4 brakes the body when idle, and the movement methods set drag to 0 while
            // moving. Rotation is frozen because HandleRotationNormal sets the transform rotation
            // directly.
            rigid.drag = 4;
            rigid.angularDrag = 999;
            rigid.constraints = RigidbodyConstraints.FreezeRotation;
            controllerCollider = GetComponent<Collider>();
        }

        #region Ragdoll
        void SetupRagdoll()
        {
            // Pairs the i-th Rigidbody with the i-th Collider found under the model, so both
            // arrays are expected to line up one to one. Bones start kinematic with trigger
            // colliders, so they follow the animation without colliding.
            rag_rigids = activeModel.GetComponentsInChildren<Rigidbody>();
            rag_cols = activeModel.GetComponentsInChildren<Collider>();

            for (int i = 0; i < rag_rigids.Length; i++)
            {
                if (rag_rigids[i] == rigid)
                    continue;

                rag_rigids[i].isKinematic = true;
                rag_cols[i].isTrigger = true;
            }
        }

        /// <summary>
        /// Hands every ragdoll bone to physics by undoing SetupRagdoll; Die calls it after
        /// disabling the Animator.
        /// </summary>
        public void EnableRagdoll()
        {
            for (int i = 0; i < rag_rigids.Length; i++)
            {
                rag_rigids[i].isKinematic = false;
                rag_cols[i].isTrigger = false;
            }
        }

        #endregion

        public void Tick(float d)
        {
            if (states.isDead) return;

            delta = d;

            switch (curState)
            {
                case CharStates.normal:
                    // debugAim forces aiming every frame, overriding the value InputHadler wrote
                    // earlier in the same Update.
                    if (debugAim)
                        states.isAiming = true;

                    states.onGround = OnGround();
                    HandleRotationNormal();
                    HandleAnimationAll();
                    HandleAttacking();
                    // In the normal state the water check runs per frame, and in the swimming
                    // state it runs in FixedTick; either call can switch curState.
                    CheckIfUnderWater();
                    break;
                case CharStates.onAir:
                    break;
                case CharStates.cover:
                    break;
                case CharStates.Vaulting:
                    break;
                case CharStates.swimming:
                    HandleAnimationAll();
                    break;
            }
        }

        public void FixedTick(float d)
        {
            if (states.isDead) return;

            delta = d;

            switch (curState)
            {
                case CharStates.normal:
                    states.onGround = OnGround();
                    // Aiming uses the fixed aim speed without moveAmount scaling; otherwise
                    // HandleMovementNormal picks a speed from the flags.
                    if (states.isAiming)
                    {
                        HandleMovementAim();
                    }
                    else
                    {
                        HandleMovementNormal();
                    }
                    break;
                case CharStates.onAir:
                    break;
                case CharStates.cover:
                    break;
                case CharStates.Vaulting:
                    break;
                case CharStates.swimming:
                    states.onGround = OnGround();
                    CheckIfUnderWater();
                    if (states.isOnWater == true)
                    {
                        HandleWaterSurfaceMovement();
                        HandleRotationNormal();
                    }
                    break;

            }
        }

        void HandleMovementNormal()
        {
            // Drag drops to 0 while input exceeds 0.05 or while airborne, so drag does not eat the
            // set velocity and falls are not slowed; standing idle on the ground returns drag to
            // 4.
            if (inp.moveAmount > 0.05f || !states.onGround)
            {
                rigid.drag = 0f;
            }
            else
            {
                rigid.drag = 4;
            }

            // Airborne velocity is left to physics.
            if (!states.onGround)
                return;

            float speed = stats.moveSpeed;
            if (states.isRunning)
            {
                speed = stats.runSpeed;
            }
            // Checked last so it wins: running while crouched moves at aimSpeed, 2 with the
            // defaults, not runSpeed 7. For example, walking at moveAmount 0.5 gives 4 × 0.5 = 2
            // units per second.
            if (states.isAiming || states.isCrouching)
            {
                speed = stats.aimSpeed;
            }

            Vector3 v = inp.moveDirection;
            rigid.velocity = (v * (speed * inp.moveAmount));

        }

        void HandleMovementAim()
        {
            if (inp.moveAmount > 0.05f || !states.onGround)
            {
                rigid.drag = 0f;
            }
            else
            {
                rigid.drag = 4;
            }

            if (!states.onGround)
                return;

            float speed = stats.aimSpeed;
            // moveDirection is normalized, so any nonzero input moves at full aimSpeed, and zero
            // input gives zero velocity.
            rigid.velocity = (inp.moveDirection * speed);
        }

        void HandleRotationNormal()
        {
            if (states.isAiming == false)
            {
               
                // Without aiming, the character turns toward where it moves; while aiming,
                // rotateDirection keeps the camera forward set by InputHadler.
                inp.rotateDirection = inp.moveDirection;
            }
            Vector3 targetDir = inp.rotateDirection;
            targetDir.y = 0;
            // No input keeps the current facing and avoids calling LookRotation on a zero vector.
            if (targetDir == Vector3.zero)
                targetDir = this.transform.forward;

            Quaternion tr = Quaternion.LookRotation(targetDir);
            // The Slerp fraction is rotateSpeed × delta: 8 × 0.02 = 0.16 of the remaining angle
            // per call, so turning eases out.
            Quaternion targetRotation = Quaternion.Slerp(this.transform.rotation, tr, stats.rotateSpeed * delta);

            this.transform.rotation = targetRotation;
        }

        void HandleAnimationAll()
        {

            anim.SetBool("sprint", states.isRunning);
            anim.SetBool("aim", states.isAiming);
            anim.SetBool("crouch", states.isCrouching);
            anim.SetBool("onAir", !states.onGround);

            anim.SetFloat("moveAmount", inp.moveAmount);

            if (states.isAiming)
            {
                HandleAnimationAiming();
            }
            else
            {
                HandleAnimationNormal();
            }
        }

        void HandleAnimationNormal()
        {

            // Outside aiming, the blend tree sees only forward speed, damped over 0.15 seconds;
            // aiming feeds the raw axes for strafing.
            anim.SetFloat("vertical", inp.moveAmount, 0.15f, delta);
            anim.SetFloat("horizontal", 0,0.15f, delta);
        }

        void HandleAnimationAiming()
        {
            anim.SetFloat("horizontal", inp.horizontal, 0.15f, delta);
            anim.SetFloat("vertical", inp.vertical, 0.15f, delta);
        }

        bool OnGround()
        {
            bool r = false;

            Vector3 origin = this.transform.position;
            // The ray starts 0.6 above the feet and runs 0.7 down, so ground up to 0.1 below the
            // feet counts. A hit also snaps the character onto the hit point.
            origin.y += 0.6f;
            Vector3 dir = -Vector3.up;
            float dis = 0.7f;
            Debug.DrawRay(origin, dir * dis, Color.red);
            Ray ray = new Ray(origin, dir);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, dis, ignoreGroundCheckLayers))
            {
                this.transform.position = hit.point;

                r = true;
            }

            return r;
        }

        public void FootStep(string step)
        {

        }

        public void HandleAttacking()
        {
            // Requires an equipped weapon with a WeaponHook; Init equips the main weapon before
            // the first Tick.
            Transform laserPoint = weaponManager.curWeapon.wHook.laserPoint;
            Ray r = new Ray(laserPoint.position, laserPoint.forward);
            float fireRate = weaponManager.curWeapon.weaponActual.fireRate;

            // The laser shows while aiming once the timer is within 0.1 seconds of fireRate; with
            // a fireRate of 0.5 it stays hidden for the first 0.4 seconds after each shot.
            weaponManager.curWeapon.wHook.laserLine.enabled =
                states.isAiming
                && attackTimer > fireRate - 0.1f;
            if (states.isAiming)
            {
                weaponManager.curWeapon.wHook.laserLine.SetPosition(0, laserPoint.position);
                weaponManager.curWeapon.wHook.laserLine.SetPosition(1, r.GetPoint(30));
            }

            // The timer keeps growing while idle, so the first shot after a pause fires at once.
            // Each shot resets it to 0 and spends one round.
            attackTimer += delta;
            if (states.isShooting && attackTimer > fireRate)
            {
                animHook.RecoilAnim();
                weaponManager.curWeapon.wHook.Shoot();
                weaponManager.curWeapon.curAmmo--;
                attackTimer = 0;
            }
        }

        void CheckIfUnderWater()
        {
            if (this.transform.position.y < underWaterValue)
            {
                // The animator controller is swapped only on the transition into or out of water,
                // not on every call. While in water, the swim UI group is hidden and made
                // non-interactive.
                if (states.isOnWater == false)
                {
                    anim.runtimeAnimatorController = Resources.Load("SwimmingAnimator") as RuntimeAnimatorController;
                }
                Character.Instance.humanoidUISwim.alpha = 0;
                Character.Instance.humanoidUISwim.blocksRaycasts = false;
                curState = CharStates.swimming;
                states.isOnWater = true;
            }
            else
            {
                if (states.isOnWater == true)
                {
                    anim.runtimeAnimatorController = Resources.Load("TPSAnimatorContoller") as RuntimeAnimatorController;
                    Character.Instance.humanoidUISwim.alpha = 1;
                    Character.Instance.humanoidUISwim.blocksRaycasts = true;
                }
                curState = CharStates.normal;
                states.isOnWater = false;
            }
        }

        void HandleUnderwaterMovement()
        {
            rigid.drag = 0f;

            float underwaterSpeed = stats.moveSpeed * 2000;

            Vector3 v = inp.moveDirection;

            rigid.velocity = (v * (underwaterSpeed));

            HandleRotationUnderwater(v);
        }

        void HandleRotationUnderwater(Vector3 Dir)
        {
            if (states.isAiming == false)
            {
                inp.rotateDirection = Dir;
            }
            Vector3 targetDir = inp.rotateDirection;
            if (targetDir == Vector3.zero)
                targetDir = this.transform.forward;

            Quaternion tr = Quaternion.LookRotation(targetDir);
            Quaternion targetRotation = Quaternion.Slerp(this.transform.rotation, tr, stats.rotateSpeed * delta);

        }



        void HandleWaterSurfaceMovement()
        {
            Vector3 newPos = this.transform.position;
            newPos.y = aboveWaterValue;
            // Eases height toward aboveWaterValue each step. Horizontal movement uses moveSpeed
            // scaled by moveAmount, like normal movement but without the run or crouch changes.
            this.transform.position = Vector3.Lerp(this.transform.position, newPos, 1f * Time.deltaTime);


            if (inp.moveAmount > 0.05f)
            {
                rigid.drag = 0f;
            }
            else
            {
                rigid.drag = 4;
            }

            float speed = stats.moveSpeed;

            Vector3 v = inp.moveDirection;
            rigid.velocity = (v * (speed * inp.moveAmount));
        }

        #region Weapon Related



        void Init_WeaponManager()
        {
            // Both slots are built with inactive models before the main weapon is equipped and
            // shown.
            CreateRuntimeWeapon(weaponManager.mainWeaponId, ref weaponManager.mainWeapon);
            CreateRuntimeWeapon(weaponManager.secondaryWeaponID, ref weaponManager.secondaryWeapon);
            EquipRuntimeWeapon(weaponManager.mainWeapon);
        }

        void CreateRuntimeWeapon(string id, ref RunTimeWeapons slot)
        {
            Weapon w = r_manager.GetWeapon(id);

            RunTimeWeapons rw = r_manager.runTime.WeaponToRunTimeWeapons(w);

            GameObject ins = Instantiate(w.gunPrefab);
            rw.modelInstance = ins;
            rw.weaponActual = w;

            rw.wHook = ins.GetComponent<WeaponHook>();

            ins.SetActive(false);

            // Each weapon gets its own holder under the right-hand bone, turned to face the bone's
            // right axis; the gun's local rotation then comes from startRot_atHand.
            Transform parent = anim.GetBoneTransform(HumanBodyBones.RightHand);
            GameObject holder = new GameObject();
            holder.transform.parent = parent;
            holder.transform.localPosition = Vector3.zero;
            holder.transform.rotation = Quaternion.LookRotation(parent.right);

            ins.transform.parent = holder.transform;
            ins.transform.localPosition = Vector3.zero;
            ins.transform.localEulerAngles = w.startRot_atHand;

            slot = rw;
        }

        /// <summary>
        /// Does not hide the previous weapon; InputHadler's switch methods hide it before calling
        /// this.
        /// </summary>
        public void EquipRuntimeWeapon(RunTimeWeapons rw)
        {
            rw.modelInstance.SetActive(true);

            animHook.EquipWeapon(rw);

            anim.SetInteger("weaponType", rw.weaponActual.weaponType);

            weaponManager.curWeapon = rw;
        }


        #endregion


        public void Die()
        {
            Debug.LogError("Trying to call Die - Character InpuHandler");
            // Only the humanoid controller reacts; otherwise death is ignored and the character
            // stays alive.
            if (AllRef.instance.charactermanager.currenctControllerType != "Humanoid")
            {
                return;
            }
            Debug.LogError("Die has run - Character InpuHandler");
            // Global loss handling runs before the local ragdoll: the player is flagged dead, the
            // death camera is set, the UI group is faded, the game status is set and the level
            // check is called.
            AllRef.instance.PlayerHealth.IsDead = true;
            AllRef.instance.CameraManagerObj.GetComponent<CameraManager>().ChangeState("DeathState");
            AllRef.instance.OnDeathUIOBJ.GetComponent<CanvasGroup>().alpha = 0;
            GameManager.Instance.GameStatus = "Loose";
            LevelManager.Instance.OnLevelCheck();

            Debug.LogError("You are dead ass - InpuHandler");
            states.isDead = true;
            // The Animator is disabled so it stops posing bones that the ragdoll now moves.
            anim.enabled = false;

            EnableRagdoll();


            Transform barrelTrans = weaponManager.curWeapon.wHook.transform;

            if (barrelTrans != null)
            {
                // The current weapon is detached and given its own Rigidbody, with spin around its
                // right axis, a small upward velocity and a box collider on its mesh, so it drops
                // separately.
                barrelTrans.parent = null;

                barrelTrans.gameObject.AddComponent<Rigidbody>().angularVelocity = barrelTrans.transform.right * 20;
                barrelTrans.gameObject.GetComponent<Rigidbody>().velocity = Vector3.up;

                barrelTrans.GetComponentInChildren<MeshRenderer>().gameObject.AddComponent<BoxCollider>();
            }
        }

        public void Revive()
        {

        }


        public void OnTriggerEnter(Collider col)
        {
            // Enemy triggers touching this character get mass 8, a push of thrust along their own
            // up axis and 100 damage.
            if (col.tag == "Enemy")
            {
                print("taking damage" + col.name);
                col.GetComponentInParent<Rigidbody>().mass = 8;
                col.GetComponentInParent<Rigidbody>().AddForce(col.transform.up * thrust);
                col.GetComponentInParent<Health>().TakeDamage(100);
            }
        }
    }
}
