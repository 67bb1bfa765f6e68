/*
 * Keeps away from the player and periodically summons minions into the room's spawner. Run caches
 * components, picks goblins or skeletons by room depth, and starts the Movement loop. While
 * attacking, the witch flees if the player is within radius and starts a 3 s countdown; otherwise
 * it stops and summons at once. Summoning switches the state to idle, and Movement then waits 10 s
 * before attacking again. Each minion is added to the spawner's aliveEnemies list, followed by a
 * CheckBow call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WitchAI : MonoBehaviour {
    [Header("Settings")] public float speed;
    public float radius;

    [SerializeField] private Transform healthBar;
    [SerializeField] private GameObject goblinPrefab;
    [SerializeField] private GameObject skeletonPrefab;

    [Header("Witch Logic")] public Difficulty difficulty;
    public State state;
    [SerializeField] private GameObject enemySpawnParticle;
    
    private Animator animator;
    private Transform player;
    private Rigidbody2D rb;

    private List<GameObject> spawns = new();

    /// <summary>
    /// Holds the pending Countdown, so only one runs at a time and it can be stopped when the
    /// player leaves the radius.
    /// </summary>
    private Coroutine spawnCoroutine;
    private EnemySpawnerCollider spawner;

    public void Run(GameObject room) {
        spawner = room.GetComponent<EnemySpawnerCollider>();
        animator = GetComponent<Animator>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        rb = GetComponent<Rigidbody2D>();

        // Depths 0–24 summon goblins; 25 and deeper summon skeletons.
        if (RoomManager.currentDepth < 25)
            difficulty = Difficulty.goblins;
        else
            difficulty = Difficulty.skeletons;
        
        StartCoroutine(Movement());
    }

    private IEnumerator Movement() {
        while (true) {
            if (state == State.attacking) {
                if (Vector3.Distance(transform.position, player.position) < radius) {
                    if (spawnCoroutine == null)
                        spawnCoroutine = StartCoroutine(Countdown());

                    // Moves directly away from the player and mirrors the sprite and health bar by
                    // the sign of x.
                    var moveDir = (transform.position - player.position).normalized;
                    rb.linearVelocity = speed * moveDir;
                    if (moveDir.x < 0) {
                        transform.localScale = new Vector2(-1, 1);
                        healthBar.localScale = new Vector2(-1, 1);
                    }
                    else {
                        transform.localScale = new Vector2(1, 1);
                        healthBar.localScale = new Vector2(1, 1);
                    }

                    animator.CrossFade("WitchWalking", 0f);
                }
                else {
                    rb.linearVelocity = Vector2.zero;
                    // Leaving the radius cancels any pending countdown and summons at once.
                    // Waiting on the summon coroutine takes 0.25 s, after which the state is idle.
                    if (spawnCoroutine != null)
                        StopCoroutine(spawnCoroutine);
                    spawnCoroutine = null;

                    yield return StartCoroutine(SpawnMinionsCountdown());
                }

                yield return null;
            }
            else {
                // After a summon the witch stays idle for 10 s before switching back to attacking.
                yield return new WaitForSeconds(10f);
                animator.CrossFade("WitchIdle", 0f);
                state = State.attacking;
            }
        }
    }

    private IEnumerator Countdown() {
        yield return new WaitForSeconds(3f);
        // Not awaited: SpawnMinionsCountdown sets the state to idle before its first yield, so the
        // next Movement step enters the idle branch.
        StartCoroutine(SpawnMinionsCountdown());
        spawnCoroutine = null;
    }

    private IEnumerator SpawnMinionsCountdown() {
        state = State.idle;
        animator.CrossFade("WitchAttack", 0f);
        yield return new WaitForSeconds(0.25f);
        // The spawn coroutine runs independently, so the minion appears 0.75 s later, while the
        // witch is already idle.
        StartCoroutine(difficulty == Difficulty.goblins ? SpawnGoblins() : SpawnSkeletons());
    }

    private IEnumerator SpawnGoblins() {
        // Goblins spawn 2 units toward the player from where the witch stood when the particle
        // appeared. With the witch at (0,0) and the player at (4,0), that is (2,0).
        var moveDir = (Vector2)(player.position - transform.position).normalized;
        var spawnPosition = transform.position + (Vector3)(moveDir * 2);
        Instantiate(enemySpawnParticle, spawnPosition, Quaternion.identity);
        yield return new WaitForSeconds(0.75f);
        var goblin = Instantiate(goblinPrefab, spawnPosition, Quaternion.identity);
        goblin.GetComponent<EnemyHealth>().coinDropCount = 10f;
        spawner.aliveEnemies.Add(goblin);
        spawner.CheckBow();
    }

    private IEnumerator SpawnSkeletons() {
        // Skeletons show the particle at the witch, but their spawn point is computed after the
        // 0.75 s delay, from positions at that moment.
        Instantiate(enemySpawnParticle, transform.position, Quaternion.identity);
        yield return new WaitForSeconds(0.75f);
        var moveDir = (Vector2)(player.position - transform.position).normalized;
        var spawnPosition = transform.position + (Vector3)(moveDir * 2);
        var skeleton = Instantiate(skeletonPrefab, spawnPosition, Quaternion.identity);
        skeleton.GetComponent<EnemyHealth>().coinDropCount = 10f;
        spawner.aliveEnemies.Add(skeleton);
        spawner.CheckBow();
    }
    
    public enum Difficulty {
        goblins, skeletons
    }
    
    public enum State {
        idle, attacking
    }
}
