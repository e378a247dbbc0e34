using UnityEngine;

public class CharacterManager : MonoBehaviour
{

    public GameObject HumanTransformBtn;
    public GameObject humanoidController;
    public GameObject wolfController;
    public GameObject transformationToWolf;
    public GameObject humanUI;

    public GameObject currenctController;

    float transformTimer;
    bool canTransform;
    public string currenctControllerType = "Humanoid";
    bool isaiming = true;
    // Use this for initialization
    void Start()
    {
        // Every scene starts in humanoid form.
        currenctController = humanoidController;
    }

    // Update is called once per frame
    void Update()
    {
        transformTimer += Time.deltaTime;
        // canTransform becomes true 3 seconds after start; nothing here resets the timer.
        canTransform = transformTimer >= 3;
    }


    // Human transform button swithcer function
    public void HumanTransformBtnSwith()
    {
    }
}
