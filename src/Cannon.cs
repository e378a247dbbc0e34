/*
 * Fires a burst of cannonballs in a ballistic arc toward a point on the plane y = 0. Fire sets the
 * global gravity and stores the target, then a coroutine spawns burstCount shots 0.3 s apart. Each
 * shot jitters the target, then solves for a launch velocity that rises cannonBallHeight above the
 * muzzle before it falls onto that target.
 */
using UnityEngine;
using System.Collections;

public class Cannon : MonoBehaviour {

    #region Public Variables
    public Rigidbody cannonProjectile;
    public GameObject muzzleFlash;
    public float aimThreshold;
    #endregion

    #region Private Variables
    [SerializeField]
    private Transform muzzlePoint;
    private BattleShip ship;
    private Vector3 launchVelocity;
    private Vector3 targetPosition;
    private float cannonBallHeight = 10f;
    private float gravity = -9.8f;
    public int burstCount = 2;
    #endregion

    #region BuiltIn Methods

    private void Awake()
    {
        ship = GetComponentInParent<BattleShip>();
    }

    #endregion

    #region Core Methods

    public void Fire(Vector3 position)
    {
        // Physics.gravity is global, so this changes gravity for every rigidbody in the scene to
        // match the value the arc formula assumes.
        Physics.gravity = Vector3.up * gravity;

        targetPosition = position;

        StartCoroutine(StartFiring());
    }

    IEnumerator StartFiring()
    {
        for (int i = 0; i < burstCount; i++)
        {
            // The jitter accumulates, because each shot offsets the previous shot's
            // already-jittered point; a new Fire during a burst replaces the shared target.
            targetPosition += Random.insideUnitSphere * aimThreshold;  // To insure good accuracy when we firing in the air
            targetPosition.y = 0;

            Instantiate(muzzleFlash, muzzlePoint.position, transform.rotation);
            Rigidbody cannonBall = Instantiate(cannonProjectile, muzzlePoint.position + muzzlePoint.forward, Quaternion.identity);
            cannonBall.velocity = Vector3.zero;


                cannonBall.velocity = CalculateLaunchVelocity(targetPosition, cannonBall);

            SoundManager.Instance.PlayEffect(SoundManager.Instance.missileLaunch);
            yield return new WaitForSeconds(0.3f);
        }
       

    }

    /// <summary>
    /// v here is the total flight time: the rise time to the apex plus the fall time to the target.
    /// For example, from y = 5 to y = 0 the rise is √(20/9.8) ≈ 1.43 s, the fall is √(30/9.8) ≈
    /// 1.75 s, and vy = √196 = 14; the horizontal velocity is the offset ÷ 3.18. A target more than
    /// cannonBallHeight above the ball makes the second square root NaN.
    /// </summary>
    Vector3 CalculateLaunchVelocity(Vector3 target, Rigidbody ball)
    {

        float targetY = target.y;
        float planeY = ball.position.y;
        float height = targetY - planeY;

        Vector3 planeTarget = new Vector3(target.x - ball.position.x, 0, target.z - ball.position.z);


        float v = Mathf.Sqrt(-2 * cannonBallHeight / gravity) + Mathf.Sqrt(2 * (height - cannonBallHeight) / gravity);
        Vector3 vy = Vector3.up * Mathf.Sqrt(-2 * gravity * cannonBallHeight);
        Vector3 vxz = planeTarget / v;
        return vxz + (vy * -Mathf.Sign(gravity));
    }

    #endregion
}
