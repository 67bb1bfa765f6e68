/*
 * Declares serializable data records and a component that holds lists of them. Weighted materials
 * with integer ranges and flags are split into positive and negative sets, handle prefabs carry
 * x/y offsets, and there are four plain GameObject lists.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MaterialData
{
    public Material material;
    public float weight;
    public int startValue;
    public int endValue;
    public int exponentialStart;
    public int exponentialEnd;
    public int fadeOutValue;
    public bool doesInverse;
    public int intervalValue;
}

[System.Serializable]
public class HandleObjectData
{
    public GameObject prefab;
    public float xOffset;
    public float yOffset;
}
/// <summary>
/// Holds data only, with no behaviour of its own; every list starts empty rather than null.
/// </summary>
public class MaterialHolder : MonoBehaviour
{
    public List<MaterialData> positiveMaterials = new List<MaterialData>();
    public List<MaterialData> negativeMaterials = new List<MaterialData>();
    public List<HandleObjectData> handleObjects = new List<HandleObjectData>();
    public List<GameObject> lHiltObjects = new List<GameObject>();
    public List<GameObject> sHiltObjects = new List<GameObject>();
    public List<GameObject> lShaftObjects = new List<GameObject>();
    public List<GameObject> sShaftObjects = new List<GameObject>();
}
