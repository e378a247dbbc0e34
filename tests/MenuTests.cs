/*
 * Exercises the main menu, exit dialog, rate prompt, garage and level select by starting scenes
 * through Host, clicking objects by path and reading back scene names, UI state and saved
 * preferences. Ad, analytics, billing and Application calls are checked through the Unity log
 * lines they produce, which every test collects into its own list. The constructor resets the
 * shared GameManager singleton before each test, because its flags and level survive from one test
 * to the next. Tests share static singletons and preferences, and parallel test runs are disabled
 * for the assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

// The menus, garage and level select, through the scenes as example/ builds them.
public class MenuTests : IDisposable
{
    /// <summary>
    /// Filled by Collect for the life of one test instance; Logged searches it by substring, so
    /// assertions depend on the exact wording of those log lines.
    /// </summary>
    readonly List<string> log = new List<string>();

    public MenuTests()
    {
        // Host.Setup runs first, and the GameManager fields are reset after it so that no pause,
        // game-over or level value from an earlier test leaks in.
        Host.Setup();
        GameManager gm = GameManager.Instance;
        gm.IsGameStart = gm.gameover = gm.isGamePause = false;
        gm.CurrentLevel = 1;
        gm.SessionStatus = 0;
        gm.GameStatus = null;
        // Subscribed last and removed in Dispose, so each test instance sees only messages logged
        // during its own run.
        Application.logMessageReceived += Collect;
    }

    public void Dispose() { Application.logMessageReceived -= Collect; }

    void Collect(string message, string stack, LogType type) { log.Add(message); }

    /// <summary>
    /// Matches by substring, so "GameResume" also matches the full "[analytics] Start:GameResume"
    /// line.
    /// </summary>
    bool Logged(string text) { return log.Any(l => l.Contains(text)); }

    static ConsoliAds Ads { get { return ConsoliAds.Instance; } }

    static GameObject Find(string path) { return Engine.Find(path); }

    static void Click(string path, string method) { Host.Execute("click " + path + " " + method); }

    [Fact]
    public void TapToPlayOpensMainMenu()
    {
        Host.Start();
        Click("TapToPlay", "LoadMenuScene");
        Assert.Equal("MainMenu", Engine.ActiveSceneName);
    }

    [Fact]
    public void MainMenuRunsAt60FpsWithTimeSoundBannerInterstitialAndAnalytics()
    {
        // Time and audio are deliberately left stopped, so the later assertions show that starting
        // MainMenu restores them.
        Time.timeScale = 0f;
        AudioListener.pause = true;
        Host.Start("MainMenu");
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
        Assert.True(Ads.bannerShown);
        // MainMenu records 0 here, while LevelSelection records 1.
        Assert.Equal(0, Ads.lastInterstitial);
        Assert.True(Logged("[ads] LogScreen MainMenu"));
        Assert.True(Logged("[analytics] Undefined:MainMenu:ShowInterstitial"));
    }

    [Fact]
    public void MainMenuButtonsAndAndroidBack()
    {
        Host.Start("MainMenu");
        // The Escape key is the back button, and it must open the exit dialog.
        Host.Execute("key Escape");
        Assert.True(Find("Canvas/ExitDialog").activeSelf);
        Click("Canvas/MainMenu", "MoreFunBtn");
        Assert.True(Logged("[Application] OpenURL " + Ads.moreFunURL));
        Click("Canvas/MainMenu", "PrivacyPolicy x");
        Assert.True(Logged("[Application] OpenURL http://www.studio.example/privacy-policy/"));
        Click("Canvas/MainMenu", "Exit");
        Assert.True(Application.quitRequested);
        Click("Canvas/MainMenu", "PlayBtn");
        Assert.Equal("VehicleSelection", Engine.ActiveSceneName);
    }

    [Fact]
    public void ExitDialogShowsRandomPromotionAndItsClickOpensThatLink()
    {
        Host.Start("MainMenu");
        GameObject dialog = Find("Canvas/ExitDialog");
        ExitDialog exit = dialog.GetComponent<ExitDialog>();
        HashSet<Sprite> seen = new HashSet<Sprite>();
        // Each deactivate and reactivate makes the dialog pick a sprite again, and the test
        // expects all of adsArray to appear within 40 draws.
        for (int i = 0; i < 40; i++)
        {
            dialog.SetActive(false);
            dialog.SetActive(true);
            seen.Add(exit._adsImage.sprite);
        }
        Assert.Equal(exit.adsArray.Length, seen.Count);
        // Single throws unless exactly one entry uses the shown sprite, so promotion sprites must
        // be distinct.
        Ads shown = exit.adsArray.Single(a => a._image == exit._adsImage.sprite);
        Host.Execute("click Canvas/ExitDialog/AdImage");
        Assert.True(Logged("[Application] OpenURL " + shown._url));
        Assert.True(Logged("[ads] LogScreen " + shown.BundleId));
    }

    [Fact]
    public void RemoveAdsBuysProductZeroAndAVerifiedPurchaseHidesTheBanner()
    {
        // Marked as bought before the scene starts, so BuyProduct reports PURCHASED and the
        // purchase path runs to the end.
        Billing.MarkBoughtForTest(Scenes.RemoveAdsId);
        Host.Start("MainMenu");
        Click("Canvas/MainMenu", "RemoveAdsUp");
        Assert.True(Logged("[billing] BuyProduct " + Scenes.RemoveAdsId + " -> PURCHASED"));
        Assert.False(Ads.bannerShown);
        Assert.True(Ads.hideAds);
        Assert.Equal(1, Preferences.Instance.RemoveAds);
    }

    [Theory]
    [InlineData("RestorePurchases", true)]
    [InlineData("RestorePurchases", false)]
    [InlineData("RemoveAdsUp", false)]
    public void RemoveAdsOnlyForTheBoughtRemoveAdsId(string button, bool bought)
    {
        if (bought)
            Billing.MarkBoughtForTest(Scenes.RemoveAdsId);
        // CoinsId is always owned, which shows that owning any other product never removes ads.
        // For example, RestorePurchases without RemoveAdsId leaves the banner on and RemoveAds at
        // 0.
        Billing.MarkBoughtForTest(Scenes.CoinsId);
        Host.Start("MainMenu");
        Click("Canvas/MainMenu", button);
        Assert.Equal(!bought, Ads.bannerShown);
        Assert.Equal(bought ? 1 : 0, Preferences.Instance.RemoveAds);
    }

    [Theory]
    [InlineData(0, 3)]
    [InlineData(RatingDialog.RATING_RESPONSE_RATEUS, 10)]
    [InlineData(RatingDialog.RATING_RESPONSE_LATER, 3)]
    [InlineData(RatingDialog.RATING_RESPONSE_NO, 6)]
    public void RatePromptShowsAtTheThresholdForTheSavedAnswer(int answer, int threshold)
    {
        // An answer of 0 leaves no saved response, and then the prompt appears on the 3rd start.
        if (answer != 0)
            PlayerPrefs.SetInt(RatingDialog.PREF_RATING_RESPONSE, answer);
        PlayerPrefs.SetInt(RatingDialog.PREF_NO_OF_TIMES_PLAYED, 5);
        // The prompt must stay hidden on every start before the threshold and appear only on that
        // start. For example, with LATER saved it is hidden on starts 1 and 2 and shown on start
        // 3. Afterwards the play counter is back at 0.
        for (int start = 1; start <= threshold; start++)
        {
            Host.Start("MainMenu");
            Assert.Equal(start == threshold, Find("Canvas/RateUsPrompt").activeSelf);
        }
        Assert.Equal(0, PlayerPrefs.GetInt(RatingDialog.PREF_NO_OF_TIMES_PLAYED));
    }

    [Fact]
    public void RatePromptAnswersOpenRatingLinkOrFeedbackMailOrClose()
    {
        // Three starts with no saved answer reach the prompt threshold.
        for (int i = 0; i < 3; i++)
            Host.Start("MainMenu");
        GameObject prompt = Find("Canvas/RateUsPrompt");
        Assert.True(prompt.activeSelf);
        foreach (string answer in new[] { "yes", "no", "later" })
        {
            // Reopened before each answer because every click closes it.
            prompt.SetActive(true);
            Host.Execute("click Canvas/RateUsPrompt/" + answer);
            Assert.False(prompt.activeSelf);
        }
        Assert.True(Logged("[Application] OpenURL " + Ads.rateUsURL));
        Assert.True(Logged("[Application] OpenURL mailto:" + Ads.supportEmail + "?subject=Feedback%20%3ARobot%20Transform"));
        // "later" is clicked last, so its response is the one left saved.
        Assert.Equal(RatingDialog.RATING_RESPONSE_LATER, PlayerPrefs.GetInt(RatingDialog.PREF_RATING_RESPONSE));
    }

    [Fact]
    public void AnalyticsAtStartPauseResumeAndQuit()
    {
        Host.Start("MainMenu");
        Assert.True(Logged("[analytics] Start:GameStart"));
        // Unpausing while not paused must log no resume event.
        Engine.Pause(false);
        Assert.False(Logged("GameResume"));
        Engine.Pause(true);
        Assert.True(Logged("[analytics] Complete:GamePaused"));
        Engine.Pause(false);
        Assert.True(Logged("[analytics] Start:GameResume"));
        Engine.Quit();
        Assert.True(Logged("[analytics] Complete:GameQuit"));
    }

    [Fact]
    public void OneFontIsAppliedToEveryText()
    {
        Host.Start("MainMenu");
        Click("TextSettings", "ApplyGlobalFont");
        Font font = Find("TextSettings").GetComponent<TextSettings>().globalFontStyle;
        // Text objects found here must all carry the global font after ApplyGlobalFont.
        Text[] texts = UnityEngine.Object.FindObjectsOfType<Text>();
        Assert.NotEmpty(texts);
        Assert.All(texts, t => Assert.Same(font, t.font));
    }

    [Fact]
    public void MenuTextHighlightsUnderThePointer()
    {
        Engine.LoadScene("MainMenu");
        Renderer text = Find("Canvas/MoreGamesText").GetComponent<Renderer>();
        // The shared material is captured first. Reading text.material gives this renderer its own
        // copy, so the highlight must not reach other objects that use the shared one.
        Material shared = text.sharedMaterial;
        // The pointer moves to the screen centre, over the text, and then to the corner, off it.
        Host.Execute("mouse " + Screen.width / 2 + " " + Screen.height / 2);
        Assert.Equal(1f, text.material.GetFloat("_Highlighted"));
        Assert.Equal(0f, shared.GetFloat("_Highlighted"));
        Host.Execute("mouse 0 0");
        Assert.Equal(0f, text.material.GetFloat("_Highlighted"));
    }

    [Fact]
    public void GarageBrowsesBusesShowingStateCoinsAndCameraFollows()
    {
        // With 500 coins, bus 1 is owned and bus 2 costs 300.
        Preferences.Instance.Coins = 500;
        Host.Start("VehicleSelection");
        Assert.Equal("Owned", Find("Canvas/PriceText").GetComponent<Text>().text);
        Assert.False(Find("Canvas/LockImage").activeSelf);
        Assert.Equal("500", Find("Canvas/CoinsText").GetComponent<Text>().text);
        Click("BusSelection", "RightFun");
        Assert.Equal(2, BusSelection.vehcileNumber);
        Assert.Equal("300", Find("Canvas/PriceText").GetComponent<Text>().text);
        Assert.True(Find("Canvas/LockImage").activeSelf && Find("Canvas/BuyButton").activeSelf);
        Assert.True(Find("Canvas/Specs2").activeSelf && !Find("Canvas/Specs1").activeSelf);
        // After 3 seconds the camera must have reached x = 20, checked to one decimal place.
        Engine.Run(3f);
        Assert.Equal(20f, Camera.main.transform.position.x, 1);
    }

    [Fact]
    public void GarageWrapsAroundBothWays()
    {
        Host.Start("VehicleSelection");
        Click("BusSelection", "LeftFun");
        // There are three buses: going left from 1 wraps to 3, and going right from 3 wraps back
        // to 1.
        Assert.Equal(3, BusSelection.vehcileNumber);
        Click("BusSelection", "RightFun");
        Assert.Equal(1, BusSelection.vehcileNumber);
    }

    [Fact]
    public void BuyingABusWithEnoughCoins()
    {
        Preferences.Instance.Coins = 500;
        Host.Start("VehicleSelection");
        Click("BusSelection", "RightFun");
        Host.Execute("click Canvas/BuyButton");
        // 500 − 300 leaves 200, and a Vehicle2 value of 1 records the purchase.
        Assert.Equal(200, Preferences.Instance.Coins);
        Assert.Equal(1, PlayerPrefs.GetInt("Vehicle2"));
        Assert.Equal("Owned", Find("Canvas/PriceText").GetComponent<Text>().text);
        Assert.Equal("200", Find("Canvas/CoinsText").GetComponent<Text>().text);
        Assert.False(Find("Canvas/LockImage").activeSelf || Find("Canvas/BuyButton").activeSelf);
    }

    [Theory]
    [InlineData(299, false)]
    [InlineData(500, true)]
    public void BuyingIsRefusedWithoutEnoughCoinsOrWhenOwned(int coins, bool owned)
    {
        // 299 is one coin short of the 300 price. In the owned case Vehicle2 is set after the
        // scene starts and before moving to bus 2.
        Preferences.Instance.Coins = coins;
        Host.Start("VehicleSelection");
        if (owned)
            PlayerPrefs.SetInt("Vehicle2", 1);
        Click("BusSelection", "RightFun");
        // This calls BusSelection's own BuyButton method rather than clicking the canvas button.
        // Both cases expect no coin change and the same not-enough-cash log line.
        Click("BusSelection", "BuyButton");
        Assert.Equal(coins, Preferences.Instance.Coins);
        Assert.Equal(owned ? 1 : 0, PlayerPrefs.GetInt("Vehicle2"));
        Assert.True(Logged("yOU DON HAVE ENOUGH  CASH"));
    }

    [Fact]
    public void SelectingAnOwnedBusGoesToLevelSelectALockedOneIsRefusedBackReturns()
    {
        Host.Start("VehicleSelection");
        // Bus 2 is locked, so selecting it keeps the garage scene, while bus 1 is owned and opens
        // level select.
        Click("BusSelection", "RightFun");
        Click("BusSelection", "SelectVehicle");
        Assert.Equal("VehicleSelection", Engine.ActiveSceneName);
        Click("BusSelection", "LeftFun");
        Click("BusSelection", "SelectVehicle");
        Assert.Equal("LevelSelection", Engine.ActiveSceneName);
        Host.Start("VehicleSelection");
        Click("BusSelection", "BackButton");
        Assert.Equal("MainMenu", Engine.ActiveSceneName);
    }

    [Fact]
    public void LevelSelectShowsInterstitialLoadsTheLevelGoesBackAndQuits()
    {
        Host.Start("LevelSelection");
        Assert.Equal(1, Ads.lastInterstitial);
        Assert.True(Logged("[ads] LogScreen LevelSelection"));
        Click("Canvas/LevelSelect", "BackBtn");
        Assert.Equal("VehicleSelection", Engine.ActiveSceneName);
        Host.Start("LevelSelection");
        Click("Canvas/LevelSelect", "GameQuit");
        Assert.True(Application.quitRequested);
        // A saved level of 2 unlocks the Level2 button.
        Preferences.Instance.Level = 2;
        Host.Start("LevelSelection");
        Slider bar = Find("Canvas/LoadScreen/FillBar").GetComponent<Slider>();
        Host.Execute("click Canvas/Level2");
        Assert.True(Find("Canvas/LoadScreen").activeSelf);
        Assert.Equal(2, GameManager.Instance.CurrentLevel);
        Assert.Equal(1, GameManager.Instance.SessionStatus);
        // Right after the click the scene has not changed yet, so loading is deferred.
        Assert.Equal("LevelSelection", Engine.ActiveSceneName);
        // One frame completes loading: the fill bar reaches 1 and GamePlay becomes active.
        Engine.Step(Host.Frame);
        Assert.Equal(1f, bar.value);
        Assert.Equal("GamePlay", Engine.ActiveSceneName);
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(3, 3)]
    public void LevelsPastTheSavedProgressAreLocked(int saved, int open)
    {
        // A value of 0 keeps the default progress, which opens only level 1.
        if (saved != 0)
            Preferences.Instance.Level = saved;
        Host.Start("LevelSelection");
        for (int i = 1; i <= Scenes.LevelCount; i++)
            Assert.Equal(i <= open, Find("Canvas/Level" + i).GetComponent<Button>().interactable);
        // Clicking the first locked level must not show the load screen.
        Host.Execute("click Canvas/Level" + (open + 1));
        Assert.False(Find("Canvas/LoadScreen").activeSelf);
        Host.Execute("click Canvas/Level" + open);
        Assert.Equal(open, GameManager.Instance.CurrentLevel);
        Assert.True(Find("Canvas/LoadScreen").activeSelf);
    }

    [Theory]
    [InlineData("MainMenu")]
    [InlineData("LevelSelection")]
    public void NoAdsOnceRemoved(string scene)
    {
        // With RemoveAds set, neither scene may show a banner or an interstitial, or log a screen
        // to ads.
        Preferences.Instance.RemoveAds = 1;
        Host.Start(scene);
        Assert.False(Ads.bannerShown);
        Assert.Equal(0, Ads.interstitialsShown);
        Assert.False(Logged("[ads] LogScreen"));
    }
}
