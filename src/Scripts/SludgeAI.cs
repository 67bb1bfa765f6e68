/*
 * Drives a slime enemy that faces and walks toward the object named Cyrus, and spits at it on a
 * random three-to-six-second timer. Update handles the chill slowdown, the delays added during
 * immunity and the spit countdown. FixedUpdate handles facing and movement. Each spit runs as a
 * coroutine that shows a warning, waits until spawnSpit becomes true, fires one projectile and
 * returns to walking once the spit animation ends.
 */
using System.Collections;
using UnityEngine;

public class SludgeAI : MonoBehaviour {
    [SerializeField] private EnemyHealth enemyHealth;
    [SerializeField] private GameObject healthBar;
    [SerializeField] private GameObject warningSign;
    [SerializeField] private GameObject spit;
    public bool spawnSpit;
    public Animator animator;
    private GameObject player;
    private Rigidbody2D rb;
    public float moveSpeed = 0f;
    private float moveSpeedBase;
    
    public float spitTimer;
    private bool addingTime;

    public AudioClip spitSound;

    private void Start() {
        player = GameObject.Find("Cyrus");
        rb = gameObject.GetComponent<Rigidbody2D>();
        moveSpeedBase = moveSpeed;
        ResetSpitTimer();
    }
    
    private void FixedUpdate()
    {
        if (player.transform.position.x < gameObject.transform.position.x)
        {
            // The sign of the x scale mirrors the sprite toward the player, and the health bar
            // gets the same sign.
            transform.localScale = new Vector3(1f, transform.localScale.y, transform.localScale.x);
            healthBar.transform.localScale = new Vector3(1f, transform.localScale.y, transform.localScale.x);
        }
        else
        {
            transform.localScale = new Vector3(-1f, transform.localScale.y, transform.localScale.x);
            healthBar.transform.localScale = new Vector3(-1f, transform.localScale.y, transform.localScale.x);
        }
        
        Vector2 dir = ((Vector2)player.transform.position - rb.position).normalized;

        // Movement is skipped during knockback. Otherwise at moveSpeed 2 with a 0.02 s fixed step,
        // the slime moves 0.04 units per step.
        if (!enemyHealth.takingKnockback) rb.MovePosition(rb.position + moveSpeed * Time.fixedDeltaTime * dir);
    }

    private void SpitBoolean() {
        spawnSpit = true;
    }
    
    private void Update()
    {
        if (enemyHealth.isChilled)
        {
            // Chilled slimes move at 60% of their base speed, so a base of 5 becomes 3.
            moveSpeed = moveSpeedBase * 0.6f;
        }
        else
        {
            moveSpeed = moveSpeedBase;
        }
        
        // Only 0.3 s is added per immunity period. addingTime stays true until immunity ends, so
        // the next period adds time again.
        if (enemyHealth.isImmune && !addingTime)
        {
            AddTime(0.3f);
        }
        else if (!enemyHealth.isImmune)
        {
            addingTime = false;
        }
        
        spitTimer -= Time.deltaTime;
        // The timer resets as soon as the attack starts, so the next countdown runs while this
        // attack is still playing.
        if (spitTimer <= 0f)
        {
            StartCoroutine(SpitAttack());
            ResetSpitTimer();
        }
    }
    
    private IEnumerator SpitAttack()
    {
        animator.CrossFade("SlimeSpit", 0f);
        warningSign.SetActive(true);
        MusicManager.Alert();

        // Waits one frame at a time for spawnSpit, which SpitBoolean or another script sets.
        while (!spawnSpit)
        {
            yield return null;
        }
        
        spawnSpit = false;
        // The projectile is told its creator so that it destroys itself once this slime no longer
        // exists.
        Instantiate(spit, rb.position, Quaternion.identity).GetComponent<SludgeSpitDamage>().SetCreator(gameObject);
        
        MusicManager.PlaySFX(spitSound, 0.9f, 1.1f);
        
        // Waits until the SlimeSpit state finishes its first loop or another state replaces it.
        while (animator.GetCurrentAnimatorStateInfo(0).IsName("SlimeSpit") &&
               animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        animator.CrossFade("SlimeWalking", 0f);
        warningSign.SetActive(false);
    }
    
    public void AddTime(float time)
    {
        addingTime = true;
        spitTimer += time;
    }

    private void ResetSpitTimer()
    {
        // Random.Range with floats can return any value from 3 to 6, including both ends.
        spitTimer = Random.Range(3f, 6f);
    }
}
