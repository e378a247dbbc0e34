/*
 * Runs a sequence of tutorial steps. Steps register themselves in Awake, Start selects order 0,
 * Update runs the current step's check, and CompleteTutorial advances to order + 1. Moving past
 * the last index ends the training: it shows a message, awards a level and coins, decrements the
 * level objectives once, and loads the vehicle selection scene after five real-time seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;
using System.Collections;

public class TutorialManager : MonoBehaviour {

    public List<Tutorial> tutorials = new List<Tutorial>();

    public Text expText;
    public GameObject loading;

    Tutorial currentTutorial;

    private static TutorialManager _instance;
    public static TutorialManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Search for existing instance.
                _instance = FindObjectOfType<TutorialManager>();

                if (_instance == null)
                {
                    Debug.LogError("No Tutorial Manager Instance In The Scene");
                }
            }
            return _instance;
        }
    }
    void Start()
    {
        // A step with order 0 must exist, or this returns null and the next line fails.
        currentTutorial = GetTutorialByOrder(0);
        expText.text = currentTutorial.explanation;

        // Current is compared with the saved level in UpdateLevel.
        Current = 1;
    }

    public  int Current;

    void Update()
    {
        if(currentTutorial)
        currentTutorial.CheckIfHappening();
    }

    public void CompleteTutorial()
    {
        SetNextTutorial(currentTutorial.order + 1);
    }

    /// <summary>
    /// The end test uses the list count, so orders must run from 0 to Count-1 without gaps. With
    /// three steps ordered 0, 1 and 2, finishing step 2 gives 3 &gt; 2 and ends the training. With
    /// orders 0, 2 and 5, order 1 is missing, currentTutorial becomes null and checks stop.
    /// </summary>
    public void SetNextTutorial(int currentOrder)
    {
        if (currentOrder > tutorials.Count - 1)
        {

            CompleteAllTutorials();
            return;
        }

        currentTutorial = GetTutorialByOrder(currentOrder);

        if (currentTutorial == null)
        {
            return;
        }

        expText.text = currentTutorial.explanation;

    }

    /// <summary>
    /// currentTutorial still points to the last step, so this can be reached again; the gameover
    /// flag and the level comparison keep the objective and the reward from being applied twice.
    /// </summary>
    public void CompleteAllTutorials()
    {
        expText.text = "You Have Completed The \n\n Training";

        StartCoroutine(CompleteT());

        UpdateLevel();

        if (!GameManager.Instance.gameover)
        {
            GameManager.Instance.gameover = true;
            LevelManager.Instance.Objectives--;
            LevelManager.Instance.OnLevelCheck();

        }

    }

    IEnumerator CompleteT()
    {
        // Real time: the result screen stops scaled time 2 seconds after the training ends.
        yield return new WaitForSecondsRealtime(5);
        loading.SetActive(true);
        Application.LoadLevel("VehicleSelection");
    }

    /// <summary>
    /// Returns the first step with the matching order, or null if there is none.
    /// </summary>
    public Tutorial GetTutorialByOrder(int order)
    {
        for (int i = 0; i < tutorials.Count; i++)
        {
            if (tutorials[i].order == order)
            {
                return tutorials[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Grants one level and 50 coins only when Current equals the saved level and is below 10. For
    /// example, Current 1 with saved level 1 gives level 2 and 50 more coins.
    /// </summary>
    void UpdateLevel()
    {
        if (Current == Preferences.Instance.Level && Current<10)
        {
            Preferences.Instance.Level += 1;
            Preferences.Instance.Coins += 50;
        }
    }
}
