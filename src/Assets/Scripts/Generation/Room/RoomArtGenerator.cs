/*
 * Dresses one room through the RoomManager found by name in Start, which also adds this object to
 * the manager's roomArtGenerators, so the other methods need Start to have run. Each room method
 * instantiates one of the manager's prefabs as a child at the room's position, switches on
 * inactive children, or places nothing, and each calls ResetActiveArtPlacement. ApplyColor tints
 * the floor to visitedColor and ExpandMap enables MapExpander children.
 */
using UnityEngine;

public class RoomArtGenerator : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer floor;
    [SerializeField]
    private Color visitedColor;

    private RoomManager roomManager;

    // ==================================================== Built-In
    private void Start()
    {
        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>();
        roomManager.roomArtGenerators.Add(gameObject);
    }

    // ==================================================== Room Art
    public void FirstWeaponRoom()
    {
        // The coroutine is started on the new child's NonSpawnerCollider, so it stops if that
        // child is destroyed.
        var nonSpawnerCollider = PlaceArt(roomManager.pedestal).GetComponent<NonSpawnerCollider>();
        nonSpawnerCollider.StartCoroutine(nonSpawnerCollider.Blockades());
    }

    public void SpawnEmptyRoom()
    {
        roomManager.ResetActiveArtPlacement();
    }

    public void StaircaseRoom()
    {
        PlaceArt(roomManager.staircase);
    }

    public void WeaponRoom()
    {
        PlaceArt(roomManager.pedestal);
    }

    public void HealthPotionRoom()
    {
        PlaceArt(roomManager.healthPotion);
    }

    public void ShopRoom()
    {
        PlaceArt(roomManager.shop);
    }

    public void BlacksmithRoom()
    {
        PlaceArt(roomManager.blacksmith);
    }

    public void EnemyRoom()
    {
        // The true argument includes inactive children, which are the ones this loop switches on.
        foreach (var spawner in GetComponentsInChildren<EnemySpawnerCollider>(true))
        {
            spawner.gameObject.SetActive(true);
        }
        roomManager.ResetActiveArtPlacement();
    }

    private GameObject PlaceArt(GameObject art)
    {
        roomManager.ResetActiveArtPlacement();
        return Instantiate(art, transform.position, Quaternion.identity, transform);
    }

    // ==================================================== Visited
    public void ApplyColor()
    {
        floor.color = visitedColor;
    }

    public void ExpandMap()
    {
        foreach (var mapExpander in GetComponentsInChildren<MapExpander>(true))
        {
            mapExpander.gameObject.SetActive(true);
        }
    }
}
