/*
 * Runs an enemy that teleports around a room and throws fireballs once Run supplies the room's
 * center. Run picks one of three attack patterns from RoomManager.currentDepth and starts
 * Movement, an endless state machine cycling through teleport, fireball and a two-second idle.
 * Fireball itself bumps fireballCount and sets the state back to teleporting. Teleport and
 * Fireball rely on the Animator and the object named Cyrus cached in Start.
 */
using System.Collections;
using UnityEngine;

public class WizardAI : MonoBehaviour
{
    public enum Difficulty { singleShot, doubleShot, homingSingle }
    public enum State { teleporting, fireball, idle }
    [SerializeField] private Transform healthBar;
    [SerializeField] private GameObject warningSign;
    [Header("Wizard Logic")]
    public Difficulty difficulty;
    public State state;
    private int fireballCount;
    [Header("Prefabs")]
    [SerializeField] private GameObject fireballPrefab;
    [SerializeField] private GameObject startTeleportParticles;
    private Animator animator;
    private Transform player;
    private Vector2 roomCenter;

    public void Run(float centerX, float centerY)
    {
        // Depth below 20 gives single shots, 20 to 25 gives double shots, and 26 or deeper gives
        // one homing shot.
        if (RoomManager.currentDepth < 20)
        {
            difficulty = Difficulty.singleShot;
        }
        else if (RoomManager.currentDepth < 26)
        {
            difficulty = Difficulty.doubleShot;
        }
        else
        {
            difficulty = Difficulty.homingSingle;
        }
        roomCenter = new Vector2(centerX, centerY);
        StartCoroutine(Movement());
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        player = GameObject.Find("Cyrus").transform;
    }

    IEnumerator Movement()
    {
        yield return new WaitForSeconds(0.25f);
        // The first jump goes to the room edge on the wizard's side: a wizard starting left of and
        // below center lands at (center.x - 9, center.y - 3).
        yield return StartCoroutine(Teleport(
            transform.position.x < roomCenter.x ? roomCenter.x - 9f : roomCenter.x + 9f,
            transform.position.y < roomCenter.y ? roomCenter.y - 3f : roomCenter.y + 4f
        ));

        while (true)
        {
            switch (state)
            {
                case State.teleporting:
                    yield return StartCoroutine(Teleport(
                        Random.Range(roomCenter.x - 9f, roomCenter.x + 9f),
                        Random.Range(roomCenter.y - 3f, roomCenter.y + 4f)
                    ));
                    // Single shots go idle after the third shot (counts 1, 2, 3). Double shots add
                    // two per volley, so idle follows the second volley at count 4. Homing goes
                    // idle after its one shot.
                    if (difficulty == Difficulty.homingSingle && fireballCount == 0)
                    {
                        state = State.fireball;
                    }
                    else if (difficulty != Difficulty.homingSingle && fireballCount <= 2)
                    {
                        state = State.fireball;
                    }
                    else
                    {
                        state = State.idle;
                        fireballCount = 0;
                    }
                    break;

                case State.fireball:
                    warningSign.SetActive(true);
                    MusicManager.Alert();
                    yield return new WaitForSeconds(0.25f);
                    warningSign.SetActive(false);
                    switch (difficulty)
                    {
                        case Difficulty.singleShot:
                            yield return StartCoroutine(Fireball(fireballPrefab));
                            break;
                        case Difficulty.doubleShot:
                            // Not awaited, so the second fireball starts 0.5 s after the first and
                            // the two coroutines overlap.
                            StartCoroutine(Fireball(fireballPrefab));
                            yield return new WaitForSeconds(0.5f);
                            yield return StartCoroutine(Fireball(fireballPrefab));
                            break;
                        case Difficulty.homingSingle:
                            yield return StartCoroutine(Fireball(fireballPrefab, true));
                            yield return new WaitForSeconds(1f);
                            break;
                    }
                    break;

                case State.idle:
                    yield return new WaitForSeconds(2f);
                    state = State.teleporting;
                    break;
            }
            yield return null;
        }
    }

    IEnumerator Teleport(float positionX, float positionY)
    {
        // Parented to the wizard so the particles travel with it on the jump, then removed 0.3 s
        // after arrival.
        GameObject particles = Instantiate(startTeleportParticles, transform.position, Quaternion.identity, transform);
        yield return new WaitForSeconds(0.3f);
        transform.position = new Vector3(positionX, positionY);
        // Sets x scale to -1 when the player is left of the new spot and to 1 otherwise; the
        // health bar copies that sign.
        transform.localScale = new Vector2(player.position.x < positionX ? -1 : 1, 1);
        healthBar.localScale = new Vector2(transform.localScale.x, 1);
        yield return new WaitForSeconds(0.3f);
        Destroy(particles);
    }

    IEnumerator Fireball(GameObject prefab, bool isHoming = false)
    {
        animator.CrossFade("Wizard", 0);
        // Ten frames at 60 fps, about 0.167 s, pass between the animation starting and the spawn.
        yield return new WaitForSeconds(10f/60f);
        GameObject fireball = Instantiate(prefab, transform.position, Quaternion.identity);
        fireball.GetComponent<WizardDamage>().Run(isHoming);
        fireballCount++;
        // Setting the state here makes Movement teleport before any further shot.
        state = State.teleporting;
        yield return new WaitForSeconds(1f);
    }
}
