using UnityEngine;

[System.Serializable]
public class Enemy
{
    public GameObject prefab;
    public int firstDepth;
    public int finalDepth; // -1: no last depth
}
