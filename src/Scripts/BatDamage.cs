/*
 * Damages the player once on trigger contact, then disables the hitbox so later contacts do
 * nothing.
 */
using UnityEngine;

public class BatDamage : MonoBehaviour  {
    public float damage;
    public CircleCollider2D hitbox;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player") || !hitbox.enabled) return;
        
        other.GetComponent<PlayerHealth>().TakeDamage(damage);
        hitbox.enabled = false;
    }
}
