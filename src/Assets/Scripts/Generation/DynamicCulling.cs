/*
 * Enables each listed room within cullDistance (40 by default) of the object named Cyrus and
 * disables the rest, measuring in 2D only.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicCulling : MonoBehaviour
{
    public List<GameObject> allRooms = new List<GameObject>();
    [SerializeField]
    private float cullDistance = 40f;

    public void CullRooms()
    {
        Vector2 player = GameObject.Find("Cyrus").transform.position;
        foreach (var room in allRooms)
        {
            room.SetActive(Vector2.Distance(room.transform.position, player) <= cullDistance);
        }
    }
}
