// The play scene's land levels: enemies on foot, in the air and on the road, and the effects around them.
using UnityEngine;
using UnityEngine.AI;
using ValraTix;

public static partial class Scenes
{
    /// <summary>Level 3, timed: soldiers, a helicopter, a chase car, a missile, a force shield and a spot light.</summary>
    static void LandBattle(Level_Data data)
    {
        GameObject level = data.LevelObject;
        data.isTimeBased = true;
        data.LevelTime = 120f;
        data.Objective = 4;
        data.Instruction = "Down both soldiers, the helicopter and the chase car before it reaches the end of the road.";
        data.SpawnPoint.localPosition = new Vector3(-10f, 5f, 0f);
        GameObject impact = Prefab<ParticleSystem>("BulletImpact").gameObject;

        // The camp to the west: two soldiers walking their rounds and a helicopter circling above.
        Soldier("Soldier1", level, impact, false, new Vector3(-70f, 5f, -20f), new Vector3(-90f, 5f, -20f), new Vector3(-90f, 5f, 20f));
        Soldier("Soldier2", level, impact, false, new Vector3(-90f, 5f, 20f), new Vector3(-70f, 5f, 20f), new Vector3(-70f, 5f, -20f));
        Patrol heli = Soldier("Helicopter", level, impact, true, new Vector3(-60f, 20f, 30f), new Vector3(-100f, 20f, 30f), new Vector3(-100f, 20f, -30f), new Vector3(-60f, 20f, -30f));
        heli.GetComponent<Health>().StartingHealth = 300f;
        HeliWingsRotator rotor = Add<HeliWingsRotator>("Rotor", heli.gameObject);
        rotor.transform.localPosition = new Vector3(0f, 1.8f, 0f);
        rotor.speed = 720f;

        // The chase car drives south to north along the far road; reaching the END trigger loses the level.
        GameObject end = Obj("RoadEnd", level, true, -150f, 5f, 60f);
        end.tag = "END";
        BoxCollider endZone = end.AddComponent<BoxCollider>();
        endZone.isTrigger = true;
        endZone.size = new Vector3(8f, 4f, 4f);
        GameObject car = Enemy("ChaseCar", level, new Vector3(-150f, 5f, -40f), 150f);
        BoxCollider carBody = car.AddComponent<BoxCollider>();
        carBody.center = new Vector3(0f, 0.8f, 0f);
        carBody.size = new Vector3(2f, 1.5f, 4f);
        car.AddComponent<NavMeshAgent>().speed = 2f;
        ChaseCarAI chase = car.AddComponent<ChaseCarAI>();
        chase.LastPos = end;
        chase.smoke = Add<ParticleSystem>("Smoke", car, false).gameObject;

        // A missile hung over the road as a trap for the car: an enemy running into it takes 100 at once;
        // anything else touching it sets it off 8 s later.
        GameObject missile = Obj("Missile", level, true, -150f, 6.4f, 10f);
        missile.AddComponent<SphereCollider>().isTrigger = true;
        missile.AddComponent<Rigidbody>().useGravity = false;
        missile.AddComponent<Missile>();

        // A force shield wall north of the spawn; the turret behind it shoots a ball at the pointer (Fire1).
        GameObject shield = Obj("ForceShield", level, true, -20f, 10f, 45f);
        shield.AddComponent<BoxCollider>().size = new Vector3(40f, 10f, 1f);
        shield.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "ForceShield" };
        shield.AddComponent<ForceShieldImpactDetection>();
        ForceShieldShootBall turret = Add<ForceShieldShootBall>("ShieldTurret", level);
        turret.transform.localPosition = new Vector3(-20f, 7f, 60f);
        turret.origshoot = turret.transform;
        Rigidbody ball = Prefab<Rigidbody>("ShieldBall");
        ball.gameObject.AddComponent<SphereCollider>().radius = 0.25f;
        ball.gameObject.AddComponent<ForceShieldDestroyBall>();
        turret.bullet = ball;

        // A watchtower at the camp with a searchlight pointing down at the ground.
        GameObject tower = Obj("Watchtower", level, true, -80f, 5f, 0f);
        VolumtericLightMesh beam = Add<VolumtericLightMesh>("SearchLight", tower);
        beam.transform.localPosition = new Vector3(0f, 12f, 0f);
        beam.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        Light light = beam.GetComponent<Light>();
        light.spotAngle = 40f;
        light.range = 20f;
        light.color = new Color(1f, 0.95f, 0.8f, 1f);
    }

    /// <summary>Level 4, the last one: sink the flagship.</summary>
    static void FinalBattle(Level_Data data)
    {
        data.Objective = 1;
        data.Instruction = "Final battle: sink the enemy flagship.";
        Ship("Flagship", data.LevelObject, new Vector3(150f, 0f, 0f), BattleShip.ShipType.Enemy, true, 400f);
    }

    /// <summary>An enemy body: tag Enemy on the Body layer, a rigidbody, health and a map icon.</summary>
    static GameObject Enemy(string name, GameObject level, Vector3 at, float health)
    {
        GameObject go = Obj(name, level, true, at.x, at.y, at.z);
        go.tag = "Enemy";
        go.layer = BodyLayer;
        go.AddComponent<Rigidbody>();
        go.AddComponent<Health>().StartingHealth = health;
        go.AddComponent<bl_MiniMapItem>();
        return go;
    }

    /// <summary>A ranged soldier (or a hovering helicopter with a trigger box) that patrols the points from the first.</summary>
    static Patrol Soldier(string name, GameObject level, GameObject impact, bool heli, params Vector3[] route)
    {
        GameObject go = Enemy(name, level, route[0], 100f);
        go.AddComponent<Animator>();
        go.AddComponent<NavMeshAgent>();
        if (heli)
        {
            go.GetComponent<Rigidbody>().useGravity = false;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(4f, 3f, 10f);
        }
        else
        {
            CapsuleCollider body = go.AddComponent<CapsuleCollider>();
            body.center = new Vector3(0f, 1f, 0f);
            body.radius = 0.4f;
        }
        Patrol patrol = go.AddComponent<Patrol>();
        patrol.isHelicoptor = heli;
        patrol.enemytype = Patrol.EnemyType.Range;
        patrol.StartChaseDistance = heli ? 40f : 30f;
        patrol.LoseDistance = heli ? 60f : 45f;
        patrol.AttackRange = heli ? 25f : 15f;
        patrol.Smoke = Obj("Smoke", go, false);
        patrol.points = new Transform[route.Length];
        for (int i = 0; i < route.Length; i++)
            patrol.points[i] = Obj(name + "Point" + (i + 1), level, true, route[i].x, route[i].y, route[i].z).transform;
        go.AddComponent<AudioSource>().playOnAwake = false;
        GunScript gun = go.AddComponent<GunScript>();
        gun.MuzzleFlash = Add<ParticleSystem>("MuzzleFlash", go);
        gun.MuzzleFlash.transform.localPosition = heli ? new Vector3(0f, -1f, 4f) : new Vector3(0.3f, 1.2f, 0.6f);
        gun.Impact = impact;
        gun.FireSound = new AudioClip { name = heli ? "HeliGun" : "Rifle" };
        gun.Damage = heli ? 3f : 2f;
        gun.FireRate = heli ? 4f : 2f;
        gun.Range = 80f;
        return patrol;
    }
}
