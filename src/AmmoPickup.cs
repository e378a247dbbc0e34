using UnityEngine;

/// <summary>
/// Ammo box: the player walking into it raises AmmoPick, which PickUpTutorial waits for, and the
/// box goes away.
/// </summary>
public class AmmoPickup : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            EventManager.TriggerEvent("AmmoPick");
            Destroy(gameObject);
        }
    }
}
