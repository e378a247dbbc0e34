/*
 * Drives the player's forms end to end through host commands and fixed engine frames, then asserts
 * positions, health, ammo, animator and camera states. Every test starts with Play, switches form
 * with Become where it needs one, places Enemy boxes as targets, and feeds movement through Hold,
 * which clears its axis afterwards so later frames see no input. The expected numbers come from
 * the scene's tuning and from the stub physics the engine runs on.
 */
using FENRARA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player's forms through the GamePlay scene as example/ builds it, then their rules.
// The training's enemy ship is taken away, so that only the player fires.
public class ControllerTests
{
    class Wreck : MonoBehaviour, IKillable
    {
        public void Die() { }
        public void Revive() { }
    }

    static Character Play()
    {
        LevelTests.Play(1);
        // The training ship is switched off before SkipIntro, and Character.Instance is read only
        // afterwards.
        Engine.Find("Levels/Level1/TrainingEnemyShip").SetActive(false);
        LevelTests.SkipIntro();
        return Character.Instance;
    }

    // Clicks a form change on the player and waits out its animation.
    static GameObject Become(string change, string form)
    {
        Host.Execute("click Player " + change);
        // Every form change in these tests waits 1.1 seconds before the new controller is looked
        // up by name under Player.
        Engine.Run(1.1f);
        return Engine.Find("Player/" + form);
    }

    // An enemy body with 100 health.
    static Health Enemy(Vector3 at, bool trigger = false)
    {
        // The box is 3 by 3 by 1 and tagged Enemy; its Rigidbody has no gravity, so it stays where
        // it is put, and a trigger box can still be hit by raycasts, which the stub reports.
        BoxCollider box = Scenes.Add<BoxCollider>("Target");
        box.transform.position = at;
        box.tag = "Enemy";
        box.size = new Vector3(3f, 3f, 1f);
        box.isTrigger = trigger;
        box.gameObject.AddComponent<Rigidbody>().useGravity = false;
        box.gameObject.AddComponent<Wreck>();
        Health health = box.gameObject.AddComponent<Health>();
        health.StartingHealth = 100f;
        // One frame lets the new components start before the caller reads or changes the health.
        Engine.Step(Host.Frame);
        return health;
    }

    static void Hold(string axis, float value, int frames)
    {
        Input.SetAxis(axis, value);
        for (int i = 0; i < frames; i++)
            Engine.Step(Host.Frame);
        Input.SetAxis(axis, 0f);
    }

    /// <summary>
    /// The controller is looked up anew on every read.
    /// </summary>
    static StatesManager Humanoid { get { return Engine.Find("Player/HumanoidController").GetComponent<StatesManager>(); } }

    static void Human(string call) { Host.Execute("click Player/HumanoidController " + call); }

    [Fact]
    public void HumanoidMovesByCameraShootsWhileAimingHurtsEnemiesItTouchesAndDiesIntoRagdoll()
    {
        Character player = Play();
        StatesManager human = Humanoid;
        // 45 frames of Mouse X turn the camera so that forward lies along +x: a 30-frame walk is
        // then expected to cover about 2 units of x and no z.
        Hold("Mouse X", 1f, 45);
        System.Func<Vector3> walk = () =>
        {
            Vector3 start = human.transform.position;
            Hold("Vertical", 1f, 30);
            return human.transform.position - start;
        };
        Vector3 step = walk();
        Assert.InRange(step.x, 1.8f, 2.2f);
        Assert.Equal(0f, step.z, 1);
        // With FIRE3 held the same walk is expected to cover about 3.5 units; after a jump, about
        // 1.
        Human("InputFIRE3 true");
        Assert.InRange(walk().x, 3.3f, 3.7f);
        Host.Execute("press Jump");
        Assert.InRange(walk().x, 0.8f, 1.2f);

        Human("InputFIRE2 true");
        // Aiming with FIRE2 is expected to show the laser line within half a second.
        Engine.Run(0.5f);
        Assert.True(human.weaponManager.curWeapon.wHook.laserLine.enabled);
        // The target sits 10 ahead and 1.4 up as a trigger box; one FIRE1 press and release takes
        // 20 and one round: health 100 to 80, ammo 30 to 29.
        Health target = Enemy(human.transform.position + new Vector3(10f, 1.4f, 0f), true);
        Human("InputFIRE1 true");
        Human("InputFIRE1 false");
        Assert.Equal(80f, target.CurrentHealth);
        Assert.Equal(29, human.weaponManager.curWeapon.curAmmo);

        // Moved onto the humanoid, the target is expected to lose 100 within 0.05 seconds, from 80
        // to −20.
        target.transform.position = human.transform.position;
        Engine.Run(0.05f);
        Assert.Equal(-20f, target.CurrentHealth);

        // Killing the player should lose the game, turn the animator off, free every ragdoll body
        // and unparent the weapon hook.
        player.myHealth.TakeDamage(100f);
        Assert.Equal("Loose", GameManager.Instance.GameStatus);
        Assert.False(human.anim.enabled);
        Assert.All(human.activeModel.GetComponentsInChildren<Rigidbody>(), r => Assert.False(r.isKinematic));
        Assert.Null(human.weaponManager.curWeapon.wHook.transform.parent);
    }

