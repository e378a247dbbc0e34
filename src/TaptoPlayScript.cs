/*
 * Button handler that loads the MainMenu scene by name.
 */
using UnityEngine;
using GameAnalyticsSDK;
using UnityEngine.SceneManagement;

public class TaptoPlayScript : MonoBehaviour
{

    public void LoadMenuScene()
    {
        SceneManager.LoadScene("MainMenu");
    }

}
