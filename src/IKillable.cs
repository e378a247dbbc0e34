/// <summary>
/// Anything that can die and come back; Health sends Die to the first one it finds.
/// </summary>
public interface IKillable
{
    void Die();
    void Revive();
}
