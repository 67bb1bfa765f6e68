/*
 * A homing projectile that steers toward one chosen enemy every frame, damages it on contact, and
 * removes itself after a timeout or once the target is gone. Initialize must run before the first
 * Update because it arms the timer from lifetime. The flight sound loops by rescheduling itself,
 * and OnDestroy stops that loop.
 */
using UnityEngine;

public class LightningBoltAnimation : MonoBehaviour
{
    [SerializeField] private Rigidbody2D rb;
    [SerializeField] private GameObject lightningHit;

    private GameObject targetEnemy;
    public float speed;
    public float lifetime;
    private float timer;
    private float damage;

    public AudioClip lightningAir;
    [SerializeField] private UnityEngine.Audio.AudioMixerGroup sfxMixerGroup;
    private AudioSource audioSource;

    /// <summary>
    /// Called right after the bolt is instantiated. If it is never called, timer stays 0 and the
    /// first Update destroys the bolt.
    /// </summary>
    public void Initialize(GameObject enemy, float Damage)
    {
        targetEnemy = enemy;
        timer = lifetime;
        damage = Damage;
    }

    private void Start()
    {
        PlayLightningAir();
    }

    private void PlayLightningAir()
    {
        // A separate object carries each copy of the sound and is destroyed when its clip ends.
        // Invoke starts the next copy at that same moment, which gives a continuous loop.
        audioSource = new GameObject("TempLightningAudio").AddComponent<AudioSource>();
 
        audioSource.transform.position = transform.position;
        audioSource.outputAudioMixerGroup = sfxMixerGroup;
        audioSource.clip = lightningAir;
        audioSource.pitch = 1f;
        audioSource.Play();

        Destroy(audioSource.gameObject, lightningAir.length);
        Invoke("PlayLightningAir", lightningAir.length);
    }

    private void OnDestroy()
    {
        // Only the latest temporary source is tracked. Cancelling the Invoke stops the loop from
        // creating new sources after the bolt is gone.
        if (audioSource != null)
        {
            Destroy(audioSource.gameObject);
        }
        CancelInvoke("PlayLightningAir");
    }

    private void Update()
    {
        timer -= Time.deltaTime;

        if (timer <= 0f)
        {
            Destroy(gameObject);
            return;
        }

        if (targetEnemy == null)
        {
            Destroy(gameObject);
            return;
        }

        // Velocity is recomputed every frame from the target's current position, so the bolt
        // follows a moving enemy, and the sprite turns to face its travel direction.
        Vector2 direction = (targetEnemy.transform.position - transform.position).normalized;
        rb.linearVelocity = direction * speed;
        if (rb.linearVelocity != Vector2.zero)
        {
            float angle = Mathf.Atan2(rb.linearVelocity.y, rb.linearVelocity.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Colliders other than the chosen target are ignored. On target contact the bolt is
        // destroyed even if no EnemyHealth is found.
        if (other.gameObject == targetEnemy)
        {
            if (other.TryGetComponent(out EnemyHealth enemyHealth))
            {
                Instantiate(lightningHit, other.transform.position, Quaternion.identity);
                enemyHealth.TakeDamage(damage, new Color32(73, 255, 255, 255));
            }
            Destroy(gameObject);
        }
    }
}