    [Fact]
    public void HumanoidShootsOncePerFireRateOnlyWhileAimingAndShootingSpendingAmmo()
    {
        Play();
        StatesManager human = Humanoid;
        // FIRE1 alone fires nothing, so after half a second the magazine still holds 30.
        Human("InputFIRE1 true");
        Engine.Run(0.5f);
        Assert.Equal(30, human.weaponManager.curWeapon.curAmmo);

        // Aiming while FIRE1 is held fires at once (29); the next shot comes between 0.08 and 0.12
        // seconds later (28), and one more second spends about ten rounds, leaving 18 to 20.
        Human("InputFIRE2 true");
        Assert.Equal(29, human.weaponManager.curWeapon.curAmmo);
        Engine.Run(0.08f);
        Assert.Equal(29, human.weaponManager.curWeapon.curAmmo);
        Engine.Run(0.04f);
        Assert.Equal(28, human.weaponManager.curWeapon.curAmmo);
        Engine.Run(1f);
        Assert.InRange(human.weaponManager.curWeapon.curAmmo, 18, 20);
    }

    [Fact]
    public void WeaponSwitchIsRefusedWhileAimingOrToTheWeaponInHand()
    {
        Play();
        StatesManager human = Humanoid;
        InputHadler input = human.GetComponent<InputHadler>();
        WeaponManager weapons = human.weaponManager;
        // The main weapon is already in hand, so the animator must not enter Switch.
        input.SwitchMainWeapon();
        Assert.NotEqual("Switch", human.anim.currentState);

        Human("InputFIRE2 true");
        input.SwitchSecondaryWeapon();
        Assert.Same(weapons.mainWeapon, weapons.curWeapon);

        // The second call is expected to end aiming, since the switch to the secondary weapon then
        // goes through.
        Human("InputFIRE2 true");
        input.SwitchSecondaryWeapon();
        Assert.Same(weapons.secondaryWeapon, weapons.curWeapon);
        // The secondary weapon is expected in hand with the main model hidden, weaponType 2 and
        // the Switch state; switching back to main is expected to work even during Switch.
        Assert.False(weapons.mainWeapon.modelInstance.activeSelf);
        Assert.Equal(2, human.anim.GetInteger("weaponType"));
        Assert.Equal("Switch", human.anim.currentState);
        input.SwitchMainWeapon();
        Assert.Same(weapons.mainWeapon, weapons.curWeapon);
    }

