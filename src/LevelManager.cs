/*
 * Runs one level inside a gameplay scene. Awake picks the level number from GameManager, or from
 * the debug values on a fresh session. Start places the player, enables only that level's object,
 * starts a per-second timer for time-based levels, and plays a six-second cutscene before freezing
 * time behind the instruction panel. Win or loss arrives through OnLevelCheck, which silences
 * audio, plays a result sound and, two seconds later, shows a result panel, saves progress,
 * requests an interstitial and freezes time. Retry and Next reload the same scene, and GameManager
 * carries the new level number into the next Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class LevelManager : MonoBehaviour {

    [Header("Main Player",order=1)]
    public GameObject PlayerMain;

    [Header("Game Dialogues")]
    public Game_Dialogues Game_Elements;

    [Header("SFX Objects")]
    public SFX_Objects SFX_Elements;

    [Header("Game Levels")]
    public Level_Data[] Levels;

    [Header("Debug Values")]
    [Range(1,10)]
    public int StartLevel = 1;
    [Range(1, 5)]
    public int VehicalNo = 1;

    private static LevelManager instance;
    public static LevelManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<LevelManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// A 1-based level number. Every Levels lookup uses Current - 1, so it must lie between 1 and
    /// Levels.Length.
    /// </summary>
    private int Current;

    private bool isTimerEnabled;

    private GameObject player;
    public bool usingBusSelection;

    public float LevelTime;

    /// <summary>
    /// Copied from the level data and counted down by other gameplay code. Zero or less means the
    /// level is won.
    /// </summary>
    public int Objectives;

    AudioSource[] allAudioSource;

    

    void Awake()
    {
        if (GameManager.Instance.SessionStatus != 1)
        {
            GameManager.Instance.CurrentLevel = StartLevel;
            // The debug vehicle number overwrites the one chosen in the showroom whenever the
            // session flag is not 1.
            BusSelection.vehcileNumber = VehicalNo;
        }
        Current = GameManager.Instance.CurrentLevel;
    }

	void Start () {

        // Time scale is reset here because the previous scene may have ended with it at 0 from a
        // pause or a result panel.
        Time.timeScale = 1;
        GameManager.Instance.gameover = false;
        GameManager.Instance.GameStatus = null;

        if (Levels[Current-1].isTimeBased)
        {
            isTimerEnabled = true;
            Game_Elements.Timer.SetActive(true);
        }
        else
        {
            isTimerEnabled = false;
            Game_Elements.Timer.SetActive(false);
        }
        SpawnPlayer();
        ActivateLevel();

        ShowInstruction();

        if (isTimerEnabled)
        {
            // GameTimer first runs immediately and then once each second, until CancelInvoke in
            // OnLevelStatus stops it.
            InvokeRepeating("GameTimer", 0, 1);
        }

        ConsoliAds.Instance.HideBanner();
        ConsoliAds.Instance.HideNativeAd();
        ConsoliAds.Instance.LogScreen("Current Level" + Current.ToString());
    }
	
	void Update () {

        // On Android the Escape key, which is the back button, opens the exit dialog.
        if (Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape)) // Exit Game
        {
            Game_Elements.GameExit.SetActive(true);
        }
	}

    void SpawnPlayer()
    {
        // In vehicle mode every child of PlayerMain is hidden, and only child vehicleNumber - 1 is
        // shown and placed at the level's spawn point. Vehicle 2 therefore uses the second child.
        if (usingBusSelection)
        {
            for (int i = 0; i < PlayerMain.transform.childCount; i++)
            {
                PlayerMain.transform.GetChild(i).gameObject.SetActive(false);
            }
            PlayerMain.transform.GetChild(BusSelection.vehcileNumber - 1).gameObject.SetActive(true);
            PlayerMain.transform.GetChild(BusSelection.vehcileNumber - 1).position = Levels[Current - 1].SpawnPoint.position;
            PlayerMain.transform.GetChild(BusSelection.vehcileNumber - 1).rotation = Levels[Current - 1].SpawnPoint.rotation;
        }
        else
        {
            PlayerMain.transform.position = Levels[Current - 1].SpawnPoint.position;
            PlayerMain.transform.rotation = Levels[Current - 1].SpawnPoint.rotation;
        }
        
    }

    void ActivateLevel()
    {
        // Every level object is turned off first, so that only the current level stays active even
        // if several were left enabled in the scene.
        for (int i = 0; i < Levels.Length; i++)
        {
            Levels[i].LevelObject.SetActive(false);
        }

        Levels[Current - 1].LevelObject.SetActive(true);

        Objectives = Levels[Current - 1].Objective;
        LevelTime = Levels[Current - 1].LevelTime;
    }

    public void ShowInstruction()
    {
        StartCoroutine(BeforeIns());
    }

    IEnumerator BeforeIns()
    {
        // Cutscene enemies are hidden on level 1 and shown on every later level.
        if (Current == 1)
        {
            AllRef.instance.cutsceneEnemies.SetActive(false);
        }
        else
        {
            AllRef.instance.cutsceneEnemies.SetActive(true);
        }

        Character.Instance.deathUIPack.GetComponent<CanvasGroup>().alpha = 0;
        Character.Instance.deathUIPack.GetComponent<CanvasGroup>().blocksRaycasts = false;

        AllRef.instance.CharacterMainCamera.enabled = false;

        AllRef.instance.cutscene.SetActive(true);
        // WaitForSeconds runs on scaled time, so this wait relies on the time scale set to 1 in
        // Start.
        yield return new WaitForSeconds(6);
        Character.Instance.deathUIPack.GetComponent<CanvasGroup>().alpha = 1;
        Character.Instance.deathUIPack.GetComponent<CanvasGroup>().blocksRaycasts = true;

        AllRef.instance.CharacterMainCamera.enabled = true;
        AllRef.instance.cutscene.SetActive(false);

        AudioListener.pause = true;

        Game_Elements.InstructionText.text = Levels[Current - 1].Instruction;
        Game_Elements.Instruction_Panel.SetActive(true);
        // Play stays frozen and audio paused until HideInstruction restores both.
        Time.timeScale = 0;

    }

    public void HideInstruction()
    {
        AudioListener.pause = false;
        Time.timeScale = 1;
        Game_Elements.Instruction_Panel.SetActive(false);
    }

    void GameTimer()
    {
        // Counting stops once the status is "Loose" or the objectives reach zero, so a won level
        // keeps its remaining time.
        if (LevelTime >= 0 && GameManager.Instance.GameStatus != "Loose" && Objectives>0)
        {
            LevelTime -= 1f;
        }

        // Remaining seconds are split for display: 75 becomes 01:15, which also falls in the
        // 15-second warning range and turns the text red.
        int minutes = (int)LevelTime / 60;
        int seconds = (int)LevelTime % 60;

        Game_Elements.Timer_txt.text = string.Format("{0:00}:{1:00}", minutes, seconds);

        if (LevelTime <= 15f && LevelTime > 0)
        {
            Game_Elements.Timer_txt.color = Color.red;
            SFX_Elements.CoundDownSFX.SetActive(true);
        }
        else if (LevelTime == 0 && GameManager.Instance.GameStatus != "Loose" && Objectives>0)
        {
            GameManager.Instance.GameStatus = "Loose";
            SFX_Elements.CoundDownSFX.SetActive(false);
            OnLevelCheck();
        }
    }

    public void OnLevelCheck()
    {
        // A win is checked before a loss, so zero objectives count as a win even if the status is
        // already "Loose".
        if (Objectives <= 0)
        {
            SFX_Elements.Background_SFX.SetActive(false);
            // StopAllSounds runs before PlayOneShot because it also re-enables the FX source, so
            // the result sound can still be heard.
            StopAllSounds();
            SFX_Elements.FXAudioSource.PlayOneShot(SFX_Elements.LevelCompleteSFX);

            StartCoroutine(OnLevelStatus());
        }
        else if (GameManager.Instance.GameStatus == "Loose")
        {
            SFX_Elements.Background_SFX.SetActive(false);
            StopAllSounds();
            SFX_Elements.FXAudioSource.PlayOneShot(SFX_Elements.LevelFailedSFX);
            
            StartCoroutine(OnLevelStatus());
        }
    }

    IEnumerator OnLevelStatus()
    {
        yield return new WaitForSeconds(2f);
        // Stops the repeating GameTimer and any other Invoke calls on this component.
        CancelInvoke();
        SFX_Elements.CoundDownSFX.SetActive(false);

        

        // The loss branch is chosen when the status is "Loose" even if objectives reached zero.
        // OnLevelCheck and this coroutine therefore decide the outcome by different conditions.
        if (GameManager.Instance.GameStatus == "Loose")
        {
            Game_Elements.LevelFailed.SetActive(true);
            ShowAds(3);
        }
        else
        {
            UpdateLevel();
            
            // Finishing the last entry in Levels shows the final-complete panel instead of the
            // regular one.
            if (Current == Levels.Length)
            {
                Game_Elements.FinalComplete.SetActive(true);
            }
            else
            {
                Game_Elements.LevelComplete.SetActive(true);
            }
            
            ShowAds(4);
        }
        // The game is frozen behind the result panel until a button reloads the scene.
        Time.timeScale = 0;
    }

    void UpdateLevel()
    {
        // Saved progress goes up only when the highest unlocked level is beaten and it is not the
        // last one. With 10 levels and a saved level of 3, beating 3 saves 4, while replaying
        // level 2 changes nothing.
        if(Current == Preferences.Instance.Level && Current< Levels.Length)
        {
            Preferences.Instance.Level+= 1;
        }
    }

    private void ShowAds(int sequence)
    {
        // The analytics event is always logged. The interstitial is shown only while RemoveAds is
        // 0, and PurchaseController sets it to 1 after a remove-ads purchase.
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined,"GamePlay", "Interstitial", sequence);

        if (Preferences.Instance.RemoveAds == 0)
        {
            ConsoliAds.Instance.ShowInterstitial(sequence);
        }
    }

    public void PauseGame()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "GamePlay", "PauseBtnClick", GameManager.Instance.CurrentLevel);

        ShowAds(2);
        Time.timeScale = 0;
        AudioListener.pause = true;
    }

    public void ResumeGame()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "GamePlay", "ResumeBtnClick", GameManager.Instance.CurrentLevel);

        Time.timeScale = 1;
        AudioListener.pause = false;
    }

    public void RetryLevel()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "GamePlay", "RestartBtnClick", GameManager.Instance.CurrentLevel);

        Game_Elements.LoadingScreen.SetActive(true);
        // Reloads the same scene. SessionStatus is unchanged, so the level depends on whether the
        // session flag was set earlier.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void NextLevel()
    {
        // On the last level nothing happens, so the button cannot move past Levels.Length.
        if (Current != Levels.Length)
        {
            GameManager.Instance.CurrentLevel += 1;
            GameManager.Instance.SessionStatus = 1;
            Game_Elements.LoadingScreen.SetActive(true);
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "GamePlay", "NextBtnClick", GameManager.Instance.CurrentLevel);
            Application.LoadLevel(Application.loadedLevel);
        }
    }

    public void MainMenu()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "GamePlay", "MainMenuBtnClick");

        Game_Elements.LoadingScreen.SetActive(true);
        // Loads the scene at build index 1.
        Application.LoadLevel(1);
    }

    void StopAllSounds()
    {
        // Every AudioSource in the scene, including music and character sounds, is disabled rather
        // than stopped.
        allAudioSource = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        for (int i = 0; i < allAudioSource.Length; i++)
        {
            allAudioSource[i].enabled = false;
        }
        SFX_Elements.FXAudioSource.enabled = true;
    }

    public void OnShowLeaderBoard()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
        }
    }

    public void OnAddScoreToLeaderBorad()
    {
    }
}
