/*
 * Registers itself with the scene's RoomManager as a place where a room may be spawned, and marks
 * itself occupied when a room's boundary trigger overlaps it. When the manager calls it, it either
 * removes itself or spawns a ghost room carrying the manager's filter choice.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public GameObject ghostRoom;

    private RoomManager roomManager;

    public bool isOccupied;

    private void Start()
    {
        // This needs a scene object named exactly "RoomManager".
        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>();
        roomManager.spawnPoints.Add(gameObject);
    }
    
    public void CheckAndSpawn(bool filterType)
    {
        // An occupied point clears the manager's busy flag itself, because no room will be placed
        // here to do so.
        if (isOccupied == true)
        {
            Destroy(gameObject);
            roomManager.activeRoomPlacement = false;
        }
        else
        {
            var ghostInstance = Instantiate(ghostRoom, transform.position, Quaternion.identity);
            var ghostScript = ghostInstance.GetComponent<GhostRoom>();
            ghostScript.filterType = filterType;
            // The busy flag is not cleared on this path.
            Destroy(gameObject);
        }
    }

    // ==================================================== Collision
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("RoomBoundaries"))
        { 
            isOccupied = true;
        }
    }
}
