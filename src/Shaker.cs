using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes the camera's local position around where it rested. Each shake copies the settings it
/// starts with, so changing them mid-shake only affects the next one.
/// </summary>
public class Shaker : MonoBehaviour
{
    #region Public Variables
    public float shakeAmount = 0.3f;
    public float shakeDuration = 0.1f;
    /// <summary>
    /// How fast the offset chases each new random point; higher is more jittery.
    /// </summary>
    public float shakeSpeed = 1f;
    #endregion

    #region Private Variables
    private Vector3 restPosition;
    private bool shaking;
    private int shakeId;
    private static Shaker _instance;
    #endregion

    /// <summary>
    /// Looked up once and cached; logs an error and returns null if none exists.
    /// </summary>
    public static Shaker Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Shaker>();

                if (_instance == null)
                {
                    Debug.LogError("No Shaker in the scene");
                }
            }
            return _instance;
        }
    }

    #region BuiltIn Methods

    void OnDisable()
    {
        // Coroutines end with the object, so put the camera back and retire the running shake.
        if (shaking)
        {
            transform.localPosition = restPosition;
            shaking = false;
        }
        shakeId++;
    }

    #endregion

    #region Core Methods

    /// <summary>
    /// A new shake replaces a running one but keeps the rest position taken before it.
    /// </summary>
    public void StartShake()
    {
        if (!shaking)
            restPosition = transform.localPosition;

        shakeId++;
        shaking = true;
        StartCoroutine(Shake(shakeId, shakeAmount, shakeDuration, shakeSpeed));
    }

    IEnumerator Shake(int id, float amount, float duration, float speed)
    {
        Vector3 offset = Vector3.zero;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            // A newer shake has taken over.
            if (id != shakeId)
                yield break;

            // Fades out over the duration; e.g. halfway through the offset reaches at most
            // amount / 2.
            float fade = 1f - elapsed / duration;
            Vector3 wanted = Random.insideUnitSphere * amount * fade;
            offset = Vector3.Lerp(offset, wanted, Mathf.Clamp01(speed * 20f * Time.deltaTime));
            transform.localPosition = restPosition + offset;

            elapsed += Time.deltaTime;
            yield return null;
        }

        if (id != shakeId)
            yield break;

        transform.localPosition = restPosition;
        shaking = false;
    }

    #endregion
}
