/*
 * Each frame moves the object toward the object named Cyrus at speed units per second; while
 * touching a Player-tagged collider it deals damage through PlayerHealth at most once a second.
 */
using UnityEngine;

public class GhostDamage : MonoBehaviour
{
    [SerializeField]
    private float speed = 2f;
    [SerializeField]
    private float damage = 10f;
    private float cooldown;

    private Transform player;

    // ==================================================== Built-In
    private void Start()
    {
        player = GameObject.Find("Cyrus").transform;
    }

    private void Update()
    {
        cooldown -= Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, player.position, speed * Time.deltaTime);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Unity sends trigger messages even to disabled scripts, hence the enabled check.
        if (enabled && cooldown <= 0f && other.CompareTag("Player"))
        {
            cooldown = 1f;
            other.GetComponent<PlayerHealth>().TakeDamage(damage);
        }
    }
}
