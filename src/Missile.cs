/*
 * Applies projectile damage on trigger contact. A collider tagged Enemy takes 100 damage at once,
 * shows the enemy health bar and destroys the missile; any other contact schedules an area blast
 * eight seconds later.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
    int attackMask;
    public LayerMask toCollideWith;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {
        attackMask = LayerMask.GetMask("Water");
        attackMask = LayerMask.GetMask("Body");
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Enemy")
        {
            print("Damage is taken 1");

            EffectsManager.Instance.PlayEffect(ref EffectsManager.Instance.explosionEffect,transform.position);
            SoundManager.Instance.PlayEffect(SoundManager.Instance.blast);

            // Effects play on any Enemy contact; damage and the health bar need an IDamageable on
            // the collider or one of its parents.
            IDamageable enemy = other.GetComponentInParent<IDamageable>();
            if (enemy != null)
            {
                enemy.TakeDamage(100);
                AllRef.instance.EnemyHealthSlider.gameObject.SetActive(true);
                AllRef.instance.EnemyHealthSlider.maxValue = enemy.StartingHealth;
                AllRef.instance.EnemyHealthSlider.value = enemy.CurrentHealth;
                print("Damage is taken 2");
            }
            Destroy(this.gameObject);
        }

        else

        {
            // Each non-enemy trigger contact schedules another Explode call.
            Invoke("Explode", 8);
        }
    }
    public void Explode()
    {

        SoundManager.Instance.PlayEffect(SoundManager.Instance.blast);
        // The blast deals 10 damage per collider on the Body layer within 15 units, so a target
        // with several such colliders is hit once per collider.
        Collider[] targetCols = Physics.OverlapSphere(transform.position, 15, LayerMask.GetMask("Body"));

        for (int i = 0; i < targetCols.Length; i++)
        {
            IDamageable target = targetCols[i].GetComponentInParent<IDamageable>();
            if (target != null)
            {
                target.TakeDamage(10);
                print("Damage is taken");
            }
        }
        Destroy(this.gameObject);

    }

}
