/*
 * Chases the player and, once within spacingDistance, performs a telegraphed lunge. Each frame
 * Update rescales speed and spacing for the chilled state, faces the player while a lunge is
 * possible, and then starts Lunge, chases by Rigidbody velocity, or holds still. Lunge clears
 * canLunge and runs UpdateLineInstance alongside it to draw an aim line during the wind-up. It
 * then moves the skeleton along an arc to a point shortened by a wall raycast, and only after
 * lungeCooldown allows another lunge.
 */
using System.Collections;
using UnityEngine;

public class SkeletonAI : MonoBehaviour
{
    private Rigidbody2D rb;
    private Transform player;

    [SerializeField] private EnemyHealth enemyHealth;

    private Animator animator;

    [SerializeField] private GameObject healthBar;
    [SerializeField] private GameObject warningSign;
    /// <summary>
    /// Set to true only through DamageEnabled, and cleared when the lunge arc ends.
    /// </summary>
    public bool damageEnabled = false;
    [SerializeField] private GameObject line;
    private GameObject lineInstance;
    /// <summary>
    /// Keeps the UpdateLineInstance loop running; Lunge clears it when the wind-up ends.
    /// </summary>
    private bool updateLineInstance;
    [SerializeField] private Transform shadow;

    private Vector2 moveDir;

    [SerializeField] private float moveSpeed;
    private float moveSpeedBase;
    [Header("Distance Settings")]
    [SerializeField] private float spacingDistance;
    private float spacingDistanceBase;

    [SerializeField] private float lungeDuration;
    [SerializeField] private float lungeHeight;
    [SerializeField] private float lungeDistance;
    
    /// <summary>
    /// False from the start of a lunge until its cooldown ends, which stops Update from starting a
    /// second Lunge on the next frame.
    /// </summary>
    private bool canLunge = true;
    [SerializeField] private float lungeCooldown;
    [SerializeField] private float preLungeDelay;

    private void Start()
    {
        rb = transform.gameObject.GetComponent<Rigidbody2D>();
        player = GameObject.Find("Cyrus").transform;
        animator = GetComponent<Animator>();

        // The base values are captured once, and Update overwrites the live fields from them every
        // frame, so runtime changes to spacingDistance or moveSpeed do not last.
        spacingDistanceBase = spacingDistance;
        moveSpeedBase = moveSpeed;
    }

