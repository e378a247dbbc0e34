/*
 * Play and SkipIntro are shared with the enemy tests. Play resets the host, writes the saved level
 * and the GameManager fields the scene reads, then starts GamePlay; SkipIntro runs past the 6 s
 * cutscene and hides the instruction panel, which holds the time scale at 0. The tests then send
 * input through Host.Execute commands, move time on with Engine.Run, and assert on active objects
 * by hierarchy path, on Preferences, GameStatus and Time.timeScale. Wins and losses show their
 * panel about 2 s after the check, hence the repeated 2.1 s runs.
 */
using UnityEngine;
using Xunit;

// The level flow, the training and the transformer, through the GamePlay scene as example/ builds it.
public class LevelTests
{
    /// <summary>Plays the GamePlay scene at a level, as LevelSelect's Play does.</summary>
    internal static LevelManager Play(int level, int saved = 1)
    {
        Host.Setup();
        // saved is the highest unlocked level; the win tests use it to show that only a win at
        // that level unlocks the next.
        Preferences.Instance.Level = saved;
        GameManager gm = GameManager.Instance;
        gm.CurrentLevel = level;
        gm.SessionStatus = 1;
        gm.gameover = false;
        Host.Start("GamePlay");
        return LevelManager.Instance;
    }

    /// <summary>Past the cutscene and the instruction panel.</summary>
    internal static void SkipIntro()
    {
        Engine.Run(6.1f);
        LevelManager.Instance.HideInstruction();
    }

    /// <summary>
    /// activeInHierarchy makes an object inside an inactive level count as inactive.
    /// </summary>
    static bool Active(string path) { return Engine.Find(path).activeInHierarchy; }
    static Character Player { get { return Character.Instance; } }

    [Fact]
    public void LevelStartShowsItsObjectsSpawnTimerCutsceneThenFrozenInstructions()
    {
        LevelManager manager = Play(2);
        Assert.True(Active("Levels/Level2"));
        Assert.False(Active("Levels/Level1"));
        // Levels is indexed from 0, so Levels[1] holds Level2's spawn point and instruction.
        Assert.Equal(manager.Levels[1].SpawnPoint.position, Engine.Find("Player").transform.position);
        Assert.True(Active("Canvas/Timer"));
        Assert.True(Active("Cutscene"));
        Engine.Run(6.1f);
        Assert.False(Active("Cutscene"));
        Assert.True(Active("Canvas/InstructionPanel"));
        Assert.Equal(manager.Levels[1].Instruction, Engine.Find("Canvas/InstructionPanel/InstructionText").GetComponent<UnityEngine.UI.Text>().text);
        // Time is frozen until HideInstruction restores a scale of 1.
        Assert.Equal(0f, Time.timeScale);
        manager.HideInstruction();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Active("Canvas/InstructionPanel"));

