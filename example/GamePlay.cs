// The play scene: the level manager with its levels, the managers, the camera rig, the UI, and the player with
// a controller for each form.
using System.Collections.Generic;
using System.Reflection;
using FENRARA;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using WeaponData = FENRARA.Weapon;

public static partial class Scenes
{
    public const int LevelCount = 4;
    public const int BodyLayer = 8, PlayerLayer = 9;

    /// <summary>Sets a serialized field, private or not, as the scene file would.</summary>
    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static CanvasGroup Group(string name, GameObject canvas, bool shown)
    {
        CanvasGroup g = Add<CanvasGroup>(name, canvas);
        g.alpha = shown ? 1f : 0f;
        g.blocksRaycasts = shown;
        return g;
    }

    static T Prefab<T>(string name) where T : Component
    {
        T c = Add<T>(name);
        Engine.MakePrefab(c.gameObject);
        return c;
    }

    static AudioSource Sound(string name, GameObject parent, string clip = null)
    {
        AudioSource s = Add<AudioSource>(name, parent);
        s.playOnAwake = false;
        if (clip != null)
            s.clip = new AudioClip { name = clip };
        return s;
    }

    static Animator Animated(string name, GameObject parent, bool active = false)
    {
        return Add<Animator>(name, parent, active);
    }

