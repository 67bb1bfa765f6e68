/*
 * Moves a fireball toward the object named Cyrus and deals damage on contact with anything tagged
 * Player. Run must be called after spawning, because it caches the target and the Rigidbody2D and
 * chooses between a single aimed launch and per-frame homing. Hitting a Wall also destroys it, and
 * it shrinks toward half scale over time.
 */
using System.Collections;
using UnityEngine;

public class WizardDamage : MonoBehaviour
{
    public float damage;
    public float speed;
    private Rigidbody2D rb;
    private GameObject player;

    public void Run(bool isHoming)
    {
        player = GameObject.Find("Cyrus");
        rb = GetComponent<Rigidbody2D>();
        if (isHoming)
        {
            StartCoroutine(Homing());
        }
        else
        {
            Vector2 direction = (player.transform.position - transform.position).normalized;
            rb.linearVelocity = direction * speed;
            // Adding 180 degrees to the travel angle makes the object's negative x axis point
            // along the flight direction.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 180f;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
    }

    IEnumerator Homing()
    {
        // Homing shots expire after 2.5 s even without a hit; aimed shots have no such timer.
        Destroy(gameObject, 2.5f);

        while (true)
        {
            Vector2 direction = (player.transform.position - transform.position).normalized;
            rb.linearVelocity = direction * speed;

            // Calculate the new angle
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 180f;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

            yield return null;

        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponent<PlayerHealth>().TakeDamage(damage);
            Destroy(gameObject);
        }
        else if (other.CompareTag("Wall"))
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (transform.localScale.x > 0.5f ||  transform.localScale.y > 0.5f)
        {
            float shrinkSpeed = 0.1f;
            // At 0.1 units per second, a scale of 1 reaches the 0.5 floor after 5 s.
            float x = Mathf.Max(0.5f, transform.localScale.x - shrinkSpeed * Time.deltaTime);
            float y = Mathf.Max(0.5f, transform.localScale.y - shrinkSpeed * Time.deltaTime);
            transform.localScale = new Vector3(x, y, transform.localScale.z);
        }
    }
}
