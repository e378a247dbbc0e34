/*
 * Removes at most one listed key per frame, the one matching the last recorded input name, and
 * completes once the list is empty. Because currentInput persists, a name listed twice is removed
 * on two consecutive frames.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;

public class KeyTutorial : Tutorial
{
    public List<string> keys = new List<string>();

    public override void CheckIfHappening()
    {
        for (int i = 0; i < keys.Count; i++)
        {
            if(InputManager.Instance.currentInput == keys[i])
            {
                keys.RemoveAt(i);
                break;
            }
        }

        if ( keys.Count == 0)
            TutorialManager.Instance.CompleteTutorial();
    }
}
