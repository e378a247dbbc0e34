using UnityEngine;

/// <summary>
/// Plays the game's sound effects as one-shots on its own AudioSource, so they overlap freely.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    #region Public Variables
    public AudioClip fireSound;
    public AudioClip missileLaunch;
    public AudioClip blast;
    public AudioClip death;
    public AudioClip transformingSound;
    #endregion

    #region Private Variables
    private AudioSource audioSource;
    private static SoundManager _instance;
    #endregion

    /// <summary>
    /// Looked up once and cached; logs an error and returns null if none exists.
    /// </summary>
    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SoundManager>();

                if (_instance == null)
                {
                    Debug.LogError("No SoundManager in the scene");
                }
            }
            return _instance;
        }
    }

    #region Core Methods

    /// <summary>
    /// A missing clip plays nothing.
    /// </summary>
    public void PlayEffect(AudioClip clip)
    {
        if (clip == null)
            return;

        // Found at first use: another script's Awake may play a sound before this one wakes.
        if (audioSource == null)
            audioSource = GetComponent<AudioSource>();

        audioSource.PlayOneShot(clip);
    }

    #endregion
}
