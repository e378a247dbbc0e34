/*
 * Fires a rate-limited hitscan shot from the muzzle toward the player whenever another component
 * calls Shoot. Start caches the AudioSource and assigns the fire clip, so Shoot must not run
 * before Start. Each accepted shot plays the sound, restarts the muzzle flash and casts a ray
 * toward the player. A hit on an object tagged Player or Car spawns a short-lived impact effect,
 * but only Player hits deal damage, through IDamageable.
 */
using UnityEngine;

public class GunScript : MonoBehaviour
{

    public float Damage = 1f;

    public float Range = 100f;

    public float FireRate = 1f;

    /// <summary>
    /// Earliest Time.time at which the next shot is accepted; the initial 0.5 means no shot is
    /// fired in the first half second.
    /// </summary>
    float NextTimeToFire = 0.5f;

    Vector3 toPlayer;

    public ParticleSystem MuzzleFlash;

    public GameObject Impact;
    GameObject temporaryImpact;


    public AudioClip FireSound; 
    AudioSource GunPlay;

    void Start()
    {
        GunPlay = GetComponent<AudioSource>();
        GunPlay.clip = FireSound;
    }

    public void Shoot()
    {
        // The direction is measured from the muzzle itself, but the ray below starts one unit
        // higher, so it runs parallel to the muzzle-to-player line rather than along it.
        toPlayer = AllRef.instance.PlayerMain.transform.position - MuzzleFlash.transform.position;

        if (Time.time > NextTimeToFire)
        {
            // With FireRate 2 the next shot is accepted 0.5 s later; a FireRate of 0 gives an
            // infinite delay after the first shot.
            NextTimeToFire = Time.time + 1f / FireRate;
            GunPlay.Play();
            // Stopping first makes Play restart the flash from its beginning when shots come
            // quickly.
            if (MuzzleFlash.isPlaying)
            {
                MuzzleFlash.Stop();
            }
            MuzzleFlash.Play();

            RaycastHit Hit;
            if (Physics.Raycast(MuzzleFlash.transform.position + Vector3.up, toPlayer, out Hit, Range))
            {

                if (AllRef.instance.PlayerMain != null)
                {
                    if (Hit.transform.tag == "Player" || Hit.transform.tag == "Car")
                    {
                        if (Hit.transform.tag == "Player")
                        {
                            IDamageable takeDamageableObject = Hit.collider.GetComponentInParent<IDamageable>();

                            if (takeDamageableObject != null)
                            {
                                takeDamageableObject.TakeDamage(Damage);
                            }
                            print("User Taking damage");


                            if (AllRef.instance.PlayerHealth.CurrentHealth <= 0)
                            {
                                print("Player Health is ZERO - GameOVEWR ");
                            }


                        }


                        // The impact effect faces along the hit object's forward axis, not the
                        // surface normal, and is destroyed after two seconds.
                        temporaryImpact =  Instantiate(Impact, Hit.point, Quaternion.LookRotation(Hit.transform.forward));

                        Destroy(temporaryImpact, 2f);

                    }
                }
               
            }
        }
    }
}
