/*
 * Drives dungeon generation as a per-frame state machine in two phases. First it takes registered
 * spawn points one at a time and asks each to place a room, and it stops extending the layout once
 * the projected room count reaches the complexity target. When no spawn points remain, it
 * decorates rooms one at a time through their art generators, placing the start room and a few
 * special rooms at positions picked at random. After that it culls rooms and switches to game
 * music. Two flags block new work until a short delayed reset, so each step finishes before the
 * next one starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomManager : MonoBehaviour
{
    // ==================================================== References
    [Header("Room Prefabs")]
    public List<GameObject> enemyRoomPrefabs;
    public List<Enemy> enemies;
    private SpawnPoint spawnPointScript;

    [Header("Active Generation")]
    public List<GameObject> spawnPoints = new List<GameObject>();
    public List<GameObject> roomArtGenerators = new List<GameObject>();
    public List<GameObject> activeEnemies = new List<GameObject>();
    public List<GameObject> enemySpawnPoints = new List<GameObject>();

    [SerializeField]
    private DynamicCulling dynamicCulling;

    // ==================================================== Stats

    // Lifetime
    [Header("Player Stats")]
    public static int enemiesKilled;
    /// <summary>
    /// Run statistics are static, so other scripts can read them without a reference; Start resets
    /// them for each new run.
    /// </summary>
    public static float timePlayed;

    // Complexity
    [Header("Complexity")]
    public int dungeonComplexity;
    public int depthStart;
    /// <summary>
    /// Static, so it is shared with other scripts such as WeaponGenerator.
    /// </summary>
    public static int currentDepth;

    // ==================================================== Room Art

    // Reset
    [Header("Room Art")]
    [HideInInspector]
    public bool activeArtPlacement;

    /// <summary>
    /// Each pick is the remaining art-generator count at which that special room is placed; -1
    /// means no pick has been made yet.
    /// </summary>
    [HideInInspector]
    public int weaponRoomPick = -1;
    [HideInInspector]
    public bool hasWeaponRoom;

    [HideInInspector]
    public int healthPotionPick = -1;
    [HideInInspector]
    public bool hasHealthPotion;

    [HideInInspector]
    public int staircaseRoomPick = -1;
    [HideInInspector]
    public bool hasShopsRoom;
    [HideInInspector]
    private bool hasStartRoom;

    [HideInInspector]
    public int shopsPick = -1;
    [HideInInspector]
    public bool hasStaircaseRoom;
    /// <summary>
    /// Counts how many shop or blacksmith rooms in a row used the same kind, so ChooseRoomPicks can
    /// force a switch.
    /// </summary>
    private int repeatedRoomCount;
    private bool currentShop;
    private bool previousShop;
    private bool includeWeaponRoom;
    private bool includeHealthPotion;

    // Specific Room Art
    [Header("Specific Room Art")]
    public GameObject staircase;
    public GameObject pedestal;
    public GameObject shop;
    public GameObject blacksmith;
    public GameObject healthPotion;

    // ==================================================== Room Placement

    // Reset
    [Header("Room Placement")]
    public int currentRooms;
    private int projectedRooms;
    public bool loadPlayer;
    public bool changePlacingRooms;

    /// <summary>
    /// Phase flags: placingRooms marks the layout phase, and the active flags block new steps until
    /// the delayed reset.
    /// </summary>
    public bool placingRooms = true;
    public bool activeRoomPlacement;
    public bool currentRoomType = true;

    // ==================================================== Methods
    private void RerollEnemies()
    {
        activeEnemies.Clear();
        // An enemy is eligible when currentDepth lies between its first and final depth; a
        // finalDepth of -1 means no upper limit. For example, firstDepth 2 and finalDepth 4 at
        // depth 5 leaves the enemy out.
        foreach (var enemy in enemies)
        {
            if (enemy.firstDepth <= currentDepth)
            {
                if ((currentDepth <= enemy.finalDepth) || (enemy.finalDepth == -1)) 
                {
                    activeEnemies.Add(enemy.prefab);
                }
            }
        }
    }

    // ==================================================== Built-In
    private void Start()
    {
        timePlayed = 0f;
        enemiesKilled = 0;
        currentDepth = depthStart;
    }

    private void Update()
    {
        // Adds frame time to both the run timer and the lifetime total, and saves the lifetime
        // total to PlayerPrefs every frame while the player is loaded and alive.
        if (!PlayerHealth.isDead && loadPlayer)
        {
            timePlayed += Time.deltaTime;
            TotalTimePlayedManager.totalTimePlayed += Time.deltaTime;
            PlayerPrefs.SetFloat("TotalTimePlayed", TotalTimePlayedManager.totalTimePlayed);
            PlayerPrefs.Save();
        }

        if (placingRooms && !activeRoomPlacement && spawnPoints.Count > 0)
        {
            RerollEnemies();
            // Removes destroyed spawn points first, walking backwards so each removal leaves the
            // indices still to be visited unchanged.
            for (int i = spawnPoints.Count - 1; i >= 0; i--)
            {
                if (spawnPoints[i] == null)
                {
                    spawnPoints.RemoveAt(i);
                }
            }

            activeRoomPlacement = true;
            // Projects the final room count as the rooms placed so far plus one per unoccupied
            // point. For example, 8 rooms and 3 free points project 11; with a complexity of 10
            // that passes false to CheckAndSpawn.
            projectedRooms = currentRooms;

            for (int i = 0; i < spawnPoints.Count; i++) 
            {
                spawnPointScript = spawnPoints[i].GetComponent<SpawnPoint>();
                if (!spawnPointScript.isOccupied)
                {
                    projectedRooms++;
                }
            }


            spawnPointScript = spawnPoints[0].GetComponent<SpawnPoint>();
            if (projectedRooms >= dungeonComplexity)
            {
                spawnPointScript.CheckAndSpawn(false);
            }
            else
            {
                spawnPointScript.CheckAndSpawn(true);
            }

            // The point is removed from the list right away, since CheckAndSpawn destroys its
            // GameObject.
            spawnPoints.RemoveAt(0);
        }
        else if (spawnPoints.Count == 0 && !changePlacingRooms)
        {
            // changePlacingRooms lets this switch to the art phase happen only once.
            changePlacingRooms = true;
            placingRooms = false;
           
        }

        if (!placingRooms)
        {
            if (roomArtGenerators.Count > 0 && !activeArtPlacement)
            {
                activeArtPlacement = true;
                var artScript = roomArtGenerators[0].GetComponent<RoomArtGenerator>();

                // The first generator taken always gets the start weapon room.
                if (!hasStartRoom)
                {
                    hasStartRoom = true;
                    artScript.FirstWeaponRoom();
                }
                else if (roomArtGenerators.Count == currentRooms)
                {
                    artScript.SpawnEmptyRoom();
                }
                else
                {
                    ChooseRoomPicks();
                    // The picks are compared with the number of generators still queued, so a pick
                    // of k applies when k remain. Each flag keeps its special room to one.
                    if (roomArtGenerators.Count == staircaseRoomPick && !hasStaircaseRoom)
                    {
                        hasStaircaseRoom = true;
                        artScript.StaircaseRoom();
                    }
                    else if (roomArtGenerators.Count == weaponRoomPick && !hasWeaponRoom && includeWeaponRoom)
                    {
                        hasWeaponRoom = true;
                        artScript.WeaponRoom();
                    }
                    else if (roomArtGenerators.Count == healthPotionPick && !hasHealthPotion && includeHealthPotion)
                    {
                        hasHealthPotion = true;
                        artScript.HealthPotionRoom();
                    }
                    else if (roomArtGenerators.Count == shopsPick && !hasShopsRoom)
                    {
                        hasShopsRoom = true;
                        if (currentShop)
                        {
                            artScript.ShopRoom();
                            repeatedRoomCount++;
                        }
                        else
                        {
                            artScript.BlacksmithRoom();
                            repeatedRoomCount++;
                        }
                    }
                    else
                    {
                        artScript.EnemyRoom();
                    }
                }

                roomArtGenerators.RemoveAt(0);
            }
            
            // Runs on every frame once all art generators are used up.
            if (roomArtGenerators.Count == 0)
            {
                loadPlayer = true;
                dynamicCulling.CullRooms();
                MusicManager.SwitchToMusic("Game");
            }
        }
    }

    // ==================================================== Functions
    private void ChooseRoomPicks()
    {
        // Picks are made only once, on the first call after the start room; later calls return
        // here.
        if (staircaseRoomPick != -1) 
        { 
            return; 
        }

        previousShop = currentShop;
        currentShop = Random.value <= 0.67f;
        // If the kind changes, the streak count resets. If it stays the same and the count has
        // reached 2, the kind is flipped.
        if (previousShop != currentShop)
        {
            repeatedRoomCount = 0;
        }
        else if (repeatedRoomCount == 2)
        {
            currentShop = !currentShop;
            repeatedRoomCount = 0;
        }

        includeWeaponRoom = Random.value <= 0.5f;
        includeHealthPotion = Random.value <= 0.5f;
        includeHealthPotion = true;
    
        List<int> numbers = new List<int>();
        // Candidates run from 1 to currentRooms - 1. A Fisher-Yates shuffle then gives distinct
        // picks, for example 5 rooms shuffled to [3,1,4,2] put the staircase at 3 remaining and
        // the weapon room at 1.
        for (int i = 1; i < currentRooms; i++)
        {
            numbers.Add(i);
        }

        for (int i = 0; i < numbers.Count; i++)
        {
            int randomIndex = Random.Range(i, numbers.Count);
            (numbers[randomIndex], numbers[i]) = (numbers[i], numbers[randomIndex]);
        }

        // With fewer candidates, the later picks stay at -1, so those rooms never appear.
        if (numbers.Count >= 1) staircaseRoomPick = numbers[0];
        if (numbers.Count >= 2) weaponRoomPick = numbers[1];
        if (numbers.Count >= 3) healthPotionPick = numbers[2];
        if (numbers.Count >= 4) shopsPick = numbers[3];

    }

    public void ResetActiveRoomPlacement()
    {
        // The 0.25-second delay gives a newly spawned room time to settle before the next step
        // runs.
        Invoke("ResetRoomPlacement", 0.25f);
    }
    private void ResetRoomPlacement()
    {
        activeRoomPlacement = false;
    }

    public void ResetActiveArtPlacement()
    {
        Invoke("ResetArtPlacement", 0.25f);
    }
    private void ResetArtPlacement()
    {
        activeArtPlacement = false;
    }
}