    [Fact]
    public void HumanoidSwimsBelowTheWaterLineWithTheSwimmingController()
    {
        Play();
        StatesManager human = Humanoid;
        // At y 3.9 one frame is enough for the swimming state and the SwimmingAnimator controller.
        human.transform.position = new Vector3(5f, 3.9f, 30f);
        Engine.Step(Host.Frame);
        Assert.Equal(FENRARA.CharStates.swimming, human.curState);
        Assert.Equal("SwimmingAnimator", human.anim.runtimeAnimatorController.name);
        // Eased toward the surface, the swimmer stays in the water.
        for (int i = 0; i < 120; i++, Engine.Step(Host.Frame))
            Assert.Equal(FENRARA.CharStates.swimming, human.curState);

        // Back on land at y 5, a tenth of a second should restore the normal state and its
        // animator.
        human.transform.position = new Vector3(5f, 5f, 0f);
        Engine.Run(0.1f);
        Assert.Equal(FENRARA.CharStates.normal, human.curState);
        Assert.Equal("TPSAnimatorContoller", human.anim.runtimeAnimatorController.name);
    }

    [Fact]
    public void RobotMovesByCameraSnapsToGroundAimsWithCameraStatesDiesAndRevives()
    {
        Character player = Play();
        // Key T is used here to change to the robot form.
        Host.Execute("key T");
        Engine.Run(1.1f);
        TPSController robot = Engine.Find("Player/RobotController").GetComponent<TPSController>();
        // Mouse X the other way points forward along −x, so 30 frames of Vertical must reduce x by
        // more than 1.
        Hold("Mouse X", -1f, 45);
        Vector3 start = robot.transform.position;
        Hold("Vertical", 1f, 30);
        Assert.True(start.x - robot.transform.position.x > 1f);
        // Lifted 0.4 above the ground, the robot is expected back at y 5 after one frame.
        robot.transform.position += Vector3.up * 0.4f;
        Engine.Step(Host.Frame);
        Assert.Equal(5f, robot.transform.position.y, 3);

        // Each Aim click toggles both the camera state and the robot state between aiming and
        // normal.
        Host.Execute("click Player/RobotController Aim");
        Assert.Equal("CharacterAiming", CameraManager.singleton.activeStateID);
        Assert.Equal("Aiming", robot.activeStateID);
        Host.Execute("click Player/RobotController Aim");
        Assert.Equal("CharacterNormal", CameraManager.singleton.activeStateID);
        Assert.Equal("Normal", robot.activeStateID);
        robot.ChangeState("Running");   // not configured: the state stays
        Assert.Equal("Normal", robot.activeStateID);

        // Death is expected to play Death; Revive returns to Locomotion and refills health to 100.
        player.myHealth.TakeDamage(100f);
        Animator anim = robot.GetComponent<Animator>();
        Assert.Equal("Death", anim.currentState);
        robot.Revive();
        Assert.Equal("Locomotion", anim.currentState);
        Assert.Equal(100f, player.myHealth.CurrentHealth);
        Assert.False(player.myHealth.IsDead);
    }

    [Fact]
    public void RhinoFallsLandsMovesTurnsRamsEnemiesAndItsDeathLoses()
    {
        Character player = Play();
        DeerControllers rino = Become("ChangeToRinoFromTransformer", "RinoController").GetComponent<DeerControllers>();
        // The rhino starts in the air and is expected to land at y 5 within half a second.
        Assert.Equal(DeerState.onAir, rino.curState);
        Engine.Run(0.5f);
        Assert.Equal(DeerState.normal, rino.curState);
        Assert.Equal(5f, rino.transform.position.y, 3);
        Vector3 start = rino.transform.position;
        // 30 frames forward should move it 5 to 7 along z, and 30 frames of Horizontal turn it to
        // face +x.
        Hold("Vertical", 1f, 30);
        Assert.InRange(rino.transform.position.z - start.z, 5f, 7f);
        Hold("Horizontal", 1f, 30);
        Assert.True(rino.transform.forward.x > 0.9f);

        // The enemy stands 3.5 ahead and 1 up in the rhino's own space; the ram is expected to
        // take all 100, set its mass to 8 and disable the rhino's SphereCollider.
        Health enemy = Enemy(rino.transform.TransformPoint(new Vector3(0f, 1f, 3.5f)));
        rino.RinoHit();
        Engine.Run(0.1f);
        Assert.Equal(0f, enemy.CurrentHealth);
        Assert.Equal(8f, enemy.GetComponent<Rigidbody>().mass);
        Assert.False(rino.GetComponent<SphereCollider>().enabled);

        player.myHealth.TakeDamage(100f);
        Assert.Equal("Loose", GameManager.Instance.GameStatus);
    }

