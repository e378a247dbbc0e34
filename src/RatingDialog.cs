/*
 * Decides at Start whether to show the rate-us dialog, using a play counter and the player's last
 * response, both stored in PlayerPrefs, and handles the dialog's buttons. The counter is cleared
 * the first time this runs while GameManager.IsGameStart is unset, then goes up by one on every
 * Start. A stored yes waits for 10 starts, later for 3 and no for 6, and showing the dialog resets
 * the counter. Button handlers store the new response, and the no button also opens a feedback
 * email.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class RatingDialog : MonoBehaviour
{

    /// <summary>
    /// PlayerPrefs keys for the stored response and for the starts counted since the last reset.
    /// </summary>
    public const string PREF_RATING_RESPONSE = "RATING_RESPONSE";
    public const string PREF_NO_OF_TIMES_PLAYED = "NO_OF_TIMES_PLAYED";
    /// <summary>
    /// Response codes stored under PREF_RATING_RESPONSE; LATER is also the default when nothing is
    /// stored.
    /// </summary>
    public const int RATING_RESPONSE_RATEUS = 1;
    public const int RATING_RESPONSE_LATER = 2;
    public const int RATING_RESPONSE_NO = 3;

    public GameObject RateUsDilog;

    void Start()
    {

        HideDialog();

        // Once IsGameStart is set, later starts skip this reset and keep counting.
        if (!GameManager.Instance.IsGameStart)
        {
            GameManager.Instance.IsGameStart = true;
            PlayerPrefs.SetInt(PREF_NO_OF_TIMES_PLAYED, 0);
        }

        // Example: with no stored response the default is LATER, so the dialog appears on the
        // third start after a reset (count 1, 2, 3) and the counter goes back to 0.
        int count = PlayerPrefs.GetInt(PREF_NO_OF_TIMES_PLAYED, 0) + 1;
        PlayerPrefs.SetInt(PREF_NO_OF_TIMES_PLAYED, count);


        if (PlayerPrefs.GetInt(PREF_RATING_RESPONSE, RATING_RESPONSE_LATER) == RATING_RESPONSE_RATEUS && count == 10)
        {
            ShowDialog();
            PlayerPrefs.SetInt(PREF_NO_OF_TIMES_PLAYED, 0);
        }
        else if (PlayerPrefs.GetInt(PREF_RATING_RESPONSE, RATING_RESPONSE_LATER) == RATING_RESPONSE_LATER && count == 3)
        {
            ShowDialog();
            PlayerPrefs.SetInt(PREF_NO_OF_TIMES_PLAYED, 0);
        }
        else if (PlayerPrefs.GetInt(PREF_RATING_RESPONSE, RATING_RESPONSE_LATER) == RATING_RESPONSE_NO && count == 6)
        {
            ShowDialog();
            PlayerPrefs.SetInt(PREF_NO_OF_TIMES_PLAYED, 0);
        }
    }

    private void ShowDialog()
    {
        RateUsDilog.SetActive(true);
    }

    private void HideDialog()
    {
        RateUsDilog.SetActive(false);
    }

    public void eventHandler(string btnTag)
    {
        switch (btnTag)
        {
            case "no":
                {
                    GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "MainMenu", "RateUsBtnClick", "NoBtnClick");
                    PlayerPrefs.SetInt(PREF_RATING_RESPONSE, RATING_RESPONSE_NO);

                    HideDialog();
                    // A no response is followed by a prefilled feedback email.
                    SendMail();
                    break;
                }
            case "yes":
                {
                    GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "MainMenu", "RateUsBtnClick", "YesBtnClick");
                    PlayerPrefs.SetInt(PREF_RATING_RESPONSE, RATING_RESPONSE_RATEUS);
                    Application.OpenURL(ConsoliAds.Instance.RateUsURL());

                    HideDialog();
                    break;
                }
            case "later":
                {
                    GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "MainMenu", "RateUsBtnClick", "LaterBtnClick");
                    PlayerPrefs.SetInt(PREF_RATING_RESPONSE, RATING_RESPONSE_LATER);

                    HideDialog();
                    break;
                }


        }
    }


    public void SendMail()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "SendMail");
        string email = ConsoliAds.Instance.supportEmail;
        // The subject joins product name, bundle version and platform with | separators before
        // escaping.
        string subject = MyEscapeURL("Feedback :" + ConsoliAds.Instance.productName + "|" + ConsoliAds.Instance.bundleVersion + "|" + ConsoliAds.Instance.platform);
        string body = MyEscapeURL("");
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);

   
    }

    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

}
