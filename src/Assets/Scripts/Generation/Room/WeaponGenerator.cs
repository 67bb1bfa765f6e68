/*
 * Spawns one randomly chosen weapon as a child of this object and scales its stats to the dungeon
 * depth plus this generator's offset.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponGenerator : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> weaponPrefabs;
    [SerializeField]
    private int depthIncrease;

    public bool purchased;

    private void Start()
    {
        // The prefab list needs at least one entry, because an empty list has no index 0.
        var weaponInstance = Instantiate(weaponPrefabs[Random.Range(0, weaponPrefabs.Count)], transform.position, 
                                        Quaternion.identity, transform);

        var weaponScript = weaponInstance.GetComponent<WeaponStatsGenerator>();
        // The depth is set before Initialize, so the stats are generated for that depth.
        weaponScript.depth = RoomManager.currentDepth + depthIncrease;
        weaponScript.Initialize();
    }
}
