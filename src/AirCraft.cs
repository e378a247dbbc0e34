/*
 * Flies the object from player input: vertical input builds a clamped pitch, horizontal input
 * turns the heading and banks, the rotation eases toward that target each frame, and each physics
 * step pushes it forward by the slider's value.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;

public class AirCraft : MonoBehaviour, IKillable {
    public float speed = 2f;     // The speed the character will move

    public float pitch;
    public float yaw;
    public float roll;
    bool power = false;
    float horizontal, vertical;
    public Slider speedSlider;
    private Rigidbody m_Rigidbody;

    // Use this for initialization 
    void Start () {
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    void OnEnable()
    {
        GetComponent<AudioSource>().Play();
    }
    // Update is called once per frame
    float tilt;
    void Update() {

        vertical = CrossPlatformInputManager.GetAxis("Vertical");
        horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
        power = CrossPlatformInputManager.GetButton("Shift");

        Vector3 r = new Vector3(0, transform.localEulerAngles.y + (roll * horizontal), -yaw * horizontal);
        // Tilt accumulates, so held input keeps pitching until it reaches the ±60 degree clamp.
        tilt += pitch * vertical;
        tilt = Mathf.Clamp(tilt, -60, 60);
        r.x = -tilt;

        // At 60 fps the factor 4*deltaTime closes about 7% of the remaining gap each frame.
        transform.rotation = Quaternion.Lerp(
            transform.rotation,
            Quaternion.Euler(r),
            4f * Time.deltaTime);
    }

    void FixedUpdate()
    {
        m_Rigidbody.AddForce(transform.forward * speedSlider.value, ForceMode.VelocityChange);
    }
    public void Die()
    {
        // Disabling stops Update and FixedUpdate, so steering and thrust both halt.
        enabled = false; 
    }

    public void Revive()
    {
    }
}