    private void Update()
    {
        if (enemyHealth.isChilled)
        {
            // When chilled, both values drop to 60%: a base spacing of 5 becomes 3.
            spacingDistance = spacingDistanceBase * 0.6f;
            moveSpeed = moveSpeedBase * 0.6f;
        }
        else
        {
            spacingDistance = spacingDistanceBase;
            moveSpeed = moveSpeedBase;
        }

        if (canLunge)
        {
            // Facing only updates outside a lunge, so the skeleton keeps its direction through the
            // wind-up and arc. The health bar gets the same x sign.
            if (player.position.x < transform.position.x)
            {
                transform.localScale = new Vector3(-1f, 1f, transform.position.z);
                healthBar.transform.localScale = new Vector3(-1f, healthBar.transform.localScale.y, healthBar.transform.localScale.z);
            }
            else
            {
                transform.localScale = new Vector3(1f, 1f, transform.position.z);
                healthBar.transform.localScale = new Vector3(1f, healthBar.transform.localScale.y, healthBar.transform.localScale.z);
            }
        }

        // Uses the current, possibly chilled, spacingDistance, so a chilled skeleton must get
        // closer before lunging.
        if (Vector2.Distance(transform.position, player.position) < spacingDistance && canLunge)
        {
            StartCoroutine(Lunge());
        }
        else if (canLunge)
        {
            HandleChase();
        }
        else
        {
            // While a lunge or cooldown is running, velocity is zeroed every frame because Lunge
            // moves the transform directly.
            rb.linearVelocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Stretches the line along its x scale to the full distance from `from` to `to`, centres it on
    /// their midpoint and rotates it to their angle. Unlike the bat's line, it is not shortened.
    /// </summary>
    private void UpdateWarningLine(Vector3 from, Vector3 to)
    {
        if (lineInstance == null) return;

        Vector3 dir = to - from;
        float dist = dir.magnitude;
        Vector3 normDir = dir.normalized;
        
        Vector3 scale = lineInstance.transform.localScale;
        lineInstance.transform.localScale = new Vector3(dist, 1f, scale.z);
        
        Vector3 midPoint = (from + to) * 0.5f;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        
        lineInstance.transform.SetPositionAndRotation(midPoint, Quaternion.Euler(0, 0, angle));
    }

    private void HandleChase()
    {
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("SkeletonWalk"))
            animator.CrossFade("SkeletonWalk", 0f);
        
        moveDir = ((Vector2)(player.position - transform.position)).normalized;
        rb.linearVelocity = moveDir * moveSpeed; 
    }

    private IEnumerator Lunge()
    {
        canLunge = false;
        // Knockback is zeroed for the wind-up and the arc, and set to 20 after it.
        enemyHealth.knockbackForce = 0f;
        
        updateLineInstance = true;
        StartCoroutine(UpdateLineInstance());
        
        warningSign.SetActive(true);
        MusicManager.Alert();

        animator.CrossFade("SkeletonIdle", 0f);
        
        // During this wait UpdateLineInstance keeps re-aiming the line. Clearing the flag below
        // ends that loop on its next tick, leaving the line at its last aim until it is destroyed
        // after the arc.
        yield return new WaitForSeconds(preLungeDelay);
        
        updateLineInstance = false;
        
        warningSign.SetActive(false);
        
        animator.CrossFade("SkeletonAttackAnimation", 0f);
        
        Vector2 start = transform.position;
        // The direction is taken after the wind-up, so it follows where the player is now, not the
        // line's last aim.
        Vector2 dir = (player.position - transform.position).normalized;

        RaycastHit2D hit = Physics2D.Raycast(
            start,
            dir,
            spacingDistance,
            LayerMask.GetMask("Walls")
        );

        // On a wall hit the lunge stops one unit short of the hit point, since dir is normalized.
        // With start (0,0), dir (1,0), spacing 5 and a wall at x=3, the end is (2,0); with no hit
        // it is (5,0).
        Vector2 end = hit.collider != null ? hit.point - dir : start + dir * spacingDistance;

        float timer = 0f;
        while (timer < lungeDuration)
        {
            float t = timer / lungeDuration;
            Vector2 pos = Vector2.Lerp(start, end, t);
            
            // A sine arc: t=0 gives 0, t=0.5 gives lungeHeight, and values near 1 fall back toward
            // 0. The shadow stays on the ground path, one unit below it.
            float jumpOffset = Mathf.Sin(t * Mathf.PI) * lungeHeight;

            transform.position = new Vector3(pos.x, pos.y + jumpOffset, transform.position.z);
            shadow.position = new Vector3(pos.x, pos.y - 1, transform.position.z);

            // The last loop step has t below 1, so the final position is set exactly after the
            // loop.
            timer += Time.deltaTime;
            yield return null;
        }

        damageEnabled = false;
        Destroy(lineInstance);
        
        enemyHealth.knockbackForce = 20f;
        
        transform.position = new Vector3(end.x, end.y, transform.position.z);
        shadow.position = new Vector3(end.x, end.y - 1, transform.position.z);
        rb.linearVelocity = Vector2.zero;

        animator.CrossFade("SkeletonIdle", 0f);
        yield return new WaitForSeconds(lungeCooldown);

        canLunge = true;
    }

    private IEnumerator UpdateLineInstance()
    {
        lineInstance = Instantiate(line, transform.position, Quaternion.identity);
        // The anchor is captured once, so the line starts from where the lunge began. Every 1/60 s
        // it points spacingDistance units toward the player's current position.
        Vector2 position = transform.position;
        WaitForSeconds wait = new WaitForSeconds(1f / 60f);

        while (updateLineInstance)
        {
            Vector2 dir = (player.position - (Vector3)position).normalized;
            UpdateWarningLine(position, position + dir * spacingDistance);
            yield return wait;
        }
    }

    public void DamageEnabled() {
        damageEnabled = true;
    }
    
    /// <summary>
    /// Destroys the line even if the skeleton dies partway through a lunge.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(lineInstance);
    }
}
