/*
 * Keeps the player's health, evade chance and death flag in static fields, rolls evasion on each
 * hit, and runs one camera zoom coroutine for two cases. When Update first sees health at or below
 * zero, it freezes time, zooms onto the player, shows the death screen and resets
 * RoomManager.currentDepth. EmpowerAttack runs a shorter zoom, spawns the empowered attack on the
 * facing side, then zooms back out with a shake. Time.timeScale is zero during the zoom, so all of
 * its timing uses unscaled or realtime values.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class PlayerHealth : MonoBehaviour
{
    public static float health;
    public static float baseHealth;
    [SerializeField] private float startHealth;
    public static float evadeChance;
    public static bool isDead;

    private Camera mainCamera;
    [SerializeField] private GameObject DeathScreen;
    [SerializeField] private GameObject evadeText;
    [SerializeField] private GameObject mainMenuButton;
    [SerializeField] private GameObject empoweredAttackPrefab;
    public GameObject lightningAttackPrefab;

    [Header("Audio")]
    public AudioClip empoweredAttackSound;
    void Start()
    {
        health = startHealth;
        baseHealth = startHealth;
        isDead = false;
        mainCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
    }

    void Update()
    {
        // The isDead flag makes this fire once per death, even though health stays at zero
        // afterwards.
        if (health <= 0 && !isDead)
        {
            health = 0;
            isDead = true;
            StartCoroutine(ZoomIn(1, 1.25f, true));
        }
    }

    private IEnumerator ZoomIn(float zoomAmount, float duration = 1f, bool deathZoom = false)
    {
        // The death path never restores timeScale, while the empower path sets it back to 1 before
        // spawning the attack.
        Time.timeScale = 0;
        mainCamera.GetComponent<CameraShake>().StopShake();
        float initialSize = mainCamera.orthographicSize;
        // With size 5 and zoomAmount 1, the camera narrows to 4 while moving to the player's x and
        // y, keeping its own z.
        float targetSize = initialSize - zoomAmount;

        Vector3 initialPosition = mainCamera.transform.position;
        Vector3 targetPosition = transform.position;
        targetPosition.z = initialPosition.z;

        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.unscaledDeltaTime;
            float t = Mathf.Clamp01(elapsed / duration);

            mainCamera.orthographicSize = Mathf.Lerp(initialSize, targetSize, t);
            mainCamera.transform.position = Vector3.Lerp(initialPosition, targetPosition, t);

            yield return null;
        }

        mainCamera.orthographicSize = targetSize;
        mainCamera.transform.position = targetPosition;

        if (deathZoom)
        {
            DeathScreen.SetActive(true);
            StartCoroutine(SelectButton());
            RoomManager.currentDepth = 0;
            
        }

        else
        {
            yield return new WaitForSecondsRealtime(0.25f);
            foreach (Transform child in gameObject.transform)
            {
                if (child.CompareTag("Empowered"))
                {
                    Destroy(child.gameObject);
                }
            }

            Time.timeScale = 1;
            GameObject empoweredAttack = Instantiate(empoweredAttackPrefab, gameObject.transform.position, Quaternion.identity);
            BowAnimator bow = gameObject.GetComponentInChildren<BowAnimator>();
            // Facing comes from the bow's direction when a BowAnimator child exists, otherwise
            // from the player's x scale; a positive direction mirrors the prefab's x scale.
            float direction = bow != null ? bow.direction.x : gameObject.transform.localScale.x;

            if (direction > 0)
            {
                empoweredAttack.transform.localScale = new Vector3(-empoweredAttack.transform.localScale.x, empoweredAttack.transform.localScale.y, empoweredAttack.transform.localScale.z);
            }
            // Pushes the attack 3.5 units along the player's right axis toward the facing side.
            Vector3 offset = 3.5f * Mathf.Sign(direction) * transform.right;
            empoweredAttack.transform.position += offset;

            while (mainCamera.orthographicSize < initialSize)
            {
                mainCamera.orthographicSize += 10f * Time.unscaledDeltaTime;
                // The lerp fraction is the size regained divided by zoomAmount, so position
                // returns in step with size at 10 units per real second; a 0.5 zoom takes about
                // 0.05 s.
                mainCamera.transform.position = Vector3.Lerp(targetPosition, initialPosition, (mainCamera.orthographicSize - targetSize) / zoomAmount);
                yield return null;
            }
            mainCamera.orthographicSize = initialSize;
            mainCamera.transform.position = initialPosition;
            mainCamera.GetComponent<CameraShake>().CallCameraShake(0.5f, 1);
        }
    }

    public void TakeDamage(float damage)
    {
        float evadeRoll = Random.value;

        // evadeChance is a percentage: 25 gives a 0.25 chance, and an evaded hit deals no damage
        // and only shows the popup, turned when the x scale is negative.
        if (evadeRoll <= evadeChance / 100)
        {
            GameObject popup = Instantiate(evadeText, transform.position, Quaternion.identity);
            EvadePopup script = popup.GetComponent<EvadePopup>();
            if (gameObject.transform.localScale.x < 0)
            {
                script.TurnCyrus();
            }
        }
        else
        {
            health -= damage;
            // Shake strength is the hit's share of starting health: 20 damage on 100 gives 0.2,
            // while 5 damage is raised to 0.15.
            float damageScaleForShake = damage / baseHealth;
            damageScaleForShake = Mathf.Clamp(damageScaleForShake, 0.15f, 0.55f); // 15 to 55% max health
            mainCamera.GetComponent<CameraShake>().CallCameraShake(0.15f, damageScaleForShake);
        }
    }

    public void EmpowerAttack()
    {
        MusicManager.PlaySFX(empoweredAttackSound, 1f, 1f);
        StartCoroutine(ZoomIn(0.5f, 0.5f));
    }

    IEnumerator SelectButton()
    {
        // Waits one frame after the death screen is enabled before moving selection to
        // mainMenuButton.
        yield return null;
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(mainMenuButton);
    }
}
