/*
 * Runs the main menu. On Start it resets frame rate, time scale and audio pause, then shows banner
 * and interstitial ads only when Preferences.RemoveAds is 0. Each button handler logs a
 * GameAnalytics progression event and then loads build index 2, quits, opens an external page, or
 * passes a purchase or restore request to PurchaseController. On Android, the back key opens the
 * exit dialog.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;
using GameAnalyticsSDK;

public class MainMenu : MonoBehaviour {
    [Header("UI Panels")]
    public GameObject ExitDialog;
    bool ifScene = false;
    string sceneName = "BusSelection";

	void Start () {
        Application.targetFrameRate = 60;
        // Time.timeScale and AudioListener.pause are global and survive scene loads, so these
        // lines undo any pause left over from a gameplay scene.
        Time.timeScale = 1;
        AudioListener.pause = false;
        ConsoliAds.Instance.HideBanner();
        // Ads start hidden and are turned back on below only when RemoveAds is 0.
        ConsoliAds.Instance.hideAds = true;

        if(Preferences.Instance.RemoveAds == 0)
        {
            ConsoliAds.Instance.hideAds = false;
            ConsoliAds.Instance.ShowBanner(0);
            ConsoliAds.Instance.ShowInterstitial(0);
            ConsoliAds.Instance.LogScreen("MainMenu");
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "MainMenu", "ShowInterstitial", 0);
        }
	}

    void Update() {
        if (Application.platform == RuntimePlatform.Android) {
            if (Input.GetKey(KeyCode.Escape)) {
                // The dialog is only shown here; hiding it is left to its own buttons.
                ExitDialog.SetActive(true);
            }
        }
        
    }
    

    public void PlayBtn() {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "MainMenu", "PlayBtnClick");
        SceneManager.LoadScene(2);
        
    }

    public void Exit() {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "MainMenu", "ExitBtnClick");
        Application.Quit();
    }

    public void MoreFunBtn() {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "MainMenu", "MoreFunBtnClick");
        Application.OpenURL(ConsoliAds.Instance.MoreFunURL()); 
    }

    public void PrivacyPolicy(string url) {
        Application.OpenURL("http://www.studio.example/privacy-policy/");
    }

    public void RemoveAdsUp() {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "MainMenu", "RemoveAdsBtnClick");
        PurchaseController.Instance.BuyProduct(0);
        ConsoliAds.Instance.LogEvent("ButtonClick", "MainMenu", "RemoveAdsBtn", 0L);
    }

    public void RestorePurchases() {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "MainMenu", "RestorePurchaseBtnClick");
        PurchaseController.Instance.RestoreProduct();
    }

    public void OnShowLeaderBoard() {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "MainMenu", "ShowLeaderBoardBtnClick");
        if (Application.internetReachability != NetworkReachability.NotReachable) {
        }
    }
}
