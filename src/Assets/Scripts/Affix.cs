/// <summary>
/// A serializable affix record: a kind from AffixType, a numeric value and a named effect string.
/// </summary>
[System.Serializable]
public class Affix
{
    public AffixType type;
    public float value;
    public string targetEffect;
}

public enum AffixType
{
    BaseDamageBoost,
    DamageVsEffect,
    ApplyEffect,
    OnKillSpeedBoost,
    CritialHitChance,
    BelowHalfHealthBoost,
    EvadeAttack,
    EmpowerAttack,
    ChainLightning,
    LifeSteal
}
