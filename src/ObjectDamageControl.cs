/*
 * IKillable with no-op Die and Revive; Die is virtual so subclasses can override it.
 */
using UnityEngine;

public class ObjectDamageControl : MonoBehaviour, IKillable
{
    public virtual void Die()
    {
    }

    public void Revive()
    {

    }
}
