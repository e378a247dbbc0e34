using UnityEngine;

/// <summary>
/// Base for bodies that track whether they are at or below a water line. Subclasses call Tick
/// from their own update and may override it to measure another transform.
/// </summary>
public class Underwater : MonoBehaviour
{
    #region Public Variables
    public float waterHeight;
    [HideInInspector]
    public bool underwater;
    #endregion

    #region Core Methods

    public virtual void Tick()
    {
        underwater = transform.position.y <= waterHeight;
    }

    #endregion
}
