/*
 * Replaces a room's hidden map object with an active copy the first time this object stays inside
 * a room's boundary trigger. On contact, the code goes up to the collider's parent and searches
 * all of its descendants for a child named "Map". It clones that child at the collider's position,
 * activates the clone and destroys the original.
 */
using UnityEngine;

public class MapExpander : MonoBehaviour
{
    private bool mapExpanded;

    private void OnTriggerStay2D(Collider2D other)
    {
        // Once set, this flag stops any later contact from expanding another map.
        if (mapExpanded) return;

        if (other.CompareTag("RoomBoundaries"))
        {
            GameObject mainObject = other.transform.parent.gameObject;

            GameObject mapChild = FindChildRecursive(mainObject.transform, "Map");

            if (mapChild != null)
            {
                var instance = Instantiate(mapChild, other.transform.position, Quaternion.identity);
                instance.SetActive(true);
                Destroy(mapChild);
                mapExpanded = true;
            }
        }
    }

    /// <summary>
    /// Searches depth-first, parent before children, and returns the first match or null when no
    /// descendant has the name.
    /// </summary>
    private GameObject FindChildRecursive(Transform parent, string targetName)
    {
        foreach (Transform child in parent)
        {
            if (child.name == targetName)
            {
                return child.gameObject;
            }

            GameObject found = FindChildRecursive(child, targetName);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
}