    /// <summary>A ship: hull box, floating body, cannons firing cannon balls; AI ships sail themselves.</summary>
    public static BattleShip Ship(string name, GameObject parent, Vector3 position, BattleShip.ShipType type, bool ai, float health = 200f)
    {
        GameObject go = Obj(name, parent, true, position.x, position.y, position.z);
        go.layer = BodyLayer;
        go.tag = ai && type == BattleShip.ShipType.Enemy ? "Enemy" : ai ? "Ally" : "Player";
        go.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 10f);
        BattleShip ship = go.AddComponent<BattleShip>();
        go.GetComponent<Rigidbody>().drag = 1f;
        ship.Type = type;
        ship.AIShipController = ai;
        ship.sailSpeed = 0.1f;
        ship.sailThreshold = 0.5f;
        ship.steerSpeed = 1f;
        ship.steerThreshold = 0.5f;
        go.AddComponent<AudioSource>().clip = new AudioClip { name = "ShipEngine" };
        Missile ball = Prefab<Missile>("CannonBall");
        // The trigger meets hulls for Missile; the solid sphere brings the ball to rest where it lands.
        ball.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        ball.gameObject.AddComponent<SphereCollider>();
        Rigidbody ballBody = ball.gameObject.AddComponent<Rigidbody>();
        ParticleSystem flash = Prefab<ParticleSystem>("MuzzleFlash");
        for (int side = -1; side <= 1; side += 2)
        {
            Cannon cannon = Add<Cannon>(side < 0 ? "CannonLeft" : "CannonRight", go);
            cannon.transform.localPosition = new Vector3(side * 3f, 2.5f, 0f);
            cannon.cannonProjectile = ballBody;
            cannon.muzzleFlash = flash.gameObject;
            cannon.aimThreshold = 2f;
            Set(cannon, "muzzlePoint", Obj("Muzzle", cannon.gameObject, true, 0f, 0f, 1f).transform);
        }
        if (ai)
        {
            go.AddComponent<Health>().StartingHealth = health;
            go.AddComponent<AIBattleShip>();
            go.AddComponent<bl_MiniMapItem>();
        }
        return ship;
    }

    public static void GamePlay()
    {
        // The world: land whose top is at 5, a pier into the sea, and the sea (Water layer, its surface solid at 0) from x = 0 on.
        BoxCollider ground = Add<BoxCollider>("Ground");
        ground.transform.localPosition = new Vector3(-100f, 2.5f, 0f);
        ground.size = new Vector3(200f, 5f, 400f);
        BoxCollider pier = Add<BoxCollider>("Pier");
        pier.transform.localPosition = new Vector3(20f, 4.5f, 0f);
        pier.size = new Vector3(40f, 1f, 40f);
        BoxCollider water = Add<BoxCollider>("Water");
        water.gameObject.layer = 4;
        water.transform.localPosition = new Vector3(1000f, -0.5f, 0f);
        water.size = new Vector3(2000f, 1f, 2000f);

        // Managers.
        LevelManager levels = Add<LevelManager>("LevelManager");
        AllRef refs = Add<AllRef>("AllRef");
        Add<InputManager>("InputManager");
        SoundManager sounds = Add<SoundManager>("SoundManager");
        sounds.fireSound = new AudioClip { name = "Fire" };
        sounds.missileLaunch = new AudioClip { name = "MissileLaunch" };
        sounds.blast = new AudioClip { name = "Blast" };
        sounds.death = new AudioClip { name = "Death" };
        sounds.transformingSound = new AudioClip { name = "Transforming" };
        EffectsManager effects = Add<EffectsManager>("EffectsManager");
        effects.explosionEffect = Prefab<ParticleSystem>("Explosion");
        effects.deathEffect = Prefab<ParticleSystem>("ShipDeath");
        Add<TouchPad>("TouchPad");

        // Camera rig: the root follows the target, the main camera is its child and shakes.
        CameraManager rig = Add<CameraManager>("CameraRig");
        foreach (string id in new[] { "Human", "HumanAiming", "Ship", "ShipAiming", "Submarine", "Car", "Jet", "Rino", "TransformationState", "DeathState", "CharacterAiming", "CharacterNormal", "Normal" })
            rig.states.Add(new CameraState { id = id, pivot = new Vector3(id.Contains("Aiming") ? 1f : 0f, 2f, 0f), distance = id.StartsWith("Ship") || id == "Jet" ? 20f : 6f, lookAtHeight = 1.5f });
        Camera cam = MainCamera(rig.gameObject, -6f);
        cam.gameObject.AddComponent<Shaker>();
        rig.cameraTrans = cam.transform;

        // UI.
        GameObject canvas = Obj("Canvas");
        Game_Dialogues ui = new Game_Dialogues();
        ui.Timer = Obj("Timer", canvas);
        ui.Timer_txt = Label("TimerText", "", ui.Timer);
        ui.GameExit = Obj("GameExit", canvas, false);
        ButtonTo("YesButton", ui.GameExit, levels.MainMenu);
        ButtonTo("NoButton", ui.GameExit, () => ui.GameExit.SetActive(false));
        ui.Instruction_Panel = Obj("InstructionPanel", canvas, false);
        ui.InstructionText = Label("InstructionText", "", ui.Instruction_Panel);
        ButtonTo("CloseButton", ui.Instruction_Panel, levels.HideInstruction);
        ui.LevelFailed = Obj("LevelFailed", canvas, false);
        ui.LevelComplete = Obj("LevelComplete", canvas, false);
        ButtonTo("NextButton", ui.LevelComplete, levels.NextLevel);
        ui.FinalComplete = Obj("FinalComplete", canvas, false);
        foreach (GameObject result in new[] { ui.LevelFailed, ui.LevelComplete, ui.FinalComplete })
        {
            ButtonTo("RetryButton", result, levels.RetryLevel);
            ButtonTo("MenuButton", result, levels.MainMenu);
        }
        ui.LoadingScreen = Obj("LoadingScreen", canvas, false);
        levels.Game_Elements = ui;
        GameObject sfx = Obj("SFX");
        levels.SFX_Elements = new SFX_Objects
        {
            Background_SFX = Sound("Music", sfx, "Music").gameObject,
            FXAudioSource = Sound("FX", sfx),
            LevelCompleteSFX = new AudioClip { name = "LevelComplete" },
            LevelFailedSFX = new AudioClip { name = "LevelFailed" },
            CoundDownSFX = Sound("CountDown", sfx, "CountDown").gameObject,
        };
        // The music and the countdown play, looping, whenever they are switched on.
        foreach (GameObject music in new[] { levels.SFX_Elements.Background_SFX, levels.SFX_Elements.CoundDownSFX })
        {
            AudioSource source = music.GetComponent<AudioSource>();
            source.playOnAwake = source.loop = true;
        }
        levels.SFX_Elements.CoundDownSFX.SetActive(false);

        // The player: Character with Health, and one controller object for each form.
        GameObject player = Obj("Player");
        Character character = player.AddComponent<Character>();
        character.GetComponent<Health>().StartingHealth = 100f;
        character.Cam = rig;
        // A little above the swimmer's water line (StatesManager.underWaterValue, 4), so a swimmer counts as in the water.
        character.waterHeight = 4.5f;
        character.waterDetectDistance = 20f;
        character.deathUIPack = Group("DeathUIPack", canvas, true);
        character.humanoidUI = Group("HumanoidUI", canvas, true);
        character.humanoidUISwim = Group("HumanoidSwimUI", canvas, true);
        character.shipUI = Group("ShipUI", canvas, false);
        character.submarineUI = Group("SubmarineUI", canvas, false);
        character.joyStickGroup = Group("JoyStick", canvas, true);
        character.carUI = Group("CarUI", canvas, false);
        character.JetUI = Group("JetUI", canvas, false);
        character.RinoUI = Group("RinoUI", canvas, false);
        character.transformToSubBTN = ButtonTo("ToSubmarineButton", canvas, character.ChangeToSubmarineFromTransformer, false).gameObject;
        character.transformToShipBTN = ButtonTo("ToShipButton", canvas, character.ChangeToShipFromTransformer, false).gameObject;
        // The ship's own button in its UI turns it back.
        character.transformToShipBTN2 = ButtonTo("ToShipButton2", character.shipUI.gameObject, character.ChangeToTransformerFromShip).gameObject;
        character.BombBTN = ButtonTo("BombButton", character.humanoidUI.gameObject, character.JumpAttack).gameObject;
        character.crossHiar = Obj("Crosshair", canvas).transform;
        character.healthSlider = Add<Slider>("HealthSlider", canvas);
        character.healthSlider.maxValue = 100f;
        character.enemyHealthSlider = Add<Slider>("EnemyHealthSlider", canvas);
        character.allyHealthSlider = Add<Slider>("AllyHealthSlider", canvas);
        character.bomb = Prefab<Transform>("Bomb").gameObject;

        GameObject humanoid = Humanoid(player, rig);
        character.humanoidController = humanoid;
        character.shipController = Ship("ShipController", player, Vector3.zero, BattleShip.ShipType.Ally, false).gameObject;
        character.submarineController = Form("SubmarineController", player);
        // Nothing moves the submarine: it stays where it dived.
        character.submarineController.GetComponent<Rigidbody>().useGravity = false;
        character.carController = Car(player);
        character.jetController = Jet(player, character.JetUI.gameObject);
        character.rinoController = Rino(player, rig);
        GameObject robot = Robot(player);
        character.shipController.SetActive(false);
        character.shipToHumanTransformOBJ = Animated("ShipTransformation", player).gameObject;
        character.submarineToHumanTransformOBJ = Animated("SubmarineTransformation", player).gameObject;
        character.carToHumanTransformOBJ = Animated("CarTransformation", player).gameObject;
        character.jetToHumanTransformOBJ = Animated("JetTransformation", player).gameObject;
        character.rinoToHumanTransformOBJ = Animated("RinoTransformation", player).gameObject;
        character.bikeAimator = Animated("DemoTransformation", player);
        character.DemoTransformation = character.bikeAimator.gameObject;
        // T flips between the walking robot (change true: index 1, first UI group) and the ship.
        character.controllers = new[] { character.shipController, robot, humanoid };
        character.UITypes = new[] { character.humanoidUI, character.shipUI };
        rig.target = humanoid.transform;

        bl_MiniMap minimap = Add<bl_MiniMap>("MiniMap");
        minimap.m_Target = humanoid;
        GameObject sounds2 = Obj("PlayerSounds");
        refs.inputhadler = humanoid.GetComponent<InputHadler>();
        refs.PlayerMain = player;
        refs.PlayerHealth = character.GetComponent<Health>();
        refs.OnDeathUIOBJ = Group("DeathScreen", canvas, false).gameObject;
        refs.charactermanager = character;
        refs.CameraManagerObj = rig.gameObject;
        refs.EnemyHealthSlider = character.enemyHealthSlider;
        refs.blminimap = minimap;
        refs.cutscene = Obj("Cutscene", null, false);
        refs.cutsceneEnemies = Obj("CutsceneEnemies", refs.cutscene);
        refs.CharacterMainCamera = cam;
        refs.FXPlayerSound = Sound("PlayerFire", sounds2, "Fire");
        refs.TransformingSound = Sound("Transforming", sounds2, "Transforming");
        refs.MissleLaunchSound = Sound("MissileLaunch", sounds2, "MissileLaunch");
        refs.FXRino = Sound("RinoHit", sounds2, "RinoHit");

        levels.PlayerMain = player;
        levels.Levels = new Level_Data[LevelCount];
        GameObject all = Obj("Levels");
        for (int i = 0; i < LevelCount; i++)
        {
            GameObject level = Obj("Level" + (i + 1), all, false);
            levels.Levels[i] = new Level_Data { LevelObject = level, SpawnPoint = Obj("SpawnPoint", level, true, 5f, 5f, 0f).transform, Objective = 1 };
        }
        Training(levels.Levels[0], canvas);
        SeaBattle(levels.Levels[1]);
        LandBattle(levels.Levels[2]);
        FinalBattle(levels.Levels[3]);
    }

    /// <summary>A form's object: inactive, tagged Player, a body and a box (of this height, from the pivot up when lifted).</summary>
    static GameObject Form(string name, GameObject player, float height = 2f, bool lifted = false)
    {
        GameObject go = Obj(name, player, false);
        go.tag = "Player";
        go.layer = BodyLayer;
        go.AddComponent<Rigidbody>();
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(2f, height, 4f);
        box.center = new Vector3(0f, lifted ? height / 2f : 0f, 0f);
        return go;
    }

    /// <summary>The walking robot: camera-relative movement with a normal and an aiming state, snapped to the ground.</summary>
    static GameObject Robot(GameObject player)
    {
        GameObject go = Form("RobotController", player, 2f, true);
        go.AddComponent<Animator>();
        TPSController tps = go.AddComponent<TPSController>();
        tps.groundCheckDistance = 1.5f;
        tps.charStates = new List<CharStates>
        {
            new CharStates { stateId = "Normal", moveSpeed = 1f, turnSpeed = 10f, jumpPower = 5f },
            new CharStates { stateId = "Aiming", moveSpeed = 0.5f, turnSpeed = 10f, jumpPower = 5f },
        };
        return go;
    }

    /// <summary>The rhino: moves by the rig, a horn trigger in front that RinoHit opens for a moment.</summary>
    static GameObject Rino(GameObject player, CameraManager rig)
    {
        // The box reaches above the ground ray's start (2.5 up), so the ray does not land on the rhino's own back.
        GameObject go = Form("RinoController", player, 3f, true);
        go.AddComponent<Animator>();
        SphereCollider horn = go.AddComponent<SphereCollider>();
        horn.isTrigger = true;
        horn.center = new Vector3(0f, 1f, 3f);
        horn.radius = 1.5f;
        horn.enabled = false;
        DeerControllers deer = go.AddComponent<DeerControllers>();
        deer.moveSpeed = 12f;
        deer.rotateSpeed = 5f;
        deer.camHolder = rig;
        deer.states = new DeerStates();
        return go;
    }

    /// <summary>The jet: no gravity, speed from the slider in the jet's UI, engine sound, a hitscan gun on Fire1.</summary>
    static GameObject Jet(GameObject player, GameObject ui)
    {
        GameObject go = Form("JetController", player);
        Rigidbody body = go.GetComponent<Rigidbody>();
        body.useGravity = false;
        body.drag = 1f;
        AudioSource engine = go.AddComponent<AudioSource>();
        engine.playOnAwake = false;
        engine.loop = true;
        engine.clip = new AudioClip { name = "JetEngine" };
        AirCraft jet = go.AddComponent<AirCraft>();
        jet.pitch = 1f;
        jet.yaw = 30f;
        jet.roll = 15f;
        // Each physics step adds the slider's value to the speed; with drag 1 the jet cruises at 50 x value.
        jet.speedSlider = Add<Slider>("SpeedSlider", ui);
        jet.speedSlider.value = 0.2f;
        Weapons gun = FormGun<Weapons>(go, 3f, out ParticleSystem tracer);
        gun.power = 10f;
        gun.fireRate = 0.2f;
        gun.bulletLife = 1f;
        gun.shootEffect = tracer;
        return go;
    }

    /// <summary>The car: a hitscan gun on the Shoot button, and the bike camera following it.</summary>
    static GameObject Car(GameObject player)
    {
        GameObject go = Form("CarController", player);
        go.GetComponent<Rigidbody>().mass = 1000f;
        Weapon gun = FormGun<Weapon>(go, 3f, out ParticleSystem tracer);
        gun.power = 25f;
        gun.fireRate = 0.5f;
        gun.bulletLife = 1f;
        gun.shootEffect = tracer;
        // Apart from the car, as a follow camera is: a child would turn with the car and read a tilted heading.
        MyBikeCam cam = Add<MyBikeCam>("BikeCam");
        cam.target = go.transform;
        cam.lineOfSightMask = 1;
        cam.distance = 8f;
        cam.height = 2f;
        return go;
    }

    /// <summary>A form's gun ahead of its box, with a tracer effect.</summary>
    static T FormGun<T>(GameObject form, float z, out ParticleSystem tracer) where T : Component
    {
        T gun = Add<T>("Gun", form);
        gun.transform.localPosition = new Vector3(0f, 0f, z);
        tracer = Add<ParticleSystem>("Tracer", gun.gameObject);
        var main = tracer.main;
        main.loop = false;
        main.duration = 0.1f;
        main.startSpeed = 100f;
        return gun;
    }

    /// <summary>The humanoid: input and states, a model with a right hand and ragdoll bones, a main and a secondary gun.</summary>
    static GameObject Humanoid(GameObject player, CameraManager rig)
    {
        GameObject go = Obj("HumanoidController", player);
        go.tag = "Player";
        go.layer = PlayerLayer;
        go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "TPSAnimatorContoller" };
        CapsuleCollider body = go.AddComponent<CapsuleCollider>();
        body.center = new Vector3(0f, 1f, 0f);
        body.radius = 0.4f;
        body.height = 2f;
        SphereCollider jumpHit = go.AddComponent<SphereCollider>();
        jumpHit.isTrigger = true;
        jumpHit.radius = 5f;
        jumpHit.enabled = false;
        StatesManager states = go.AddComponent<StatesManager>();
        states.states = new ControllerStates();
        states.inp = new InputVariables();
        states.stats = new ControllerStats();
        states.weaponManager = new WeaponManager { mainWeaponId = "rifle", secondaryWeaponID = "pistol" };
        states.r_manager = ScriptableObject.CreateInstance<ResourcesManager>();
        states.r_manager.runTime = ScriptableObject.CreateInstance<RunTimeReferences>();
        states.r_manager.all_Weapons = new[] { Gun("rifle", 0.1f, 30), Gun("pistol", 0.4f, 12) };

        Animator model = Add<Animator>("RobotModel");
        model.avatar = new Avatar { name = "RobotAvatar" };
        foreach (string bone in new[] { "Hips", "Spine", "RightHand" })
        {
            GameObject b = Obj(bone, model.gameObject, true, bone == "RightHand" ? 0.4f : 0f, bone == "Hips" ? 1f : 1.4f, 0f);
            b.tag = "Player";
            b.layer = PlayerLayer;
            b.AddComponent<Rigidbody>();
            b.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
        }
        states.activeModel = Engine.MakePrefab(model.gameObject);

        InputHadler input = go.AddComponent<InputHadler>();
        input.PlayerController = go;
        input.camHolder = rig;
        input.states = states;
        return go;
    }

    static WeaponData Gun(string id, float fireRate, int magazine)
    {
        WeaponData w = ScriptableObject.CreateInstance<WeaponData>();
        w.id = id;
        w.fireRate = fireRate;
        w.magazineAmmo = magazine;
        w.weaponType = id == "rifle" ? 1 : 2;
        // The holder under the hand faces the hand's right; turned back, the barrel points ahead of the body.
        w.startRot_atHand = new Vector3(0f, -90f, 0f);
        w.recoilSpeed = 2f;
        w.recoilY = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.05f), new Keyframe(1f, 0f));
        w.recoilZ = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.1f), new Keyframe(1f, 0f));
        WeaponHook hook = Add<WeaponHook>(id);
        hook.laserPoint = Obj("LaserPoint", hook.gameObject, true, 0f, 0f, 0.6f).transform;
        hook.laserLine = hook.laserPoint.gameObject.AddComponent<LineRenderer>();
        hook.muzzleFlash = hook.laserPoint.gameObject.AddComponent<ParticleSystem>();
        Add<MeshRenderer>("Barrel", hook.gameObject);
        w.gunPrefab = Engine.MakePrefab(hook.gameObject);
        return w;
    }

    /// <summary>Level 1, the training: its steps in order, an ammo pickup and one enemy ship to sink.</summary>
    static void Training(Level_Data data, GameObject canvas)
    {
        GameObject level = data.LevelObject;
        data.Objective = 2;
        data.Instruction = "Training: follow the steps at the top of the screen.";
        TutorialManager training = level.AddComponent<TutorialManager>();
        training.expText = Label("TrainingText", "", canvas);
        training.loading = Obj("TrainingLoading", canvas, false);
        MovementTutorial move = Add<MovementTutorial>("Move", level);
        move.movementTime = 1f;
        move.explanation = "Move with the joystick";
        KeyTutorial keys = Add<KeyTutorial>("Keys", level);
        keys.order = 1;
        keys.keys = new List<string> { "T", "Fire2", "Fire1" };
        keys.explanation = "Press T to transform, then aim (Fire2) and fire (Fire1)";
        DestroyEnemyShip destroy = Add<DestroyEnemyShip>("DestroyShip", level);
        destroy.order = 2;
        destroy.EnemyToDestroy = 1;
        destroy.explanation = "Sink the enemy ship";
        PickUpTutorial pick = Add<PickUpTutorial>("PickUp", level);
        pick.order = 3;
        pick.explanation = "Pick up the ammo box";
        GameObject ammo = Obj("AmmoBox", level, true, 5f, 0f, 36f);
        BoxCollider box = ammo.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(8f, 2f, 2f);
        ammo.AddComponent<AmmoPickup>();
        // A target ship straight ahead of the swimmer off the pier, where the ship's aim falls: it turns but neither sails
        // nor fires.
        BattleShip target = Ship("TrainingEnemyShip", level, new Vector3(5f, 0f, 45f), BattleShip.ShipType.Enemy, true, 100f);
        target.sailSpeed = 0f;
        target.GetComponent<AIBattleShip>().firingRange = 0f;
    }

    /// <summary>Level 2, timed: two enemy ships and an ally ship at sea.</summary>
    static void SeaBattle(Level_Data data)
    {
        data.isTimeBased = true;
        data.LevelTime = 90f;
        data.Objective = 2;
        data.Instruction = "Sink both enemy ships before time runs out. Keep the ally ship afloat.";
        Ship("EnemyShip1", data.LevelObject, new Vector3(150f, 0f, 40f), BattleShip.ShipType.Enemy, true);
        Ship("EnemyShip2", data.LevelObject, new Vector3(150f, 0f, -40f), BattleShip.ShipType.Enemy, true);
        Ship("AllyShip", data.LevelObject, new Vector3(30f, 0f, 20f), BattleShip.ShipType.Ally, true);
    }
}