    [Fact]
    public void RhinoRefillsHealthEachPhysicsStepOnlyWhileBelowStartingHealth()
    {
        Character player = Play();
        Become("ChangeToRinoFromTransformer", "RinoController");
        // From 50, one second is expected to add 2; from 99.99, a single step adds 0.04, reaching
        // 100.03, and stops once health is at or above 100. This fits 0.04 per step at 50 steps a
        // second, and at 150 nothing is added.
        player.myHealth.CurrentHealth = 50f;
        Engine.Run(1f);
        Assert.Equal(52f, player.myHealth.CurrentHealth, 1);
        player.myHealth.CurrentHealth = 99.99f;
        Engine.Run(0.5f);
        Assert.Equal(100.03f, player.myHealth.CurrentHealth, 3);
        player.myHealth.CurrentHealth = 150f;
        Engine.Run(0.5f);
        Assert.Equal(150f, player.myHealth.CurrentHealth);
    }

    [Fact]
    public void ShipSailsSteersPitchesAimsWithFire2AndFiresBurstsWithCooldownAfloat()
    {
        Play();
        GameObject ship = Become("ChangeToShipFromTransformer", "ShipController");
        // At x 60, three seconds are expected to settle the ship afloat with y between −1.5 and
        // −0.5.
        ship.transform.position = new Vector3(60f, 0f, 0f);
        Engine.Run(3f);
        Assert.InRange(ship.transform.position.y, -1.5f, -0.5f);
        Assert.True(ship.GetComponent<Rigidbody>().centerOfMass.magnitude < 0.01f);   // its own COM (none), 60 from the origin
        // 120 frames forward should carry it past z 2; turning with forward held should yaw it
        // past 10 degrees and set the engine pitch to 2.
        Hold("Vertical", 1f, 120);
        Assert.True(ship.transform.position.z > 2f);
        Input.SetAxis("Vertical", 1f);
        Hold("Horizontal", 1f, 60);
        Assert.True(ship.transform.eulerAngles.y > 10f);
        Assert.Equal(2f, ship.GetComponent<AudioSource>().pitch);
        Input.SetAxis("Vertical", 0f);

        // Fire2 is expected to switch the camera to ShipAiming and show the crosshair.
        Host.Execute("press Fire2");
        Assert.Equal("ShipAiming", CameraManager.singleton.activeStateID);
        Assert.True(Character.Instance.crossHiar.gameObject.activeSelf);
        // One press fires a burst of 4; a second press within half a second adds none, and after
        // 2.5 more seconds another press brings the count to 8.
        Host.Execute("press Fire1");
        Host.Execute("release Fire1");
        Engine.Run(0.5f);
        Assert.Equal(4, Object.FindObjectsOfType<Missile>().Length);
        Host.Execute("press Fire1");
        Host.Execute("release Fire1");
        Engine.Run(0.5f);
        Assert.Equal(4, Object.FindObjectsOfType<Missile>().Length);
        Engine.Run(2.5f);
        Host.Execute("press Fire1");
        Engine.Run(0.5f);
        Assert.Equal(8, Object.FindObjectsOfType<Missile>().Length);

        // Aimed over the sea's edge, a volley heads for the point 600 ahead of the camera.
        Host.Execute("release Fire1");
        Host.Execute("release Fire2");
        Host.Execute("press Fire2");   // aiming off, so the rig turns again
        Host.Execute("release Fire2");
        // One frame of Mouse Y tilts the camera up before aiming again.
        Hold("Mouse Y", 1f, 1);
        Host.Execute("press Fire2");
        Engine.Run(3f);
        Host.Execute("press Fire1");
        Missile[] balls = Object.FindObjectsOfType<Missile>();
        // The newest missile's horizontal heading must lie within 2 degrees of the camera's
        // horizontal forward.
        Vector3 ahead = Camera.main.transform.forward, v = balls[balls.Length - 1].GetComponent<Rigidbody>().velocity;
        Assert.InRange(Vector3.Angle(new Vector3(ahead.x, 0f, ahead.z), new Vector3(v.x, 0f, v.z)), 0f, 2f);
    }

