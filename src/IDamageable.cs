/// <summary>
/// Anything weapons can hurt; Health implements it.
/// </summary>
public interface IDamageable
{
    float StartingHealth { get; set; }
    float CurrentHealth { get; set; }

    void TakeDamage(float damageAmount);
}
