/*
 * Serializable data containers edited in the Unity Inspector: per-level setup, references to
 * play-scene dialogs, sound references and shop item entries. They hold no logic of their own, and
 * other components read their fields.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Level_Data
{
    public GameObject LevelObject;
    public Transform SpawnPoint;

    public int Objective;   

    [Tooltip("Level Time will not be considered if this field is unchecked.")]
    public bool isTimeBased;
    public float LevelTime;

    [Multiline]
    public string Instruction;
}

/// <summary>
/// The play scene's panels and texts that LevelManager shows and hides.
/// </summary>
[System.Serializable]
public class Game_Dialogues
{
    public GameObject Timer;
    public Text Timer_txt;
    public GameObject GameExit;
    public Text InstructionText;
    public GameObject Instruction_Panel;
    public GameObject LevelFailed;
    public GameObject LevelComplete;
    public GameObject FinalComplete;
    public GameObject LoadingScreen;
}


[System.Serializable]
public class SFX_Objects
{
    public GameObject Background_SFX;
    public AudioSource FXAudioSource;
    public AudioClip LevelCompleteSFX;
    public AudioClip LevelFailedSFX;
    public GameObject CoundDownSFX;
}


[System.Serializable]
public class VirtualItem
{
    public string Name;
    public int ItemID;

    public string ItemKey;


    public int Price;
    public int AmountToGive;

    public Sprite Icon;

    public Button ItemButton;
}

[System.Serializable]
public class CurrencyItem
{
    public string Name;
    public int ItemID;

    public string ItemKey;

    /// <summary>
    /// Stored as a string, unlike VirtualItem's integer Price.
    /// </summary>
    public string Price;

    public Sprite Icon;

    public Button ItemButton;
}
