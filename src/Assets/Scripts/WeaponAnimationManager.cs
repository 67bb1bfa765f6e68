/*
 * Runs one attack at a time: Attack resets WeaponDamage, plays the IWeapon animation and blocks
 * further attacks for AttackDuration seconds.
 */
using System.Collections;
using UnityEngine;

public class WeaponAnimationManager : MonoBehaviour
{
    public bool isAttacking;

    // ==================================================== Functions
    public void Attack()
    {
        if (isAttacking)
        {
            return;
        }

        var weaponDamage = GetComponent<WeaponDamage>();
        weaponDamage.NewAttack();
        GetComponent<IWeapon>().PlayAnimation();
        // The coroutine sets isAttacking before StartCoroutine returns, so the window closes at
        // once.
        StartCoroutine(AttackWindow(weaponDamage.AttackDuration));
    }

    private IEnumerator AttackWindow(float duration)
    {
        isAttacking = true;
        yield return new WaitForSeconds(duration);
        isAttacking = false;
    }
}
