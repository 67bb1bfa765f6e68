/*
 * Applies damage to an enemy. Direct hits and effect ticks both go through LoseHealth, which shows
 * a damage number and, on the hit that drops health to zero or below, counts the kill, notifies
 * the PlayerMovement on the object named Cyrus, scatters coins and destroys the object; surviving
 * direct hits add brief immunity and a push away from Cyrus. Effects run as one coroutine per
 * name, and ChainLightning sends bolts to the nearest living others.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class EnemyHealth : MonoBehaviour
{
    [Header("Prefabs")]
    [SerializeField] private GameObject damageNumber;
    [SerializeField] private GameObject coin;
    [SerializeField] private GameObject poisonCloud;

    [Header("Health")]
    public float health;
    public float coinDropCount;
    public float knockbackForce = 20f;
    [SerializeField] private float effectDamage = 2f;
    [SerializeField] private float effectDuration = 3f;

    [Header("State")]
    public bool isImmune;
    public bool isChilled;
    public bool takingKnockback;
    /// <summary>
    /// Names of effects now running; a listed effect is not restarted, so repeated applications
    /// neither stack nor refresh its duration.
    /// </summary>
    public List<string> enemyEffects = new List<string>();

    // ==================================================== Damage
    public void TakeDamage(float damage, Color32 color)
    {
        LoseHealth(damage, color);
        if (health > 0f)
        {
            StartCoroutine(Immunity());
            StartCoroutine(Knockback());
        }
    }

    private void LoseHealth(float damage, Color32 color)
    {
        // Stops further loss after death, so a late effect tick before the deferred Destroy cannot
        // count the kill twice.
        if (health <= 0f)
        {
            return;
        }

        health -= damage;
        var number = Instantiate(damageNumber, transform.position, Quaternion.identity).GetComponent<TextMeshPro>();
        number.text = Mathf.RoundToInt(damage).ToString();
        number.color = color;

        if (health <= 0f)
        {
            RoomManager.enemiesKilled++;
            GameObject.Find("Cyrus").GetComponent<PlayerMovement>().EnemyKilled();
            // coinDropCount is a float, so 2.5 drops three coins (i = 0, 1, 2).
            for (int i = 0; i < coinDropCount; i++)
            {
                Instantiate(coin, transform.position + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), 0f), Quaternion.identity);
            }
            Destroy(gameObject);
        }
    }

    private IEnumerator Immunity()
    {
        isImmune = true;
        yield return new WaitForSeconds(0.2f);
        isImmune = false;
    }

    private IEnumerator Knockback()
    {
        takingKnockback = true;
        Vector3 direction = (transform.position - GameObject.Find("Cyrus").transform.position).normalized;
        float timer = 0f;
        while (timer < 0.1f)
        {
            // Total push is roughly knockbackForce × 0.1, so about 2 units at the default 20,
            // whatever the frame rate.
            transform.position += knockbackForce * Time.deltaTime * direction;
            timer += Time.deltaTime;
            yield return null;
        }
        takingKnockback = false;
    }

    // ==================================================== Effects
    public void ApplyEffects(List<string> effects)
    {
        foreach (string effect in effects)
        {
            if (!enemyEffects.Contains(effect))
            {
                StartCoroutine(Effect(effect));
            }
        }
    }

    private IEnumerator Effect(string effect)
    {
        enemyEffects.Add(effect);
        // The |= here and the &= at the end keep isChilled true while a chill runs; other effects
        // leave it unchanged.
        isChilled |= effect == "chill";

        // Duration 3 gives three ticks a second apart, the first after one second; 2.5 also gives
        // three.
        for (int second = 0; second < effectDuration; second++)
        {
            yield return new WaitForSeconds(1f);
            if (effect != "chill")
            {
                LoseHealth(effectDamage, effect == "burn" ? new Color32(255, 128, 16, 255)
                                       : effect == "poison" ? new Color32(0, 255, 48, 255) : new Color32(255, 29, 88, 255));
            }
        }

        enemyEffects.Remove(effect);
        isChilled &= effect != "chill";
    }

    public void ChainLightning(float damage, float count)
    {
        var lightningAttack = GameObject.Find("Cyrus").GetComponent<PlayerHealth>().lightningAttackPrefab;
        // count is truncated, so 2.7 takes two targets; fewer live enemies just mean fewer bolts.
        var targets = FindObjectsOfType<EnemyHealth>()
            .Where(enemy => enemy != this && enemy.health > 0f)
            .OrderBy(enemy => Vector2.Distance(enemy.transform.position, transform.position))
            .Take((int)count);

        foreach (var target in targets)
        {
            var bolt = Instantiate(lightningAttack, transform.position, Quaternion.identity);
            bolt.GetComponent<LightningBoltAnimation>().Initialize(target.gameObject, damage);
        }
    }

    public void SpawnPoisonCloud()
    {
        Instantiate(poisonCloud, transform.position, Quaternion.identity);
    }
}