    [Fact]
    public void CannonBallFlies10AboveTheMuzzleAndComesToRestAtTheWaterPoint()
    {
        Play();
        GameObject ship = Become("ChangeToShipFromTransformer", "ShipController");
        ship.transform.position = new Vector3(60f, 0f, 0f);
        Cannon cannon = ship.GetComponentInChildren<Cannon>();
        // With no aim threshold and a burst of 1, Fire sends a single ball at once.
        cannon.aimThreshold = 0f;
        cannon.burstCount = 1;
        Vector3 point = new Vector3(90f, 0f, 30f);
        cannon.Fire(point);
        Rigidbody ball = Object.FindObjectOfType<Missile>().GetComponent<Rigidbody>();
        float launch = ball.position.y, peak = launch;
        // Five seconds of frames track the ball's highest y, expected 10 above the launch point,
        // and the ball should end at rest within 2.5 of the point raised by 0.5.
        for (float t = 0f; t < 5f; t += Host.Frame)
        {
            Engine.Step(Host.Frame);
            peak = Mathf.Max(peak, ball.position.y);
        }
        Assert.Equal(launch + 10f, peak, 0);
        Assert.Equal(Vector3.zero, ball.velocity);
        Assert.True(Vector3.Distance(ball.position, point + Vector3.up * 0.5f) < 2.5f, ball.position.ToString());
    }

    [Fact]
    public void JetYawsRollsPitchesWithinTheClampFliesAtTheSliderSpeedWithEngineSoundUntilDead()
    {
        Play();
        AirCraft jet = Become("ChangeToJetFromTransformer", "JetController").GetComponent<AirCraft>();
        Rigidbody body = jet.GetComponent<Rigidbody>();
        // The jet's engine sound should play from the change on; after 3 seconds the speed is
        // expected between 9 and 10.1 along the nose.
        Assert.True(jet.GetComponent<AudioSource>().isPlaying);
        Engine.Run(3f);
        Assert.InRange(body.velocity.magnitude, 9f, 10.1f);
        Assert.True(Vector3.Dot(body.velocity.normalized, jet.transform.forward) > 0.99f);
        // A slider value of 0.4 is expected to bring the speed between 18 and 20.1.
        jet.speedSlider.value = 0.4f;
        Engine.Run(3f);
        Assert.InRange(body.velocity.magnitude, 18f, 20.1f);

        // Horizontal is expected to yaw the jet between 20 and 180 degrees while the roll holds at
        // about 330, that is −30; held Vertical holds the pitch at about −60.
        Hold("Horizontal", 1f, 60);
        Assert.InRange(jet.transform.eulerAngles.y, 20f, 180f);
        Assert.InRange(jet.transform.eulerAngles.z, 328f, 332f);
        Engine.Run(2f);
        Hold("Vertical", 1f, 180);
        Assert.InRange(Mathf.DeltaAngle(0f, jet.transform.eulerAngles.x), -61f, -59f);

        // After death, input no longer turns the jet and the speed drops below 10.
        Character.Instance.myHealth.TakeDamage(1000f);
        Quaternion heading = jet.transform.rotation;
        Hold("Horizontal", 1f, 60);
        Assert.Equal(heading, jet.transform.rotation);
        Assert.True(body.velocity.magnitude < 10f);
    }

