/*
 * Reports game start, pause, resume and quit as GameAnalytics progression events, keeping
 * GameManager.isGamePause so that a resume is reported only after a recorded pause.
 */
using UnityEngine;
using GameAnalyticsSDK.Events;
using GameAnalyticsSDK;

public class ReportAnalytics : MonoBehaviour {

	void Start () {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "GameStart");
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            GameManager.Instance.isGamePause = isPause;
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "GamePaused");
            //app goes to background, call the API .
        }
        else if (GameManager.Instance.isGamePause)
        {
            GameManager.Instance.isGamePause = isPause;
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "GameResume");
            //app comes back to foreground, call the API .
        }

    }

    void OnApplicationQuit()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "GameQuit");
    }
}
