/*
 * Slime projectile that aims at Cyrus once at spawn, flies at spitSpeed and carries a child line
 * rotated along its path. It destroys itself and the line after damaging the player, on hitting a
 * wall, after five seconds, or once its creator is gone.
 */
using System.Collections;
using UnityEngine;

public class SludgeSpitDamage : MonoBehaviour {
    private GameObject player;
    private Rigidbody2D rb;

    [SerializeField] private GameObject linePrefab;
    private GameObject line;
    private GameObject creator;
    
    public float damage = 0f;
    public float spitSpeed = 0f;
    
    private void Start()
    {
        player = GameObject.Find("Cyrus");
        rb = GetComponent<Rigidbody2D>();
        Vector2 dir = (player.transform.position - transform.position).normalized;
        // The direction is fixed at spawn, so the spit does not follow the player.
        rb.linearVelocity = dir * spitSpeed;
        
        line = Instantiate(linePrefab, transform.position, Quaternion.identity, transform);
        // The angle comes from the velocity direction: for example, a velocity of (0, 1) gives 90
        // degrees.
        float angle = Mathf.Atan2(rb.linearVelocity.normalized.y, rb.linearVelocity.normalized.x) * Mathf.Rad2Deg;
        line.transform.rotation = Quaternion.Euler(0f, 0f, angle);
        StartCoroutine(DeathTimer());
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<PlayerHealth>().TakeDamage(damage);
            Kill();
        }
        if (other.CompareTag("Wall")) Kill();
    }

    private IEnumerator DeathTimer()
    {
        yield return new WaitForSeconds(5f);
        Kill();
    }

    private void Kill()
    {
        Destroy(line);
        Destroy(gameObject);
    }

    public void SetCreator(GameObject slime)
    {
        creator = slime;
    }

    private void Update() {
        // If SetCreator was never called, creator is null and the spit is removed on its first
        // Update.
        if (creator == null) Kill();
    }
}
