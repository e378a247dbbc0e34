/*
 * A scene singleton, found lazily with FindObjectOfType, that stores the name of the last tracked
 * button pressed; KeyTutorial reads it. If no instance exists, it logs an error and returns null.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {

    public string currentInput;

    private static InputManager _instance;
    public static InputManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Search for existing instance.
                _instance = FindObjectOfType<InputManager>();

                if (_instance == null)
                {
                    Debug.LogError("Go Robin Go");
                }
            }
            return _instance;
        }
    }
}
