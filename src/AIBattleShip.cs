using UnityEngine;

/// <summary>
/// Sails a BattleShip through its InputHandler, run from BattleShip.Update. An enemy ship hunts
/// the player's current form; an ally hunts the nearest living enemy ship. Far away it heads
/// for the target, near it turns to bring the target abeam, and within firingRange it aims the
/// cannons and fires through BattleShip.AIAttacking.
/// </summary>
[RequireComponent(typeof(BattleShip))]
public class AIBattleShip : MonoBehaviour
{
    #region Public Variables
    [HideInInspector]
    public BattleShip battleShip;
    [HideInInspector]
    public Health myHealth;
    public float firingRange = 150f;
    /// <summary>
    /// Closer than this the ship stops closing in and circles the target.
    /// </summary>
    public float circleDistance = 80f;
    /// <summary>
    /// Heading error in degrees that gives full rudder.
    /// </summary>
    public float fullSteerAngle = 45f;
    #endregion

    #region Private Variables
    private Cannon[] cannons;
    private AIBattleShip[] ships;
    #endregion

    #region BuiltIn Methods

    void Awake()
    {
        battleShip = GetComponent<BattleShip>();
        myHealth = GetComponent<Health>();
        cannons = GetComponentsInChildren<Cannon>();
    }

    #endregion

    #region Core Methods

    public void Tick()
    {
        InputHandler input = battleShip.input;
        Transform target = FindTarget();

        if (target == null || (myHealth != null && myHealth.IsDead))
        {
            input.vertical = 0f;
            input.horizontal = 0f;
            input.aiming = false;
            input.fire = false;
            return;
        }

        Vector3 toTarget = target.position - transform.position;
        toTarget.y = 0f;
        float distance = toTarget.magnitude;

        // Signed bearing of the target from the bow: positive to starboard, e.g. 90 is abeam
        // on the right.
        float bearing = Vector3.Angle(transform.forward, toTarget);
        if (transform.InverseTransformDirection(toTarget).x < 0f)
            bearing = -bearing;

        if (distance > circleDistance)
        {
            input.vertical = 1f;
            input.horizontal = Mathf.Clamp(bearing / fullSteerAngle, -1f, 1f);
        }
        else
        {
            // Keeps the target 90 degrees off the bow on whichever side it already is; half speed
            // still gives the hull enough way to steer.
            float error = bearing - 90f * Mathf.Sign(bearing);
            input.vertical = 0.5f;
            input.horizontal = Mathf.Clamp(error / fullSteerAngle, -1f, 1f);
        }

        input.aiming = distance <= firingRange;
        input.fire = input.aiming;

        if (input.aiming)
            AimCannons(target.position);

        battleShip.AIAttacking(target.position);
    }

    void AimCannons(Vector3 targetPosition)
    {
        for (int i = 0; i < cannons.Length; i++)
        {
            Vector3 dir = targetPosition - cannons[i].transform.position;
            if (dir != Vector3.zero)
                cannons[i].transform.rotation = Quaternion.LookRotation(dir);
        }
    }

    /// <summary>
    /// Null when there is nothing to attack: no player, a dead player, or no living enemy ship.
    /// </summary>
    Transform FindTarget()
    {
        if (battleShip.Type == BattleShip.ShipType.Enemy)
        {
            AllRef refs = AllRef.instance;
            if (refs == null || refs.charactermanager == null || refs.charactermanager.currentController == null)
                return null;
            if (refs.PlayerHealth != null && refs.PlayerHealth.IsDead)
                return null;

            return refs.charactermanager.currentController.transform;
        }

        Transform nearest = NearestEnemyShip();
        if (nearest == null)
        {
            // Ships switched on since the last look-up are found here.
            ships = FindObjectsOfType<AIBattleShip>();
            nearest = NearestEnemyShip();
        }
        return nearest;
    }

    Transform NearestEnemyShip()
    {
        if (ships == null)
            return null;

        Transform nearest = null;
        float nearestDistance = Mathf.Infinity;
        for (int i = 0; i < ships.Length; i++)
        {
            AIBattleShip ship = ships[i];
            // Sunk ships are hidden ten seconds after death, so both checks are needed.
            if (ship == null || !ship.gameObject.activeInHierarchy || ship.battleShip.Type != BattleShip.ShipType.Enemy)
                continue;
            if (ship.myHealth != null && ship.myHealth.IsDead)
                continue;

            float d = Vector3.Distance(transform.position, ship.transform.position);
            if (d < nearestDistance)
            {
                nearestDistance = d;
                nearest = ship.transform;
            }
        }
        return nearest;
    }

    #endregion
}
