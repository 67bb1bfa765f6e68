/*
 * Holds weapon and speed state for the object it sits on. Weapon triggers entered become
 * switchingWeapon and leaving clears it; TakeWeapon swaps that weapon in as a child and recomputes
 * PlayerHealth.evadeChance, each change refreshing every WeaponCardsUpdater under GameCamera.
 * Speed-boost kills raise speedState, which Update resets to 1 after three seconds without
 * another.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    // ==================================================== Weapons
    [Header("Weapons")]
    public GameObject activeWeapon;
    public GameObject switchingWeapon;
    public GameObject empowerIcon;

    // ==================================================== State
    [Header("State")]
    public bool staircaseInteraction;
    public int speedState = 1;
    private float speedStateTimer;

    // ==================================================== Built-In
    private void Update()
    {
        if (speedStateTimer > 0f)
        {
            speedStateTimer -= Time.deltaTime;
            if (speedStateTimer <= 0f)
            {
                speedState = 1;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Any object with a WeaponStatsGenerator counts as a weapon; the held one is excluded so
        // it is never offered as its own replacement.
        if (other.GetComponent<WeaponStatsGenerator>() != null && other.gameObject != activeWeapon)
        {
            switchingWeapon = other.gameObject;
            UpdateCards();
        }
        else if (other.CompareTag("Staircase") && staircaseInteraction)
        {
            // Cleared first so the dungeon loads once; later contacts do nothing until the flag is
            // set again.
            staircaseInteraction = false;
            GameObject.Find("RoomManager").GetComponent<SingletonManager>().LoadNewDungeon();
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject == switchingWeapon)
        {
            switchingWeapon = null;
            UpdateCards();
        }
    }

    // ==================================================== Functions
    public void TakeWeapon()
    {
        if (switchingWeapon == null)
        {
            return;
        }

        var pedestal = switchingWeapon.transform.parent.GetComponent<WeaponGenerator>();
        if (pedestal != null)
        {
            pedestal.purchased = true;
        }

        Destroy(activeWeapon);
        activeWeapon = switchingWeapon;
        switchingWeapon = null;
        activeWeapon.transform.SetParent(transform);
        activeWeapon.transform.localPosition = Vector3.zero;

        // Zeroed first so the old weapon's evasion is dropped; EvadeAttack affixes of 10 and 15
        // give 25.
        PlayerHealth.evadeChance = 0f;
        foreach (Affix affix in activeWeapon.GetComponent<WeaponStatsGenerator>().affixes)
        {
            if (affix.type == AffixType.EvadeAttack)
            {
                PlayerHealth.evadeChance += affix.value;
            }
        }
        UpdateCards();
    }

    private void UpdateCards()
    {
        foreach (var card in GameObject.Find("GameCamera").GetComponentsInChildren<WeaponCardsUpdater>())
        {
            card.UpdateCard();
        }
    }

    public void EnemyKilled()
    {
        if (activeWeapon != null && activeWeapon.GetComponent<WeaponDamage>().SpeedBoost)
        {
            // Three quick kills from 1 give 2, 3, 4; further kills keep 4 and only restart the
            // 3-second timer.
            speedState = Mathf.Min(speedState + 1, 4);
            speedStateTimer = 3f;
        }
    }
}
