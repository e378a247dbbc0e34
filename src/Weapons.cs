/*
 * While Fire1 is held, fires once the timer exceeds fireRate. Each shot moves and replays the
 * muzzle particle effect, plays a sound, casts a 100-unit ray, damages the first IDamageable on
 * the hit object or its parents, and shows that target's health on the enemy slider. The particle
 * lifetime is set so the particles end at the hit point.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class Weapons : MonoBehaviour
{

    #region Public Variables
    public float power;
    public float fireRate;
    public float bulletLife;
    public ParticleSystem shootEffect;
    #endregion

    #region Private Variables
    float timer;
    Character playerHolder;
    #endregion

    void Start () {
        playerHolder = GetComponentInParent<Character>();
    }
	
	// Update is called once per frame
	void Update () {
        // The comparison with fireRate is strict, and only Shoot resets the timer.
        timer += Time.deltaTime;

        if (CrossPlatformInputManager.GetButton("Fire1"))
            if (timer > fireRate)
                Shoot(playerHolder.direction);
    }

    public void Shoot(Vector3 direction)
    {
        shootEffect.transform.position = transform.position;
        shootEffect.transform.rotation = Quaternion.LookRotation(direction);

        // Stopping the effect first restarts it even while a previous shot's particles are still
        // playing.
        if (shootEffect.isPlaying)
        {
            shootEffect.Stop();
        }
        shootEffect.Play();
        SoundManager.Instance.PlayEffect(SoundManager.Instance.fireSound);

        Ray ray = new Ray(transform.position, direction);
        RaycastHit hit;
        float lifetime = bulletLife;

        if (Physics.Raycast(ray, out hit, 100f))
        {
            IDamageable health = hit.collider.GetComponentInParent<IDamageable>();

            // Reads only the constant mode of the start speed.
            float shootSpeed = shootEffect.main.startSpeed.constant;

            float hitDistance = (hit.point - transform.position).magnitude;
            // For example, a hit 20 units away with a speed of 40 gives a lifetime of 0.5 s; a
            // miss keeps bulletLife.
            lifetime = hitDistance / shootSpeed;

            if (health != null)
            {
                health.TakeDamage(power);
                Character.Instance.enemyHealthSlider.maxValue = health.StartingHealth;
                Character.Instance.enemyHealthSlider.value = health.CurrentHealth;
            }
        }

        // The main module is a struct accessor, but setting its properties changes the particle
        // system itself.
        var main = shootEffect.main;        //To set Life Time
        main.startLifetimeMultiplier = lifetime;
        timer = 0;
    }
}
