/*
 * Spins the object about its own up axis at speed degrees per second.
 */
using UnityEngine;

public class HeliWingsRotator : MonoBehaviour
{
    public float speed = 10;

    void Start()
    {
    }

    void Update()
    {
        transform.rotation *= Quaternion.Euler(Vector3.up * Time.deltaTime * speed);
    }
}
