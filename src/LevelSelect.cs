/*
 * Drives the level-selection screen. It disables level buttons beyond the saved progress and shows
 * an interstitial ad unless ads were removed. It then loads the GamePlay scene asynchronously
 * while a slider shows progress. PlayLevel stores the chosen level and session status in
 * GameManager before starting the load, and Update polls the async operation every frame to fill
 * the bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;

public class LevelSelect : MonoBehaviour {
    public GameObject Load_Screen;
    /// <summary>
    /// When false, every level button stays interactable whatever the saved progress.
    /// </summary>
    public bool Locked;
    AsyncOperation async;
    public Slider FillBar;
    [Header("Level Buttons")]
    public List<Button> LevelButtons = new List<Button>();

    void Start() {
        FillBar.value = 0f;
        LevelStatus();

        if (Preferences.Instance.RemoveAds == 0) {
            ConsoliAds.Instance.ShowInterstitial(1);
            ConsoliAds.Instance.LogScreen("LevelSelection");
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "LevelSelection", "ShowInterstitial", 1);
        }
    }

    void Update() {
        if (Application.platform == RuntimePlatform.Android) {
            // GetKey is true on every frame the back key is held, so the load of build index 1 is
            // requested repeatedly until the scene changes.
            if (Input.GetKey(KeyCode.Escape)) {
                Application.LoadLevel(1);
            }
        }

        if (async != null) {
            FillBar.value = async.progress;

            // Async scene loads report progress only up to 0.9 before activation, so the bar is
            // snapped to full at that point.
            if (async.progress >= 0.9f) {
                FillBar.value = 1f;
            }
        }
    }

    void LevelStatus() {
        for (int i = 0; i < LevelButtons.Count; i++) {
            // With Preferences.Level 3, buttons at indices 3 and up are disabled and indices 0 to
            // 2 stay usable. Nothing here re-enables a button.
            if (i >= Preferences.Instance.Level && Locked) {
                LevelButtons[i].interactable = false;
            }
        }
    }

    public void PlayLevel(int level) {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "LevelSelection", "PlayBtnClick", level);
        GameManager.Instance.CurrentLevel = level;
        GameManager.Instance.SessionStatus = 1;
        Load_Screen.SetActive(true);
        StartCoroutine(LevelStart());
    }

    IEnumerator AdWait() {
        yield return new WaitForSeconds(5f);
        StartCoroutine(LevelStart());
    }

    IEnumerator LevelStart() {
        async = Application.LoadLevelAsync("GamePlay");
        yield return async;
    }

    public void BackBtn() {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "LevelSelection", "BackBtnClick");
        // Loads the scene one build index before the current one.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
    }

    public void GameQuit() {
        Application.Quit();
    }
}
