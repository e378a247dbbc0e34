/*
 * Checks collisions for the buildings tag; neither handler takes any action.
 */
using UnityEngine;

public class airplaneCrash : MonoBehaviour {

    void OnCollisionEnter(Collision collision)
    {
		if (collision.transform.tag == "buildings") {
		}
    }

    void OnTriggerEnter(Collider other)
    {
    }
}