    [Fact]
    public void JetGunFiresOnFire1AndCarGunOnShootAtTheirRatesHittingWithEffectAndEnemyBar()
    {
        Character player = Play();
        // The jet's speed slider is set to 0 before the change, so the jet stays near the target
        // placed 20 ahead.
        Engine.Find("Canvas/JetUI/SpeedSlider").GetComponent<Slider>().value = 0f;
        Weapons jetGun = Become("ChangeToJetFromTransformer", "JetController").GetComponentInChildren<Weapons>();
        Health target = Enemy(jetGun.transform.position + Vector3.forward * 20f);
        Engine.Run(0.2f);
        // Each jet hit takes 10: the press gives 90 on the target and on the enemy bar, and 0.45
        // seconds more give 70.
        Host.Execute("press Fire1");
        Assert.Equal(90f, target.CurrentHealth);
        Assert.Equal(90f, player.enemyHealthSlider.value);
        Assert.True(jetGun.shootEffect.isPlaying);
        // The shot effect is expected to play with a start lifetime between 0.15 and 0.25.
        Assert.InRange(jetGun.shootEffect.main.startLifetime.constant, 0.15f, 0.25f);
        Engine.Run(0.45f);
        Host.Execute("release Fire1");
        Assert.Equal(70f, target.CurrentHealth);

        Engine.Run(2f);
        Become("ChangeToTransformerFromJet", "HumanoidController");
        Engine.Run(2f);
        Weapon carGun = Become("ChangeToCarFromTransformer", "CarController").GetComponentInChildren<Weapon>();
        target.transform.position = carGun.transform.position + Vector3.forward * 10f;
        Engine.Run(0.5f);
        // Each car gun hit takes 25: 70 to 45 at the press, no shot by 0.45 seconds, and 20 by
        // 0.55.
        Host.Execute("press Shoot");
        Assert.Equal(45f, target.CurrentHealth);
        Assert.Equal(45f, player.enemyHealthSlider.value);
        Engine.Run(0.45f);
        Assert.Equal(45f, target.CurrentHealth);
        Engine.Run(0.1f);
        Assert.Equal(20f, target.CurrentHealth);
    }

    [Fact]
    public void BikeCameraFollowsBehindWithinLineOfSightAndRReloadsTheLevel()
    {
        Character player = Play();
        Transform car = Become("ChangeToCarFromTransformer", "CarController").transform;
        Transform cam = Engine.Find("BikeCam").transform;
        // The camera is expected 8 from a pivot 2 above the bike and more than 5 behind it.
        Vector3 pivot = car.position + Vector3.up * 2f;
        Assert.Equal(8f, Vector3.Distance(cam.position, pivot), 2);
        Assert.True(Vector3.Dot(cam.position - car.position, car.forward) < -5f);

        // A wall 5 behind blocks the view, so the camera is expected to pull in to between 4 and 5
        // from the pivot.
        GameObject wall = Scenes.Obj("Wall", null, true, car.position.x, car.position.y, car.position.z - 5f);
        wall.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 1f);
        Engine.Step(Host.Frame);
        Assert.InRange(Vector3.Distance(cam.position, car.position + Vector3.up * 2f), 4f, 5f);

        // Key R reloads the level: the old player compares equal to null and the car controller is
        // inactive.
        Host.Execute("key R");
        Assert.True(player == null);
        Assert.False(Engine.Find("Player/CarController").activeSelf);
    }

    [Fact]
    public void GRightsTheBikeOnceThenOnlyAfterTwoSeconds()
    {
        Play();
        Rigidbody car = Become("ChangeToCarFromTransformer", "CarController").GetComponent<Rigidbody>();
        // The bike is laid on its side; key G should set it upright and give it an upward speed
        // above 5.
        car.rotation = Quaternion.Euler(0f, 30f, 90f);
        Host.Execute("key G");
        Engine.Step(Host.Frame);
        Assert.Equal(0f, Vector3.Angle(car.transform.up, Vector3.up), 1);
        Assert.True(car.velocity.y > 5f);

        car.rotation = Quaternion.Euler(0f, 30f, 90f);
        // A second G at 1.8 seconds is refused and the bike stays at 90 degrees; at 2 seconds it
        // works.
        Engine.Run(1.8f);
        Host.Execute("key G");
        Assert.Equal(90f, Vector3.Angle(car.transform.up, Vector3.up), 1);
        Engine.Run(0.2f);
        Host.Execute("key G");
        Assert.Equal(0f, Vector3.Angle(car.transform.up, Vector3.up), 1);
    }
}
