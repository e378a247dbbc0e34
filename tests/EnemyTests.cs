/*
 * Drives the enemy behaviours through the headless engine and checks them with xUnit. Each test
 * starts a level with Play, moves time on with Engine.Step or Engine.Run, then asserts on
 * component fields, the objectives count and the captured log. The constructor hooks Collect to
 * Unity's static log event and Dispose unhooks it, so log holds only the messages printed during
 * one test, including the "[audio]" lines used to check sounds. Find resolves names under the
 * current level, so it only works after Play has set CurrentLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using ValraTix;
using Xunit;
using Object = UnityEngine.Object;

// Enemy ships, the missile, soldiers and helicopter, the chase car, the force shield and
// the spot light, through the play scene as example/ builds it (Level2 at sea, Level3 on land); then their rules.
public class EnemyTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this list never carries messages over from an
    /// earlier test.
    /// </summary>
    readonly List<string> log = new List<string>();

    public EnemyTests() { Application.logMessageReceived += Collect; }

    /// <summary>
    /// The event is static, so without this every finished test object would stay subscribed, keep
    /// collecting and stay reachable.
    /// </summary>
    public void Dispose() { Application.logMessageReceived -= Collect; }

    void Collect(string message, string stack, LogType type) { log.Add(message); }

    /// <summary>The play scene at this level without the ally ship, past its 6 s cutscene, with the instruction hidden.</summary>
    static void Play(int level)
    {
        // Builds and starts the scene first, because the ally ship exists to be disabled only once
        // the scene is built.
        LevelTests.Play(level);
        // The ally's cannon balls, hitting or resting on the sea in its way, could sink the enemy ship under test.
        Engine.Find("Levels/Level2/AllyShip").SetActive(false);
        // Hiding the instruction matters because the panel holds Time.timeScale at 0, which would
        // freeze every enemy under test.
        LevelTests.SkipIntro();
    }

    /// <summary>
    /// For example, with CurrentLevel 3, "Soldier1" becomes "Levels/Level3/Soldier1", so one name
    /// works at whichever level Play chose.
    /// </summary>
    static GameObject Find(string name) { return Engine.Find("Levels/Level" + GameManager.Instance.CurrentLevel + "/" + name); }

    static int Objectives { get { return LevelManager.Instance.Objectives; } }

    /// <summary>The player's current form, which enemies chase and shoot (InputHadler makes it AllRef.PlayerMain).</summary>
    static Transform Player { get { return AllRef.instance.charactermanager.currentController.transform; } }

    /// <summary>The player put d units east of the soldier.</summary>
    static void PutPlayer(Patrol soldier, float d) { Player.position = soldier.transform.position + new Vector3(d, 0f, 0f); }

    /// <summary>Frames until the ship's cannons fire (its attack timer restarts): the time, or -1 if not within.</summary>
    static float NextVolley(BattleShip ship, float within)
    {
        // Advances one frame at a time until within seconds have passed; a fall in ship.timer
        // means it restarted after a volley.
        for (float t = 0f; t < within; t += Host.Frame)
        {
            float before = ship.timer;
            Engine.Step(Host.Frame);
            // Returns Time.time rather than the elapsed time, so subtracting two results gives the
            // gap between volleys.
            if (ship.timer < before)
                return Time.time;
        }
        // After the intro Time.time is past 6 s, so -1 cannot be mistaken for a real volley time;
        // callers test > 0 or == -1.
        return -1f;
    }

    [Fact]
    public void AiShipsSteerAndFireAndASunkEnemyLowersObjectivesAndClearsItsIcon()
    {
        Play(2);
        BattleShip ship = Find("EnemyShip1").GetComponent<BattleShip>();
        // Built at (150, 0, 40) heading north: it has turned toward the player and closed in.
        Vector3 toPlayer = Player.position - ship.transform.position;
        // Being within 20 degrees of the line to the player, and nearer than 140 units, counts as
        // having turned and closed in.
        Assert.True(Vector3.Angle(ship.transform.forward, toPlayer) < 20f);
        Assert.True(toPlayer.magnitude < 140f);
        // 3.1 s spans one full three-second period plus a frame, so a volley must fall inside it.
        Assert.True(NextVolley(ship, 3.1f) > 0f);
        // A missile within 8 units of the ship is taken to be one it has just fired.
        Assert.Contains(Object.FindObjectsOfType<Missile>(), m => Vector3.Distance(m.transform.position, ship.transform.position) < 8f);

        int objectives = Objectives;
        ship.GetComponent<Health>().TakeDamage(1000f);
        Assert.Equal(objectives - 1, Objectives);
        Assert.True(ship.GetComponent<bl_MiniMapItem>().removed);
    }

    [Fact]
    public void AiShipFiresOnlyEveryThreeSecondsAndOnlyWhileAiming()
    {
        Play(2);
        BattleShip ship = Find("EnemyShip1").GetComponent<BattleShip>();
        // The second wait starts right after the first volley, so the gap must be 3 s, plus up to
        // two frames for where the timer crosses 3.
        float first = NextVolley(ship, 3.1f), second = NextVolley(ship, 3.1f);
        Assert.InRange(second - first, 3f, 3f + 2f * Host.Frame);

        // Far to the west, out of aiming range: for 4 s, longer than a full period, no volley may
        // fire.
        Player.position = new Vector3(-190f, 5f, 0f);
        Assert.Equal(-1f, NextVolley(ship, 4f));
        Assert.False(ship.input.aiming);
        Player.position = new Vector3(5f, 5f, 0f);
        // Back in range with the timer long past 3 s: the first aimed frame fires.
        Assert.True(NextVolley(ship, Host.Frame) > 0f);
    }

    [Fact]
    public void MissileHitByAnEnemyDeals100AtOnceWithExplosionAndSound()
    {
        Play(3);
        Health car = Find("ChaseCar").GetComponent<Health>();
        GameObject missile = Find("Missile");
        Vector3 at = missile.transform.position;
        // Puts the chase car 6 units behind the missile so that it drives into it.
        car.transform.position = at + new Vector3(0f, -1.4f, -6f);   // on the road, driving into it
        Engine.Run(2.5f);

        // 100 damage leaving 50 means the car started at 150, the same amount that kills it in the
        // chase-car test.
        Assert.Equal(50f, car.CurrentHealth);
        // Unity's overloaded == reports a destroyed object as null, so this checks the missile
        // removed itself.
        Assert.True(missile == null);
        Assert.Contains("[audio] SoundManager plays Blast", log);
        // The explosion effect is moved to the impact point, here within 3 units of where the
        // missile stood.
        Assert.True(Vector3.Distance(EffectsManager.Instance.explosionEffect.transform.position, at) < 3f);
    }

    [Fact]
    public void MissileTouchingAnythingElseExplodesEightSecondsLaterHurtingOnlyBodiesWithin15()
    {
        Play(3);
        // near at 10 and far at 16 straddle the 15-unit radius; other, at 5, is inside it but on
        // layer 0, so it checks that only the body layer is hurt.
        Health near = Dummy(10f, Scenes.BodyLayer), far = Dummy(16f, Scenes.BodyLayer), other = Dummy(5f, 0);
        GameObject missile = Find("Missile");
        missile.transform.position = new Vector3(-30f, 5.3f, -60f);
        // 7.9 s is just short of the 8 s fuse: no damage yet and the missile still exists.
        Engine.Run(7.9f);
        Assert.Equal(50f, near.CurrentHealth);
        Assert.True(missile != null);

        // 0.2 s more crosses 8 s; near drops from 50 to 40, while far and other stay at 50.
        Engine.Run(0.2f);
        Assert.Equal(40f, near.CurrentHealth);
        Assert.Equal(50f, far.CurrentHealth);
        Assert.Equal(50f, other.CurrentHealth);
        Assert.True(missile == null);
    }

    /// <summary>A standing body with 50 health, dx east of the missile's landing point.</summary>
    static Health Dummy(float dx, int layer)
    {
        GameObject go = new GameObject("Dummy");
        go.layer = layer;
        // x = -30 + dx places the dummy dx east of the missile's x of -30, at the same z and
        // slightly above the missile's 5.3.
        go.transform.position = new Vector3(-30f + dx, 6f, -60f);
        // The box collider gives the physics query something to find; without it even near would
        // take no damage.
        go.AddComponent<BoxCollider>();
        Health health = go.AddComponent<Health>();
        health.StartingHealth = 50f;
        return health;
    }

    [Fact]
    public void SoldiersPatrolChaseAndShootThePlayerDieLoweringObjectivesAndTheRotorSpins()
    {
        Play(3);
        Patrol soldier = Find("Soldier1").GetComponent<Patrol>();
        Assert.Equal(Patrol.State.Run, soldier.AIState);
        Engine.Run(3f);   // past its second point, on to the third
        // After 3 s the agent's destination has moved on to the third patrol point.
        Assert.Equal(soldier.points[2].position, soldier.GetComponent<NavMeshAgent>().destination);

        // 25 units is inside the 30-unit chase start but outside the 15-unit attack range, so the
        // soldier must chase and then attack within the 4 s.
        PutPlayer(soldier, 25f);
        Engine.Run(4f);
        Assert.Equal(Patrol.State.Attack, soldier.AIState);
        Assert.Contains("[audio] Soldier1 plays Rifle", log);
        // Player health below 100 shows the rifle shots landed.
        Assert.True(AllRef.instance.PlayerHealth.CurrentHealth < 100f);

        int objectives = Objectives;
        soldier.GetComponent<Health>().TakeDamage(100f);
        Assert.Equal(objectives - 1, Objectives);
        // Death shows the smoke, removes the minimap icon and plays the Death animation state.
        Assert.True(soldier.Smoke.activeSelf);
        Assert.True(soldier.GetComponent<bl_MiniMapItem>().removed);
        Assert.Equal("Death", soldier.GetComponent<Animator>().currentState);
        // A weapon touching the other soldier kills it the same way.
        GameObject blade = new GameObject("Blade") { tag = "Weapon" };
        blade.transform.parent = new GameObject("Thrower").transform;
        // A trigger collider 1 unit above Soldier2 overlaps it, so a single physics step registers
        // the touch.
        blade.AddComponent<BoxCollider>().isTrigger = true;
        blade.transform.position = Find("Soldier2").transform.position + Vector3.up;
        Engine.Step(Host.Frame);
        Assert.Equal(objectives - 2, Objectives);

        Patrol heli = Find("Helicopter").GetComponent<Patrol>();
        Transform rotor = heli.transform.Find("Rotor");
        heli.transform.rotation = Quaternion.Euler(0f, 0f, 30f);   // banked, the rotor still spins about its own axis
        Quaternion spin = rotor.localRotation;
        Engine.Step(Host.Frame);
        // One frame turns the rotor by 11 to 13 degrees about its local axis.
        Assert.InRange(Quaternion.Angle(spin, rotor.localRotation), 11f, 13f);
        // Its local up stays within 0.1 degrees of the helicopter's, so the 30-degree bank does
        // not tilt the spin axis.
        Assert.InRange(Vector3.Angle(Vector3.up, rotor.localRotation * Vector3.up), 0f, 0.1f);
        heli.GetComponent<Health>().TakeDamage(300f);
        // On death the helicopter's collider stops being a trigger and the objectives fall a third
        // time.
        Assert.False(heli.GetComponent<BoxCollider>().isTrigger);
        Assert.Equal(objectives - 3, Objectives);
    }

    [Fact]
    public void PatrolChasesWithinStartDistanceAttacksWithinStoppingDistanceAndGivesUpBeyondLoseDistance()
    {
        Play(3);
        Patrol soldier = Find("Soldier1").GetComponent<Patrol>();
        NavMeshAgent agent = soldier.GetComponent<NavMeshAgent>();
        // Puts the player d units east, runs 0.05 s so the state machine reacts, and returns the
        // new state.
        Patrol.State At(float d)
        {
            PutPlayer(soldier, d);
            Engine.Run(0.05f);
            return soldier.AIState;
        }
        // 31 against 29 brackets the 30-unit chase start.
        Assert.Equal(Patrol.State.Run, At(31f));
        Assert.Equal(Patrol.State.Chase, At(29f));
        // While chasing, the agent stops at 15, the attack range.
        Assert.Equal(15f, agent.stoppingDistance);
        Assert.Equal(Patrol.State.Chase, At(16f));
        Assert.Equal(Patrol.State.Attack, At(14f));
        // The agent is halted while attacking, so the soldier shoots from where it stands.
        Assert.True(agent.isStopped);
        // Attacking goes on out to AttackRange + 1.
        Assert.Equal(Patrol.State.Attack, At(15.9f));
        Assert.Equal(Patrol.State.Chase, At(17f));
        Assert.False(agent.isStopped);
        // 44 against 46 brackets the lose distance; once back on patrol, stoppingDistance returns
        // to 0 so the agent reaches each point.
        Assert.Equal(Patrol.State.Chase, At(44f));
        Assert.Equal(Patrol.State.Run, At(46f));
        Assert.Equal(0f, agent.stoppingDistance);
    }

    [Fact]
    public void ChaseCarDrivesToItsTargetReachingEndLosesAndItsDeathSmokesAndLowersObjectives()
    {
        Play(3);
        ChaseCarAI car = Find("ChaseCar").GetComponent<ChaseCarAI>();
        Vector3 end = car.LastPos.transform.position;
        float left = Vector3.Distance(car.transform.position, end);
        Engine.Run(1f);   // at its speed of 2
        // At speed 2, one second takes 2 units, ±0.1, off the distance to LastPos.
        Assert.InRange(left - Vector3.Distance(car.transform.position, end), 1.9f, 2.1f);

        // Placed 5 units short of the end, so it arrives within the next second.
        car.transform.position = end - new Vector3(0f, 0f, 5f);
        Engine.Run(1f);
        // "Loose" is the spelling GameStatus uses for a loss.
        Assert.Equal("Loose", GameManager.Instance.GameStatus);
        car.GetComponent<Health>().TakeDamage(150f);
        Assert.True(car.smoke.activeSelf);
        Assert.False(car.GetComponent<NavMeshAgent>().enabled);
        Assert.Equal(3, Objectives);
        // The failed panel appears about 2 s after the loss, hence 2.1 s.
        Engine.Run(2.1f);
        Assert.True(Engine.Find("Canvas/LevelFailed").activeSelf);
    }

    [Fact]
    public void ShieldTurretShootsABallAtThePointerTheShieldGlowsWhereHitAndTheBallExpires()
    {
        Play(3);
        Vector3 pointer = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
        // The aim is the world point 10 units along the camera ray through the screen centre,
        // where the pointer is placed.
        Vector3 aim = Camera.main.ScreenToWorldPoint(new Vector3(pointer.x, pointer.y, 10f));
        Input.mousePosition = pointer;
        Host.Execute("press Fire1");
        Host.Execute("release Fire1");
        // Single also proves that one press and release fires exactly one ball.
        GameObject ball = Object.FindObjectsOfType<ForceShieldDestroyBall>().Single().gameObject;
        Assert.True(Vector3.Angle(ball.transform.forward, aim - Find("ShieldTurret").transform.position) < 1f);

        Transform wall = Find("ForceShield").transform;
        Material shield = wall.GetComponent<Renderer>().material;
        // Waits up to 120 frames for the ball to reach the shield and set a nonzero _HitTime.
        for (int i = 0; i < 120 && shield.GetFloat("_HitTime") == 0f; i++)
            Engine.Step(Host.Frame);
        Assert.InRange(shield.GetFloat("_HitTime"), 480f, 500f);
        // _HitPosition is in the wall's local space, so it is moved to world space before
        // comparing it with the ball.
        Assert.True(Vector3.Distance(wall.TransformPoint(shield.GetVector("_HitPosition")), ball.transform.position) < 1f);
        Engine.Run(0.6f);
        // The glow has cleared within 0.6 s, and the ball is gone within 4 s more.
        Assert.Equal(0f, shield.GetFloat("_HitTime"));
        Engine.Run(4f);
        Assert.True(ball == null);
    }

    [Fact]
    public void SpotLightBuildsItsConeMeshFromAngleRangeAndColourEachFrame()
    {
        Play(3);
        GameObject beam = Find("Watchtower/SearchLight");
        Light light = beam.GetComponent<Light>();
        Mesh mesh = beam.GetComponent<MeshFilter>().mesh;
        Assert.Equal(LightType.Spot, light.type);
        // With a 20-degree half angle and a range of 20, the square end of the cone sits
        // tan(20°)·20 ≈ 7.28 out on each axis.
        float half = Mathf.Tan(20f * Mathf.Deg2Rad) * 20f;
        Assert.Equal(Vector3.zero, mesh.vertices[0]);
        Assert.True(mesh.vertices[1] == new Vector3(half, half, 20f) && mesh.vertices[3] == new Vector3(-half, -half, 20f));
        // Four triangles fan out from the apex, vertex 0, around corners 1 to 4, forming the sides
        // of a pyramid.
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 0, 3, 4, 0, 4, 1 }, mesh.triangles);
        // The apex alpha is 0.25 and the rim's is 0, so the beam fades toward its end.
        Assert.Equal(0.25f, mesh.colors[0].a, 4);
        Assert.Equal(0f, mesh.colors[4].a);

        light.range = 10f;
        Engine.Step(Host.Frame);
        // The one mesh is rebuilt in place, not a new one each frame.
        Assert.Same(mesh, beam.GetComponent<MeshFilter>().mesh);
        // The new range of 10 appears in the far corners' z after one frame.
        Assert.Equal(10f, mesh.vertices[2].z);
    }
}
