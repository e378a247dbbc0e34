/*
 * The base class for tutorial steps: each one registers itself with the manager in Awake, and
 * subclasses override the check that the manager runs every frame.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {

    public int order;
    public string explanation;

    void Awake()
    {
        TutorialManager.Instance.tutorials.Add(this);
    }

    public virtual void CheckIfHappening()
    {

    }
}
