/*
 * Initialize rolls generated stats from depth, then calls WeaponDamage.Initialize: level is depth
 * with a floor of 1, quality 0 to 3, and up to three random affixes whose values come from
 * affixRanges; damage-boost affixes scale trueDamage and critical ones add to criticalHitChance.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponStatsGenerator : MonoBehaviour
{
    public enum DamageType { Scimitar, Sai, Mace, Dagger, Bow }

    // ==================================================== Base Stats
    [Header("Base Stats")]
    public DamageType type;
    public float baseDPS;
    public float attackFrames;
    public float criticalHitChance;

    // ==================================================== Generated Stats
    [Header("Generated Stats")]
    public int depth;
    public int level;
    public int quality;
    public float trueDamage;
    public List<Affix> affixes = new List<Affix>();

    // Value range of each AffixType, in its order
    private static readonly int[,] affixRanges = { { 10, 50 }, { 15, 35 }, { 10, 30 }, { 0, 0 }, { 5, 25 }, { 20, 40 }, { 5, 35 }, { 5, 15 }, { 1, 3 }, { 1, 3 } };
    private static readonly string[] effects = { "burn", "chill", "poison", "bleed" };

    // ==================================================== Functions
    public void Initialize()
    {
        level = Mathf.Max(1, depth);
        quality = Random.Range(0, 4);

        float damageBoost = 0f;
        affixes.Clear();
        // Levels 1 to 4 give one affix, 5 to 9 two, 10 and up three.
        int affixCount = Mathf.Min(3, 1 + level / 5);
        for (int i = 0; i < affixCount; i++)
        {
            // Types may repeat, so two BaseDamageBoost rolls both count.
            var type = (AffixType)Random.Range(0, affixRanges.GetLength(0));
            var affix = new Affix
            {
                type = type,
                value = Random.Range(affixRanges[(int)type, 0], affixRanges[(int)type, 1] + 1),
                targetEffect = effects[Random.Range(0, effects.Length)]
            };
            affixes.Add(affix);

            if (type == AffixType.BaseDamageBoost)
            {
                damageBoost += affix.value;
            }
            else if (type == AffixType.CritialHitChance)
            {
                criticalHitChance += affix.value;
            }
        }

        // Example: baseDPS 10, level 3, quality 2, boost 20 gives 10 × 1.3 × 1.2 = 15.6.
        trueDamage = baseDPS * (1 + 0.1f * (level - 1) + 0.05f * quality) * (1 + damageBoost / 100f);
        GetComponent<WeaponDamage>().Initialize();
    }
}
