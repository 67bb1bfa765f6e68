/*
 * Damages the player when they enter the trigger, but only while the skeleton's AI has damage
 * enabled, with a one-second cooldown between hits.
 */
using System.Collections;
using UnityEngine;

public class SkeletonDamage : MonoBehaviour {
    [SerializeField] private float damage;
    [SerializeField] private SkeletonAI skeletonAI;
    
    private bool internalCooldown;
    
    private void OnTriggerEnter2D(Collider2D other) {
        if (!other.CompareTag("Player") || !skeletonAI.damageEnabled || internalCooldown) return;
        
        if (   other.TryGetComponent(out PlayerHealth component)) {
            // The coroutine sets internalCooldown before its first yield, so the flag is already
            // set when damage lands, and any contact within the next second is ignored.
            StartCoroutine(Cooldown());
            component.TakeDamage(damage);
        }
    }

    private IEnumerator Cooldown() {
        internalCooldown = true;
        yield return new WaitForSeconds(1f);
        internalCooldown = false;
    }
}
