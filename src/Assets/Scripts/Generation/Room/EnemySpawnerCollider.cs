/*
 * Runs a combat room once the player walks in: the trigger closes the gates, reveals the room on
 * the map and spawns enemies on every marker of either the vertical or the horizontal layout. Each
 * group in that layout gets one random prefab from the room manager's active enemy list. Spawned
 * enemies are tracked in aliveEnemies, which is polled each frame until it empties; then the
 * gates-open sound plays and this object is destroyed. A held bow's animator shares that same
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Group
{
    /// <summary>
    /// Spawn markers that all receive the same enemy prefab when this group is filled.
    /// </summary>
    public List<GameObject> spawnPositions;
}

public class EnemySpawnerCollider : MonoBehaviour
{
    // ==================================================== References
    [Header("References")]
    [SerializeField]
    private BoxCollider2D boxCollider2D;
    [SerializeField]
    private GameObject gates;

    private RoomManager roomManagerScript;
    private WeaponStatsGenerator weaponStatsGenerator;
    private BowAnimator bowAnimator;
    private bool isBow;

    /// <summary>
    /// One prefab per group of the chosen layout, filled index for index, so enemyGroup[i] is the
    /// prefab for group i.
    /// </summary>
    private List<GameObject> enemyGroup;

    // ==================================================== Setup
    [Header("Enemy Groups")]
    public List<Group> verticalGroup = new List<Group>();
    public List<Group> horizontalGroup = new List<Group>();

    // ==================================================== Spawn
    [Header("Spawn Settings")]
    [SerializeField]
    private GameObject enemySpawnParticle;

    /// <summary>
    /// A destroyed enemy compares equal to null in Unity, so UpdateGates treats null entries as
    /// gone, including the placeholder added for each spawn.
    /// </summary>
    public List<GameObject> aliveEnemies = new List<GameObject>();

    // ==================================================== Room
    [Header("Room Settings")]
    public int roomDifficulty;

    // ==================================================== State
    [Header("State")]
    public bool playerEntered;

    // ==================================================== Sound Clips
    [Header("Sound Clips")]
    public AudioClip gatesOpenClip;
    public AudioClip gatesCloseClip;

    // ==================================================== Built-In
    private void Start()
    {
        // Found by name, so an object named RoomManager must exist when this starts; its
        // activeEnemies list supplies the spawn prefabs.
        roomManagerScript = GameObject.Find("RoomManager").GetComponent<RoomManager>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            MusicManager.PlaySFX(gatesCloseClip, 0.95f, 1f);

            weaponStatsGenerator = GameObject.Find("Cyrus").GetComponent<PlayerMovement>().activeWeapon.GetComponent<WeaponStatsGenerator>();

            isBow = weaponStatsGenerator.type == WeaponStatsGenerator.DamageType.Bow;
            if (isBow)
            {
                bowAnimator = weaponStatsGenerator.GetComponentInChildren<BowAnimator>();
            }

            playerEntered = true;
            // Disabling the trigger stops further entry events, so the room is filled once.
            boxCollider2D.enabled = false;
            gates.SetActive(true);

            var roomArtGenerator = gameObject.transform.parent.GetComponent<RoomArtGenerator>();
            roomArtGenerator.ApplyColor();
            roomArtGenerator.ExpandMap();
            ChooseEnemies();
        }
    }

    // ==================================================== Functions
    private void ChooseEnemies()
    {
        // Integer Random.Range excludes its upper bound, so this yields 0 or 1, an even choice
        // between the two layouts.
        if (Random.Range(0, 2) == 0)
        {
            VerticalGroup();
        }
        else
        {
            HorizontalGroup();
        }
    }

    private void VerticalGroup()
    {
        enemyGroup = new List<GameObject>(verticalGroup.Count);
        for (int i = 0; i < verticalGroup.Count; i++)
        {
            // Picked once per group, not per marker: two groups of three markers spawn three
            // copies of each of two picked prefabs.
            int index = Random.Range(0, roomManagerScript.activeEnemies.Count);
            enemyGroup.Add(roomManagerScript.activeEnemies[index]);
        }

        for (int i = 0; i < verticalGroup.Count; i++)
        {
            for (int j = 0; j < verticalGroup[i].spawnPositions.Count; j++)
            {
                aliveEnemies.Add(null);
                StartCoroutine(SpawnEnemies(enemyGroup[i], verticalGroup[i].spawnPositions[j].transform.position));
            }
        }
    }

    private void HorizontalGroup()
    {
        enemyGroup = new List<GameObject>(horizontalGroup.Count);
        for (int i = 0; i < horizontalGroup.Count; i++)
        {
            int index = Random.Range(0, roomManagerScript.activeEnemies.Count);
            enemyGroup.Add(roomManagerScript.activeEnemies[index]);
        }

        for (int i = 0; i < horizontalGroup.Count; i++)
        {
            for (int j = 0; j < horizontalGroup[i].spawnPositions.Count; j++)
            {
                aliveEnemies.Add(null);
                StartCoroutine(SpawnEnemies(enemyGroup[i], horizontalGroup[i].spawnPositions[j].transform.position));
            }
        }
    }

    /// <summary>
    /// Spawns one enemy at a marker: the particle appears first, the enemy 0.75 s later, and 0.25 s
    /// after that a gate watcher starts, so every spawn starts its own UpdateGates loop.
    /// </summary>
    private IEnumerator SpawnEnemies(GameObject prefab, Vector3 position)
    {
        Instantiate(enemySpawnParticle, position, Quaternion.identity);
        yield return new WaitForSeconds(0.75f);

        var newEnemy = Instantiate(prefab, position, Quaternion.identity);

        if (newEnemy.CompareTag("Vampires"))
        {
            // Vampires and wizards receive this spawner's x and y, while witches receive the
            // spawner object itself.
            newEnemy.GetComponent<VampireAI>().Run(transform.position.x, transform.position.y);
        }
        else if (newEnemy.CompareTag("Witch"))
        {
            newEnemy.GetComponent<WitchAI>().Run(gameObject);
        }
        else if (newEnemy.CompareTag("Wizard"))
        {
            newEnemy.GetComponent<WizardAI>().Run(transform.position.x, transform.position.y);
        }
        aliveEnemies.Add(newEnemy);

        yield return new WaitForSeconds(0.25f);
        StartCoroutine(UpdateGates());

        if (isBow)
        {
            // Assigns the list reference itself, so the animator sees later additions and removals
            // without another assignment.
            bowAnimator.enemies = aliveEnemies;
        }
    }

    /// <summary>
    /// Each frame removes destroyed entries back to front, so RemoveAt never shifts indexes that
    /// are still to be visited; once the list is empty, the gates-open sound plays and this object
    /// is destroyed.
    /// </summary>
    private IEnumerator UpdateGates()
    {
        while (aliveEnemies.Count > 0)
        {
            for (int i = aliveEnemies.Count - 1; i >= 0; i--)
            {
                if (aliveEnemies[i] == null)
                {
                    aliveEnemies.RemoveAt(i);
                    CheckBow();
                }
            }
            yield return null;
        }
        MusicManager.PlaySFX(gatesOpenClip, 0.95f, 1f);
        Destroy(gameObject);
    }

    public void CheckBow()
    {
        if (isBow)
        {
            bowAnimator.enemies = aliveEnemies;
        }
    }
}