        Play(1);
        // Level 1, the training, shows no timer.
        Assert.False(Active("Canvas/Timer"));
    }

    [Fact]
    public void TimerCountsDownTurnsRedInTheLast15SecondsAndLosesAtZero()
    {
        LevelManager manager = Play(2);
        // Without the ally, whose fire could sink both enemies and win the level before the time is up.
        Engine.Find("Levels/Level2/AllyShip").SetActive(false);
        SkipIntro();
        // 76 s minus one second of running shows 01:15; Split('"')[1] takes the quoted text out of
        // Host.Show's output.
        manager.LevelTime = 76f;
        Engine.Run(1f);
        Assert.Equal("01:15", Host.Show("Canvas/Timer/TimerText").Split('"')[1]);
        // 16 - 1 = 15 s reaches the last 15 seconds: the text turns red and the CountDown sound
        // plays.
        manager.LevelTime = 16f;
        Engine.Run(1f);
        Assert.Contains("\"00:15\" red", Host.Show("Canvas/Timer/TimerText"));
        Assert.Contains("playing CountDown", Host.Show("SFX/CountDown"));
        Engine.Run(16.1f);
        Assert.Equal("Loose", GameManager.Instance.GameStatus);
        Engine.Run(2.1f);
        Assert.True(Active("Canvas/LevelFailed"));
        // The interstitial index is 3 on a loss, 4 on a win and 2 on pause.
        Assert.Equal(3, ConsoliAds.Instance.lastInterstitial);
    }

    [Theory]
    [InlineData(1, 1, "LevelComplete", 2)]
    [InlineData(1, 3, "LevelComplete", 3)]
    [InlineData(4, 4, "FinalComplete", 4)]
    public void DoneObjectivesWinUnlockingOnlyFromTheHighestLevel(int level, int saved, string panel, int savedAfter)
    {
        LevelManager manager = Play(level, saved);
        SkipIntro();
        // Forcing objectives to 0 and calling OnLevelCheck directly stands in for finishing them
        // in play.
        manager.Objectives = 0;
        manager.OnLevelCheck();
        Engine.Run(2.1f);
        Assert.True(Active("Canvas/" + panel));
        Assert.False(Active("Canvas/LevelFailed"));
        Assert.Equal(savedAfter, Preferences.Instance.Level);
        Assert.Equal(4, ConsoliAds.Instance.lastInterstitial);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void DoneObjectivesAreCheckedBeforeALoss()
    {
        LevelManager manager = Play(1);
        SkipIntro();
        string played = null;
        // Captures only the FX channel's message, to see which result sound the check chose.
        Application.LogCallback listen = (message, stack, type) => { if (message.StartsWith("[audio] FX")) played = message; };
        Application.logMessageReceived += listen;
        GameManager.Instance.GameStatus = "Loose";
        manager.Objectives = 0;
        manager.OnLevelCheck();
        Application.logMessageReceived -= listen;
        // Although the status already says loss, zero objectives play the completion sound, so the
        // win is checked first.
        Assert.Equal("[audio] FX plays LevelComplete", played);
    }

    [Fact]
    public void PauseResumeBackRetryNextLevelAndMainMenu()
    {
        LevelManager manager = Play(1);
        SkipIntro();
        manager.PauseGame();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        Assert.Equal(2, ConsoliAds.Instance.lastInterstitial);
        manager.ResumeGame();
        Assert.Equal(1f, Time.timeScale);
        Host.Execute("key Escape");
        Assert.True(Active("Canvas/GameExit"));
        // A click takes effect on the next frame, hence the Step before asserting.
        Host.Execute("click LevelManager NextLevel");
        Engine.Step(Host.Frame);
        Assert.Equal(2, GameManager.Instance.CurrentLevel);
        Assert.True(Active("Levels/Level2"));
        Host.Execute("click LevelManager RetryLevel");
        Engine.Step(Host.Frame);
        Assert.True(Active("Levels/Level2"));
        // A retry restarts the level, so the cutscene shows again.
        Assert.True(Active("Cutscene"));
        Host.Execute("click LevelManager MainMenu");
        Assert.Equal("MainMenu", Engine.ActiveSceneName);
    }

    [Fact]
    public void TrainingStepsInOrderThenRewardObjectiveAndGarage()
    {
        Play(1);
        SkipIntro();
        TutorialManager training = TutorialManager.Instance;
        Host.Execute("axis Vertical 1");
        Engine.Run(0.5f);
        Assert.Equal("Move with the joystick", training.expText.text);
        Engine.Run(0.6f);
        Host.Execute("axis Vertical 0");
        // About 1.1 s of forward input completes the movement step and moves on to the transform
        // prompt.
        Assert.Contains("Press T", training.expText.text);
        // The 3 s waits match the transform cooldown; a T pressed sooner is ignored.
        Engine.Run(3f);
        Host.Execute("key T");
        Engine.Run(3f);
        Host.Execute("key T");
        Engine.Run(1.1f);
        Host.Execute("press Fire2");
        // Fire2 alone does not advance this step; a Fire1 press and release does.
        Assert.Contains("Press T", training.expText.text);
        Host.Execute("press Fire1");
        Host.Execute("release Fire1");
        Assert.Equal("Sink the enemy ship", training.expText.text);

        Engine.Find("Levels/Level1/TrainingEnemyShip").GetComponent<Health>().TakeDamage(1000);
        Engine.Step(Host.Frame);
        Assert.Equal("Pick up the ammo box", training.expText.text);
        // Sinking the training ship leaves one objective, the ammo box.
        Assert.Equal(1, LevelManager.Instance.Objectives);
        // Moving the box onto the player's current form is enough to pick it up.
        Engine.Find("Levels/Level1/AmmoBox").transform.position = Player.currentController.transform.position;
        Engine.Run(0.1f);
        Assert.Contains("Completed", training.expText.text);
        Assert.Equal(2, Preferences.Instance.Level);
        // The reward unlocks level 2 and gives 50 coins, and the garage scene loads about 5 s
        // later.
        Assert.Equal(50, Preferences.Instance.Coins);
        Assert.Equal(0, LevelManager.Instance.Objectives);
        Engine.Run(5.1f);
        Assert.Equal("VehicleSelection", Engine.ActiveSceneName);
    }

    [Fact]
    public void TransformWithTFlipsTwoFormsAfterACooldownAndNeverWhileDead()
    {
        Play(1);
        SkipIntro();
        Host.Execute("key T");
        Assert.False(Active("Player/HumanoidController"));
        Assert.Equal("ShipToRobot", Player.bikeAimator.currentState);
        Assert.Equal("CharacterAiming", Player.Cam.activeStateID);
        // The controller switch lands about 1 s after the key, once the transform animation has
        // played.
        Engine.Run(1.1f);
        Assert.True(Active("Player/RobotController"));
        Assert.Equal(1f, Player.humanoidUI.alpha);
        Host.Execute("key T");
        // A second T inside the cooldown leaves the robot form in place.
        Assert.True(Active("Player/RobotController"));
        Engine.Run(3f);
        Player.ChangeToTransfomer();
        Assert.Equal("Normal", Player.Cam.activeStateID);
        Engine.Run(1.1f);
        Assert.True(Active("Player/ShipController"));
        Assert.Equal(1f, Player.shipUI.alpha);
        Engine.Run(3f);
        Player.myHealth.IsDead = true;
        // Death blocks the key, so the ship form remains.
        Host.Execute("key T");
        Assert.True(Active("Player/ShipController"));
    }

    [Theory]
    [InlineData("Submarine", "Submarine")]
    [InlineData("Ship", "Ship")]
    [InlineData("Car", "Car")]
    [InlineData("Jet", "Jet")]
    [InlineData("Rino", "Rino")]
    public void HumanoidChangesIntoEachFormAndBack(string form, string camera)
    {
        Play(1);
        SkipIntro();
        // Waits out the cooldown from the intro's transform before changing.
        Engine.Run(3f);
        // The method is picked by name, such as ChangeToJetFromTransformer; a wrong name makes
        // GetMethod return null and Invoke throw.
        typeof(Character).GetMethod("ChangeTo" + form + "FromTransformer").Invoke(Player, null);
        Assert.Equal(form, Player.currenctControllerType);
        Engine.Run(1.1f);
        Assert.True(Active("Player/" + form + "Controller"));
        Assert.False(Active("Player/HumanoidController"));
        Assert.Equal(camera, Player.Cam.activeStateID);
        Engine.Run(3f);
        typeof(Character).GetMethod("ChangeToTransformerFrom" + form).Invoke(Player, null);
        Assert.Equal("Humanoid", Player.currenctControllerType);
        Engine.Run(1.1f);
        Assert.True(Active("Player/HumanoidController"));
        Assert.False(Active("Player/" + form + "Controller"));
        Assert.Equal("Human", Player.Cam.activeStateID);
    }

    [Fact]
    public void WaterBelowShowsTheSubmarineAndShipButtons()
    {
        Play(1);
        SkipIntro();
        Transform humanoid = Player.currentController.transform;
        // In this scene x 30 is over water and x -50 is on land; 0.05 s lets the water check run.
        humanoid.position = new Vector3(30f, 3f, 0f);
        Engine.Run(0.05f);
        Assert.True(Active("Canvas/ToSubmarineButton") && Active("Canvas/ToShipButton"));
        Assert.True(Player.onWater);
        humanoid.position = new Vector3(-50f, 5f, 0f);
        Engine.Run(0.05f);
        Assert.False(Active("Canvas/ToSubmarineButton") || Active("Canvas/ToShipButton"));
        Assert.False(Player.onWater);
    }

    [Fact]
    public void EnemyHealthBarSumsTheLivingEnemyShips()
    {
        Play(2);
        Engine.Step(Host.Frame);
        // Each enemy ship counts 200, so two give a maximum of 400.
        Assert.Equal(400f, Player.enemyHealthSlider.maxValue);
        Engine.Find("Levels/Level2/EnemyShip1").GetComponent<Health>().TakeDamage(50);
        Engine.Step(Host.Frame);
        Assert.Equal(350f, Player.enemyHealthSlider.value);
        Engine.Find("Levels/Level2/EnemyShip2").GetComponent<Health>().TakeDamage(500);
        Engine.Step(Host.Frame);
        // Sinking ship 2 takes its 200 out of the maximum, leaving ship 1's 150 of 200.
        Assert.Equal(200f, Player.enemyHealthSlider.maxValue);
        Assert.Equal(150f, Player.enemyHealthSlider.value);
    }

    [Fact]
    public void JumpAttackDropsABombAheadShakesAndOpensAShortHitWindow()
    {
        Play(1);
        SkipIntro();
        Transform humanoid = Player.humanoidController.transform;
        Transform camera = Camera.main.transform;
        Vector3 rest = camera.localPosition;
        Player.JumpAttack();
        // While the jump plays, the humanoid UI stops taking touches until it is restored 0.6 s
        // after the bomb.
        Assert.False(Player.humanoidUI.blocksRaycasts);
        Engine.Run(1.5f);
        GameObject bomb = Engine.Find("Bomb(Clone)");
        Assert.Equal(humanoid.position + humanoid.forward * 5, bomb.transform.position);
        // The sphere collider is the hit window: on when the bomb lands, off 0.1 s later, while
        // the camera shakes.
        Assert.True(humanoid.GetComponent<SphereCollider>().enabled);
        Engine.Run(0.1f);
        Assert.False(humanoid.GetComponent<SphereCollider>().enabled);
        Assert.NotEqual(rest, camera.localPosition);
        Engine.Run(0.5f);
        Assert.True(Player.humanoidUI.blocksRaycasts && Player.joyStickGroup.blocksRaycasts);
        Engine.Run(1.8f);
        Assert.True(bomb == null);

        Player.InitiateBomb();
        // InitiateBomb spawns at the character's own position rather than 5 units ahead.
        Assert.Equal(Player.transform.position, Engine.Find("Bomb(Clone)").transform.position);
    }

    [Fact]
    public void AnAllySunkWhileSailingLosesTheLevel()
    {
        Play(2);
        SkipIntro();
        Health ally = Engine.Find("Levels/Level2/AllyShip").GetComponent<Health>();
        ally.TakeDamage(1000);
        Engine.Run(2.1f);
        // Losing the ally in level 2 does not fail the level.
        Assert.False(Active("Canvas/LevelFailed"));

        // The flagship's cannon fire sinks the player's ship at sea.
        Play(4);
        SkipIntro();
        Player.ChangeToShipFromTransformer();
        Engine.Run(1.5f);
        // After switching to the ship form, x 60 puts the player in the flagship's line of fire
        // for 30 s.
        Player.currentController.transform.position = new Vector3(60f, 0f, 0f);
        Engine.Run(30f);
        Assert.True(AllRef.instance.PlayerHealth.IsDead);
        Assert.Equal("Loose", GameManager.Instance.GameStatus);
        Assert.True(Active("Canvas/LevelFailed"));
    }
}
