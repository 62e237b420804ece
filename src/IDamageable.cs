/// <summary>
/// Implemented by anything that takes damage of a HitType from an Owner.
/// </summary>
public interface IDamageable
{
    void Hit(int damages, HitType hitType, Owner owner);
}
