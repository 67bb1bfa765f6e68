/*
 * Fills one weapon card in the UI with the name, damage, attack speed, critical chance and affix
 * text of a weapon the player holds. UpdateCard picks the active or switching weapon by the name
 * of this card's object. CreateCard then replaces the icon and writes every text field from the
 * weapon's WeaponStatsGenerator. Affix lines come from GetAffixDescription, which wraps values in
 * TextMesh Pro rich-text color tags.
 */
using UnityEngine;
using TMPro;
using System.Linq;

public class WeaponCardsUpdater : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI damageText;
    [SerializeField] private TextMeshProUGUI attackSpeedText;
    [SerializeField] private TextMeshProUGUI criticalHitChanceText;
    [SerializeField] private TextMeshProUGUI affixText;
    [SerializeField] private PlayerMovement playerMovement;
    private GameObject weaponIcon;

    private CardName weaponInformation;
    private GameObject weaponObject;

    public void UpdateCard()
    {
        // The card's own object name decides which weapon it shows; any other name makes it show
        // the switching weapon.
        if (gameObject.name == "ActiveWeaponCardOutline")
        {
            weaponObject = playerMovement.activeWeapon;
            CreateCard();
        }
        else
        {
            weaponObject = playerMovement.switchingWeapon;
            CreateCard();
        }
    }

    private void CreateCard()
    {
        // The previous icon is destroyed first so repeated updates don't stack icons. When no
        // weapon is held, the old icon is removed and the texts keep their last values.
        if (weaponIcon != null)
        {
            Destroy(weaponIcon);
        }

        if (weaponObject != null)
        {
            // The first CardName under the weapon, inactive children included, supplies the
            // display name and the icon prefab.
            CardName[] cardNames = weaponObject.GetComponentsInChildren<CardName>(true);
            weaponInformation = cardNames.FirstOrDefault();

            weaponIcon = Instantiate(weaponInformation.cardSprite, new Vector3(0, 30, 0), Quaternion.identity);
            // With worldPositionStays set to false, (0, 30, 0) acts as a local offset inside the
            // card.
            weaponIcon.transform.SetParent(gameObject.transform, false);

            WeaponStatsGenerator weaponStats = weaponObject.GetComponent<WeaponStatsGenerator>();
            // Each weapon type has a fixed ability line, and that line heads the affix list.
            string GetDescription() {
                if (weaponStats.type == WeaponStatsGenerator.DamageType.Scimitar) {
                    return "Deals +10% damage after resetting";
                } else if (weaponStats.type == WeaponStatsGenerator.DamageType.Sai) {
                    return "Critical hits apply <color=#FF1D58>bleeding</color>";
                } else if (weaponStats.type == WeaponStatsGenerator.DamageType.Mace) {
                    return "Deals +20% damage to enemies with debuffs";
                } else if (weaponStats.type == WeaponStatsGenerator.DamageType.Dagger) {
                    return "Damage scales with <color=#E2FF81>movement speed</color>";
                } else if (weaponStats.type == WeaponStatsGenerator.DamageType.Bow) {
                    return "Arrow damage decreases over flight time";
                } else {
                    return "null";
                }
            }

            nameText.text = $"{weaponInformation.cardName} - <color=yellow>Lv. {ToRoman(weaponStats.level)} (+{weaponStats.quality})</color>";
            // The percentage is how far trueDamage exceeds baseDPS. For example, 24 true damage
            // over 20 base gives (1.2 - 1) * 100 = +20%.
            damageText.text = $"<color=#FF5B5B><size=6>{Mathf.RoundToInt(weaponStats.trueDamage)} DPS</size></color> <color=yellow>(+{Mathf.RoundToInt(((weaponStats.trueDamage / weaponStats.baseDPS) - 1) * 100)}%)</color>";
            // attackFrames are counted at 60 per second, so 45 frames shows as 0.75s.
            attackSpeedText.text = $"{(weaponStats.attackFrames / 60f):F2}s Attack Speed";
            criticalHitChanceText.text = $"{weaponStats.criticalHitChance}% <color=#9BA4FF>Critical</color> Chance";

            // Join places "\n> " between affixes, and the next line adds the prefix before the
            // first one, so every affix line starts with "> ".
            string affixes = string.Join("\n> ", weaponStats.affixes.Select(GetAffixDescription));
            affixText.text = $"{GetDescription()}\n> {affixes}";
        }
    }

    private string ToRoman(int number)
    {
        string[] romanNumerals = {     "",    "i",   "ii", "iii",   "iv",    "v",   
        "vi",  "vii", "viii",   "ix",    "x",   "xi", "xii", "xiii",  "xiv",   "xv" };

        // Levels 1 to 15 map to lowercase numerals. Anything else, including 0, returns an empty
        // string, so slot 0 of the table is never read.
        if (number < 1 || number > 15)
        {
            return "";
        }

        return romanNumerals[number];
    }

    private string GetAffixDescription(Affix affix)
    {
        // Color effects based on type
        string GetEffectColor(string effect)
        {
            // Matching ignores case and accepts both the adjective and the verb form, but the
            // original text is what gets displayed. Unknown effects are shown in white.
            switch (effect.ToLower())
            {
                case "burning" or "burn": return $"<color=#FF8010>{effect}</color>";
                case "chilled" or "chill": return $"<color=#469AFF>{effect}</color>";
                case "poisoned" or "poison": return $"<color=#00FF30>{effect}</color>";
                case "bleeding" or "bleed": return $"<color=#FF1D58>{effect}</color>";
                default: return $"<color=white>{effect}</color>";
            }
        }

        // Color critical chance 
        string GetCriticalChanceColor(float chance)
        {
            // Values above 20 use the #FFC323 styling and the longer "hit chance" wording. Values
            // of 20 and below use #86D98C.
            return chance > 20
                ? $"<color=#FFC323>+{chance}%</color> <color=#9BA4FF>critical</color> <color=#FFC323>hit chance</color>"
                : $"<color=#86D98C>+{chance}%</color> <color=#9BA4FF>critical</color> <color=#86D98C>chance</color>";
        }

        string GetEvadeChanceColor(float chance)
        {
            // Values above 30 percent switch to the #FFC323 styling.
            return chance > 30
                ? $"<color=#FFC323>{chance}% to evade incoming damage</color>"
                : $"<color=#86D98C>{chance}% to evade incoming damage</color>";
        }

        // Color based damage value
        string GetBaseDamageColor(float damage)
        {
            // This boundary is inclusive, so 45 and up gets the #FFC323 styling.
            return damage >= 45
                ? $"<color=#FFC323>+{damage}%</color> <color=#FF5B5B>damage</color>"
                : $"<color=#86D98C>+{damage}%</color> <color=#FF5B5B>damage</color>";
        }

        string GetDamageEffectColor(float value)
        {
            // Only a value of exactly 35 gets the #FFC323 styling. Every other value, higher ones
            // included, uses #86D98C.
            return value == 35
                ? $"<color=#FFC323>+{value}% damage to</color> {GetEffectColor(affix.targetEffect)} <color=#FFC323>enemies</color>"
                : $"<color=#86D98C>+{value}% damage to</color> {GetEffectColor(affix.targetEffect)} <color=#86D98C>enemies</color>";
        }

        // Each affix type maps to one line. ChainLightning shows a fixed 50% chance and uses
        // affix.value as the enemy count, with singular wording when the count is 1.
        return affix.type switch
        {
            AffixType.BaseDamageBoost         => GetBaseDamageColor(affix.value),
            AffixType.DamageVsEffect          => GetDamageEffectColor(affix.value),
            AffixType.ApplyEffect             => $"<color=#86D98C>+{affix.value}% chance to {GetEffectColor(affix.targetEffect)} enemies</color>",
            AffixType.OnKillSpeedBoost        => "<color=#86D98C>Increase</color> <color=#E2FF81>movement speed</color> <color=#86D98C>after a kill</color>",
            AffixType.CritialHitChance        => GetCriticalChanceColor(affix.value),
            AffixType.BelowHalfHealthBoost    => $"<color=#86D98C>+{affix.value}% damage below 50%</color> <color=#FF7DC6>health</color>",
            AffixType.EvadeAttack             => GetEvadeChanceColor(affix.value),
            AffixType.EmpowerAttack           => $"<color=#EEA2FF>{affix.value}% chance to</color> <color=#FFFFFF>empower</color> <color=#EEA2FF>the weapon after a hit</color>",
            AffixType.ChainLightning          => $"<color=#EEA2FF>50% chance to</color> <color=#00FFF8>chain lightning</color> <color=#EEA2FF>to {affix.value} nearby {(affix.value == 1 ? "enemy" : "enemies")}</color>",
            AffixType.LifeSteal               => $"<color=#FFC323>Restores {affix.value}%</color> <color=#FF7DC6>health</color> <color=#FFC323>on hit</color>",
            _                                 => "Unknown affix",
        };
    }
}
