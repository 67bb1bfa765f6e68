/*
 * Swaps itself for a random entry of RoomManager's enemyRoomPrefabs, filtered by whether the
 * prefab has SpawnPoint children, then registers the copy for culling and increments currentRooms.
 */
using UnityEngine;

public class GhostRoom : MonoBehaviour
{
    public bool filterType;

    private void Start()
    {
        var manager = GameObject.Find("RoomManager");
        var roomManager = manager.GetComponent<RoomManager>();

        // filterType: a room that leads on (has SpawnPoints), else a dead end
        var rooms = roomManager.enemyRoomPrefabs.FindAll(room => (room.GetComponentsInChildren<SpawnPoint>(true).Length > 0) == filterType);
        var room = Instantiate(rooms[Random.Range(0, rooms.Count)], transform.position, Quaternion.identity);
        manager.GetComponent<DynamicCulling>().allRooms.Add(room);
        roomManager.currentRooms++;

        // Destroy is deferred, so the next call still runs.
        Destroy(gameObject);
        roomManager.ResetActiveRoomPlacement();
    }
}
