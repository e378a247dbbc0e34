using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the shared particle effects. Each field starts as a prefab; its first use places an
/// instance in the scene and the field is pointed at it, so later calls move and replay that one.
/// </summary>
public class EffectsManager : MonoBehaviour
{
    #region Public Variables
    public ParticleSystem explosionEffect;
    public ParticleSystem deathEffect;
    #endregion

    #region Private Variables
    private List<ParticleSystem> instances = new List<ParticleSystem>();
    private static EffectsManager _instance;
    #endregion

    /// <summary>
    /// Looked up once and cached; logs an error and returns null if none exists.
    /// </summary>
    public static EffectsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<EffectsManager>();

                if (_instance == null)
                {
                    Debug.LogError("No EffectsManager in the scene");
                }
            }
            return _instance;
        }
    }

    #region Core Methods

    /// <summary>
    /// Restarts the effect at position; an unset effect plays nothing.
    /// </summary>
    public void PlayEffect(ref ParticleSystem effect, Vector3 position)
    {
        if (effect == null)
            return;

        if (!instances.Contains(effect))
        {
            effect = Instantiate(effect, position, Quaternion.identity);
            instances.Add(effect);
        }

        effect.transform.position = position;
        if (effect.isPlaying)
            effect.Stop();
        effect.Play();
    }

    #endregion
}
