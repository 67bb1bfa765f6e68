/// <summary>
/// Lets attack code trigger a weapon's animation without knowing its concrete type.
/// </summary>
public interface IWeapon
{
    void PlayAnimation();
}
