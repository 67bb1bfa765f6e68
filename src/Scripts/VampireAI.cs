/*
 * Wanders to random points around a room centre and periodically turns into a bat. Run activates
 * it, stores the centre and starts a 6–9 s bat timer. FixedUpdate picks random wander targets and
 * moves toward them, except while a bat is out or knockback is applied. Update counts the timer
 * down, shows a warning for the last 0.35 s, extends the timer while the vampire is immune, and at
 * zero starts SpawnBat. SpawnBat hides the vampire until the spawned bat is destroyed.
 */
using System.Collections;
using UnityEngine;

public class VampireAI : MonoBehaviour
{
    [SerializeField] private GameObject bat;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private GameObject healthBar;
    [SerializeField] private BoxCollider2D boxCollider2D;
    [SerializeField] private GameObject warningSign;
    [SerializeField] private EnemyHealth enemyHealth;
    private bool active;
    private bool batActive;
    private float moveSpeed = 5f;
    private bool movingToPosition;
    public Vector2 roomCenter;
    private Vector3 targetPosition;
    private float moveSpeedBase;
    
    public float batTimer;
    /// <summary>
    /// Limits immunity to one AddTime call per continuous immune stretch; it is cleared once
    /// immunity ends.
    /// </summary>
    private bool addingTime;

    public AudioClip batSound;
    
    private void Start()
    {
        moveSpeedBase = moveSpeed;
    }

    public void Run(float centerX, float centerY)
    {
        active = true;
        roomCenter = new Vector2(centerX, centerY);
        ResetBatTimer();
    }

    private void FixedUpdate()
    {
        if (!active) return;
        
        if (!movingToPosition && !batActive)
        {
            movingToPosition = true;
            // Targets fall within ±10 units of the centre in x, and from 4 below to 5 above it in
            // y.
            targetPosition = new Vector3(Random.Range(roomCenter.x - 10f, roomCenter.x + 10f), Random.Range(roomCenter.y - 4f, roomCenter.y + 5f), transform.position.z);
        }

        // Knockback pauses movement, but movingToPosition stays true, so the vampire resumes
        // toward the same target.
        if (movingToPosition && !batActive && !enemyHealth.takingKnockback)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
            // Facing follows the wander target's x, not the player's position.
            bool cyrusIsToTheRight = targetPosition.x > transform.position.x;
            transform.localScale = new Vector3(cyrusIsToTheRight ? 1 : -1, transform.localScale.y, transform.localScale.z);
            healthBar.transform.localScale = new Vector3(cyrusIsToTheRight ? 1 : -1, healthBar.transform.localScale.y, healthBar.transform.localScale.z);
            
            if (Vector3.Distance(transform.position, targetPosition) < 0.1f)
            {
                movingToPosition = false;
            }
        }
    }
    
    private void Update()
    {
        // While the bat is out, Update exits early, so the timer is frozen and the warning sign is
        // left alone.
        if (!active || batActive) return;
        
        if (enemyHealth.isChilled)
        {
            moveSpeed = moveSpeedBase * 0.6f;
        }
        else
        {
            moveSpeed = moveSpeedBase;
        }
        
        // Example: the first frame of an immune stretch adds 0.75 s once, so 2.0 s becomes 2.75 s,
        // minus that frame's deltaTime.
        if (enemyHealth.isImmune && !addingTime)
        {
            AddTime(0.75f);
        }
        else if (!enemyHealth.isImmune)
        {
            addingTime = false;
        }
        
        batTimer -= Time.deltaTime;

        // EnableWarningSign plays the alert only when the sign switches on, not on every frame of
        // the 0.35 s window.
        if (batTimer <= 0.35f)
        {
            EnableWarningSign();
        }
        else
        {
            warningSign.SetActive(false);
        }
        
        if (batTimer <= 0f)
        {
            StartCoroutine(SpawnBat());
            // batActive is set to true before SpawnBat's first yield, so the next Update exits
            // early even though the timer has already been reset.
            ResetBatTimer();
        }
    }
    
    private IEnumerator SpawnBat()
    {
        batActive = true;
        spriteRenderer.enabled = false;
        warningSign.SetActive(false);
        healthBar.SetActive(false);
        boxCollider2D.enabled = false;
        
        GameObject batInstance = Instantiate(bat, transform.position, Quaternion.identity);

        BatAI batAI = batInstance.GetComponent<BatAI>();
        // Called right after instantiation; the bat then destroys itself if this vampire is
        // destroyed.
        batAI.Initialize(gameObject);
        
        MusicManager.PlaySFX(batSound, 0.8f, 1.2f);
        
        // Chill is checked only at spawn time: a bat speed of 10 becomes 6, and a chill icon is
        // attached to the bat.
        if (enemyHealth.isChilled)
        {
            batAI.moveSpeed *= 0.6f;
            StartCoroutine(batAI.SpawnChill());
        }

        // Polls every frame until Unity's null check reports that the bat is destroyed.
        while (batInstance != null)
        {
            yield return null;
        }

        batActive = false;
        spriteRenderer.enabled = true;
        // The sign is shown again here, but the timer has been reset to 6–9 s, so the next Update
        // hides it.
        warningSign.SetActive(true);
        healthBar.SetActive(true);
        boxCollider2D.enabled = true;
    }
    
    public void AddTime(float time)
    {
        addingTime = true;
        batTimer += time;
    }
    
    private void ResetBatTimer()
    {
        batTimer = Random.Range(6f, 9f);
    }
    
    private void EnableWarningSign()
    {
        if (!warningSign.activeSelf)
        {
            warningSign.SetActive(true);
            MusicManager.Alert();
        }
    }
}
