/*
 * Applies a melee weapon's hits to enemies that overlap its trigger while an attack animation
 * runs. Affix rolls, weapon-type bonuses and critical hits combine into one damage number.
 * Initialize copies stats from WeaponStatsGenerator, and NewAttack must be called at the start of
 * each swing to clear the per-swing hit set. Critical hits start a brief slow-motion coroutine. An
 * affix sets the empower state, the next hit consumes it, and it cannot re-arm until that attack
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponDamage : MonoBehaviour
{
    public WeaponStatsGenerator weaponStatsGenerator;
    public Animator animator;
    [HideInInspector] public bool empowered;
    private bool empowerCooldown;
    /// <summary>
    /// OnTriggerStay2D fires on every physics step during an overlap, so this set limits each enemy
    /// to one hit per swing.
    /// </summary>
    public HashSet<EnemyHealth> enemiesHitThisAttack = new();
    private WeaponAnimationManager animationManager;

    [Header("---- Audio ----")]
    public AudioClip hit;
    public AudioClip crit;

    private PlayerMovement playerMovement;
    private Camera mainCamera;
    public float Damage { get; set; }
    public float AttackDuration { get; private set; }
    public bool SpeedBoost { get; private set; }
    public bool BelowHalfHealthBoost { get; private set; }

    private Coroutine timeSlowCoroutine;
    private float timeSlowInitialSize;

    private void Start()
    {
        playerMovement = GameObject.Find("Cyrus").GetComponent<PlayerMovement>();
        mainCamera = GameObject.Find("GameCamera").GetComponent<Camera>();

        animationManager = GetComponent<WeaponAnimationManager>();
    }

    public void Initialize()
    {
        Damage = weaponStatsGenerator.trueDamage;
        // Frames are counted at 60 per second, so 30 attackFrames gives 0.5 seconds.
        AttackDuration = weaponStatsGenerator.attackFrames / 60.0f;
        foreach (Affix affix in weaponStatsGenerator.affixes)
        {
            if (affix.type == AffixType.OnKillSpeedBoost)
            {
                SpeedBoost = true;
            }
            else if (affix.type == AffixType.BelowHalfHealthBoost)
            {
                BelowHalfHealthBoost = true;
            }
        }
    }

    public void NewAttack()
    {
        enemiesHitThisAttack.Clear();
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (!animationManager.isAttacking) return;
        if (other.gameObject.layer != LayerMask.NameToLayer("Enemy")) return;
        
        EnemyHealth enemyHealth = other.GetComponent<EnemyHealth>();

        if (enemyHealth == null || enemyHealth.isImmune || enemiesHitThisAttack.Contains(enemyHealth)) return;
        
        enemiesHitThisAttack.Add(enemyHealth);

        float bonusDamagePercentage = 0f;
        float chainLightningActive = 0f;
        List<string> randomAppliedEffects = new List<string>();

        // An empower set on an earlier hit is consumed here. StartCoroutine raises the cooldown
        // flag immediately, and the camera is restored if a slow-motion zoom is active.
        if (empowered) {
            StartCoroutine(EmpowerCooldown());
            if (timeSlowCoroutine != null) mainCamera.orthographicSize = timeSlowInitialSize;
            GameObject.Find("Cyrus").GetComponent<PlayerHealth>().EmpowerAttack();
            empowered = false;
        }

        // Affixes are checked independently in list order, and percentage bonuses add rather than
        // multiply. affix.value is a percent, so ApplyEffect with 25 passes when Random.value <=
        // 0.25.
        foreach (Affix affix in weaponStatsGenerator.affixes)
        {
            if (affix.type == AffixType.DamageVsEffect)
            {
                foreach (string effect in enemyHealth.enemyEffects)
                {
                    if (effect == affix.targetEffect)
                    {
                        bonusDamagePercentage += affix.value;
                        // The break keeps one affix from counting a matching effect twice when it
                        // appears more than once on the enemy.
                        break;
                    }
                }
            }
            else if (affix.type == AffixType.ApplyEffect && Random.value <= affix.value / 100f)
            {
                randomAppliedEffects.Add(affix.targetEffect);
            }
            else if (affix.type == AffixType.BelowHalfHealthBoost && PlayerHealth.health <= PlayerHealth.baseHealth / 2f)
            {
                bonusDamagePercentage += affix.value;
            }
            else if (affix.type == AffixType.EmpowerAttack && !empowerCooldown && !empowered && Random.value <= affix.value / 100f)
            {
                empowered = true;
                Instantiate(playerMovement.empowerIcon, playerMovement.transform.position + new Vector3(-0.003f, 0.4325f, 0f), Quaternion.identity, playerMovement.transform);
            }
            else if (affix.type == AffixType.ChainLightning && Random.value <= 0.5f)
            {
                // If several ChainLightning affixes pass, the last one in the list wins.
                chainLightningActive = affix.value;
            }
            else if (affix.type == AffixType.LifeSteal)
            {
                // Heals a percentage of base health, capped at base. With base 100 and value 5,
                // health goes from 97 to 100, not 102.
                PlayerHealth.health += PlayerHealth.baseHealth * (affix.value / 100f);
                if (PlayerHealth.health > PlayerHealth.baseHealth)
                {
                    PlayerHealth.health = PlayerHealth.baseHealth;
                }
            }
        }

        Color32 textColor;

        // Random.Range with ints returns 0 to 99, so a critical chance of 25 passes for 25 of the
        // 100 values. Because an earlier empower was cleared above, empowered is true here only
        // when the EmpowerAttack affix armed it during this same hit.
        if (Random.Range(0, 100) < weaponStatsGenerator.criticalHitChance || empowered)
        {
            textColor = new Color32(229, 55, 53, 255);
        }
        else
        {
            textColor = new Color32(219, 171, 14, 255);
        }

        // Only one type branch can apply per hit. The crit result travels through textColor, which
        // is why Sai's bleed compares against the critical color.
        if (weaponStatsGenerator.type == WeaponStatsGenerator.DamageType.Scimitar && animator.GetCurrentAnimatorStateInfo(0).IsName("ScimitarDraw"))
        {
            bonusDamagePercentage += 10f;
        }
        else if (weaponStatsGenerator.type == WeaponStatsGenerator.DamageType.Sai && textColor.Equals(new Color32(229, 55, 53, 255)))
        {
            enemyHealth.ApplyEffects(new List<string> { "bleed" });
        }
        else if (weaponStatsGenerator.type == WeaponStatsGenerator.DamageType.Mace && enemyHealth.enemyEffects.Count > 0)
        {
            bonusDamagePercentage += 20f;
        } else if (weaponStatsGenerator.type == WeaponStatsGenerator.DamageType.Dagger)
        {
            // speedState 2, 3 and 4 give +11%, +30% and +55%. Any other state gives no bonus.
            bonusDamagePercentage += playerMovement.speedState == 2 ? 11 : (playerMovement.speedState == 3 ? 30 : (playerMovement.speedState == 4 ? 55 : 0));
        }

        // chainLightningActive is 0 unless its roll passed, and the unboosted Damage is what gets
        // passed on.
        enemyHealth.ChainLightning(Damage, chainLightningActive);

        // Example: Damage 40 with +20% from Mace and +10% from DamageVsEffect gives 40 * 1.3 = 52.
        float finalDamage = Damage * (1 + bonusDamagePercentage / 100);

        if (textColor.Equals(new Color32(219, 171, 14, 255)))
        {
            MusicManager.PlaySFX(hit, 0.6f, 1.2f);
        }
        else
        {
            MusicManager.PlaySFX(crit, 0.8f, 1f);
            StartCoroutine(TimeSlow());
        }
        
        enemyHealth.TakeDamage(finalDamage, textColor);
        enemyHealth.ApplyEffects(randomAppliedEffects);

        // Each rolled poison effect also spawns a cloud, after the effects have been applied.
        foreach (string effect in randomAppliedEffects) {
            if (effect == "poison") {
                enemyHealth.SpawnPoisonCloud();
            }
        }
    }

    IEnumerator TimeSlow() 
    {
        // A running slow-motion is stopped and its camera size restored first, so the new routine
        // saves the unzoomed size rather than the 0.99 one.
        if (timeSlowCoroutine != null) {
            StopCoroutine(timeSlowCoroutine);
            mainCamera.orthographicSize = timeSlowInitialSize;
            timeSlowCoroutine = null;
        }

        timeSlowCoroutine = StartCoroutine(TimeSlowRoutine());
        yield break;
    }

    private IEnumerator TimeSlowRoutine() 
    {
        Time.timeScale = 0.1f;
        // fixedDeltaTime is scaled along with timeScale so physics keeps the same step rate in
        // real time: 0.02 * 0.1 = 0.002.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        float initialSize = mainCamera.orthographicSize;
        timeSlowInitialSize = initialSize;
        mainCamera.orthographicSize = initialSize * 0.99f;

        // This wait lasts 0.1 real seconds regardless of the reduced timeScale.
        yield return new WaitForSecondsRealtime(0.1f);

        mainCamera.orthographicSize = initialSize;
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 0.02f;
        timeSlowCoroutine = null; 
    }

    private IEnumerator EmpowerCooldown()
    {
        empowerCooldown = true;

        // Polls every frame, so the cooldown lasts until the animation manager's attacking flag
        // goes false.
        while (animationManager.isAttacking)
        {
            yield return null;
        }

        empowerCooldown = false;
    }
}
