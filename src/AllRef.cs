/*
 * Gathers the scene's player objects, health, UI, cameras, cutscene objects and sound sources on
 * one component, so other scripts can reach them through the shared instance.
 */
using UnityEngine;
using UnityEngine.UI;
using FENRARA;

public class AllRef : MonoBehaviour
{
    /// <summary>
    /// The instance is found by a scene search on first access and then cached. It is searched
    /// again after the old object is destroyed, because Unity treats destroyed objects as null.
    /// </summary>
    static AllRef _allref;
    public static AllRef instance
    {
        get
        {
            if (_allref == null)
                _allref = FindObjectOfType<AllRef>();
            return _allref;
        }
    }
    public InputHadler inputhadler;
    public GameObject PlayerMain;
    public Health PlayerHealth;
    public GameObject OnDeathUIOBJ;
    public Character charactermanager;
    public GameObject CameraManagerObj;
    public Slider EnemyHealthSlider;
    public bl_MiniMap blminimap;

    public GameObject cutscene;
    public GameObject cutsceneEnemies;
    public Camera CharacterMainCamera;

    public AudioSource FXPlayerSound;
    public AudioSource TransformingSound;
    public AudioSource MissleLaunchSound;
    public AudioSource FXRino;
}
