/*
 * Counts time only while the horizontal or vertical axis is positive, so left and backward input
 * do not count; the timer is not reset when input stops.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class MovementTutorial : Tutorial {

    public float movementTime;

    float timer;

    public override void CheckIfHappening()
    {
        if (CrossPlatformInputManager.GetAxis("Horizontal") > 0 || CrossPlatformInputManager.GetAxis("Vertical") > 0)
        {
            timer += Time.deltaTime;

            if (timer >= movementTime)
                TutorialManager.Instance.CompleteTutorial();
        }
    }
}
