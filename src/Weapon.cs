/*
 * Player hitscan weapon. Update fires while the cross-platform Shoot button is held and more than
 * fireRate seconds have passed, aiming along the parent Character's direction. Shoot moves and
 * restarts the particle effect, plays the shot sound and casts a ray of up to 100 units. Any
 * IDamageable it hits takes damage, and the enemy health slider is updated to match.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class Weapon : MonoBehaviour
{
    public float power;
    /// <summary>
    /// Seconds between shots, not shots per second; the timer goes back to zero on each shot.
    /// </summary>
    public float fireRate;
    public float bulletLife;
    public ParticleSystem shootEffect;
    private float timer;
    private Character playerHolder;

    void Start()
    {
        playerHolder = GetComponentInParent<Character>();
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (CrossPlatformInputManager.GetButton("Shoot") && timer > fireRate)
        {
            Shoot(playerHolder.direction);
            Debug.Log("Shooting");
        }
    }

    public void Shoot(Vector3 direction)
    {
        shootEffect.transform.position = this.transform.position;
        shootEffect.transform.rotation = Quaternion.LookRotation(direction);
        if (shootEffect.isPlaying)
            shootEffect.Stop();
        shootEffect.Play();

        AllRef.instance.FXPlayerSound.Play();
        Ray shootRay = new Ray(this.transform.position, direction);
        RaycastHit hit;
        // Local copy, so this shot's particle lifetime can be shortened without changing the
        // field.
        float bulletLife = this.bulletLife;
        if (Physics.Raycast(shootRay, out hit, 100))
        {
            float startSpeed = shootEffect.main.startSpeed.constant;
            float travelDist = (hit.point - this.transform.position).magnitude;

            // Lifetime becomes the time a particle needs to reach the hit point: 20 units at a
            // start speed of 40 gives 0.5 s, so the visible bullet ends at the target.
            bulletLife = travelDist / startSpeed;
            var damageableObject = hit.collider.GetComponentInParent<IDamageable>();

            if (damageableObject != null)
            {
                print("Player Health is Decreased - Weapon not mine");
                damageableObject.TakeDamage(power);
                // The slider shows the hit object's health after the damage is applied.
                Character.Instance.enemyHealthSlider.value = damageableObject.CurrentHealth;
            }
        }
        // A miss keeps the full bulletLife rather than the last hit's travel time.
        var mainModule = shootEffect.main;


        mainModule.startLifetimeMultiplier = bulletLife;
        timer = 0;
    }

}
