/*
 * Sets a flag on any AmmoPick event and completes on the manager's next check; ammoId is not read
 * here.
 */
using UnityEngine;

public class PickUpTutorial : Tutorial {

    public int ammoId;

    bool picked;


    void OnEnable()
    {
        EventManager.StartListening("AmmoPick", OnAmmoPicked);
    }

    void OnDisable()
    {
        EventManager.StopListening("AmmoPick", OnAmmoPicked);
    }

    public override void CheckIfHappening()
    {
        if (picked)
            TutorialManager.Instance.CompleteTutorial();
    }

    void OnAmmoPicked()
    {
            picked = true;

        Debug.Log("Ammo Picked");
    }
}
