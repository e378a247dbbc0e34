/*
 * Tracks the hit points of an object. Damage reduces them, and the first drop to zero or below
 * marks the object dead and calls Die on the first IKillable found on it or its children. Repair
 * raises them a little every frame.
 */
using UnityEngine;
using System.Collections;

public class Health : MonoBehaviour, IDamageable
{

    #region Private Variables
    [SerializeField]
    private float startingHealth;
    private float currentHealth;
    private bool isDead;
    #endregion

    #region Getter & Setter
    public float StartingHealth
    {
        get
        {
            return startingHealth;
        }
        set
        {
            startingHealth = value;
        }
    }

    public float CurrentHealth
    {
        get
        {
            return currentHealth;
        }
        set
        {
            currentHealth = value;
        }
    }

    public bool IsDead
    {
        get
        {
            return isDead;
        }
        set
        {
            isDead = value;
        }
    }

    #endregion

    #region BuiltIn Methods

    void Start()
    {
        // Damage taken before Start runs is subtracted from 0 and then overwritten here.
        currentHealth = startingHealth;
    }

    #endregion

    #region Core Methods

    public void TakeDamage(float damageAmount)
    {
        // Once dead, further hits are ignored, so Die is called only once until IsDead is cleared.
        if (isDead)
            return;

        currentHealth -= damageAmount;

        if(currentHealth <=0)
        {
            isDead = true;
            IKillable instance = GetComponentInChildren<IKillable>();
            instance.Die();

        }

    }

    /// <summary>
    /// Behaves like the single-argument overload.
    /// </summary>
    public void TakeDamage(float damageAmount, Vector3 damagePosition)
    {
        if (isDead)
            return;

        currentHealth -= damageAmount;

        if (currentHealth <= 0)
        {
            isDead = true;
            IKillable instance = GetComponentInChildren<IKillable>();
            instance.Die();

        }
    }

    public void Repair(float repairAmount)
    {
        StartCoroutine(RepairHealthSlowly(repairAmount));
        
    }

    /// <summary>
    /// Adds repairAmount every frame until the value reaches startingHealth and may overshoot: 95 +
    /// 10 gives 105 when the start is 100. A zero or negative amount never ends the loop, and
    /// isDead is left unchanged.
    /// </summary>
    IEnumerator RepairHealthSlowly(float repairAmount)
    {
        while(currentHealth < startingHealth)
        {
            currentHealth += repairAmount;
            yield return null;
        }
    }



    #endregion
}
