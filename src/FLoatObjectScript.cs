using UnityEngine;

/// <summary>
/// Keeps a rigidbody afloat: below waterLevel it is pushed up in proportion to its depth, with
/// damping on its vertical speed so it settles instead of bouncing.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class FLoatObjectScript : MonoBehaviour
{
    #region Public Variables
    public float waterLevel = 0f;
    /// <summary>
    /// Upward acceleration per unit of depth; against gravity 9.8 a value of 10 floats the pivot
    /// about 1 unit under waterLevel.
    /// </summary>
    public float buoyancy = 10f;
    public float damping = 3f;
    [HideInInspector]
    public Rigidbody objectRigidBody;
    #endregion

    #region BuiltIn Methods

    void Awake()
    {
        objectRigidBody = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        float depth = waterLevel - transform.position.y;
        if (depth <= 0f)
            return;

        // Acceleration ignores mass, so heavy and light hulls float at the same depth.
        float lift = buoyancy * depth - damping * objectRigidBody.velocity.y;
        objectRigidBody.AddForce(Vector3.up * lift, ForceMode.Acceleration);
    }

    #endregion
}
