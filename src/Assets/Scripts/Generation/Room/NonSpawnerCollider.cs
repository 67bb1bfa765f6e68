/*
 * Opens a non-combat room: the first player entry shows its point of interest, applies the room
 * colour and expands the map. The Blockades coroutine, started from other code, keeps the room
 * closed while the pedestal holds a weapon.
 */
using System.Collections;
using UnityEngine;

public class NonSpawnerCollider : MonoBehaviour
{
    // ==================================================== References
    [SerializeField]
    private GameObject POI;
    [SerializeField]
    private GameObject blockades;

    public GameObject mapColor;

    private GameObject weapon;

    // ==================================================== State
    public bool playerEntered;

    // ==================================================== Sound Clips
    [Header("Sound Clips")]
    public AudioClip gatesOpenClip;

    // ==================================================== Built-In
    private void OnTriggerEnter2D(Collider2D other)
    {
        // The flag together with the disabled collider make this block run only on the first
        // entry.
        if (other.CompareTag("Player") && !playerEntered)
        {
            playerEntered = true;

            GetComponent<BoxCollider2D>().enabled = false;
            POI.SetActive(true);

            var roomArtGenerator = gameObject.transform.parent.GetComponent<RoomArtGenerator>();
            roomArtGenerator.ApplyColor();
            roomArtGenerator.ExpandMap();
        }
    }

    // ==================================================== Functions
    public IEnumerator Blockades()
    {
        blockades.SetActive(true);
        var pedestal = POI.GetComponent<Transform>();

        // While the pedestal has two children there is no weapon yet, so nothing is checked until
        // that count changes.
        while (pedestal.childCount == 2)
        {
            yield return null;
        }

        while (true)
        {
            // Child index 1 counts as the weapon only when there are exactly three children; any
            // other count, such as going from 3 back to 2 after a pickup, plays the sound and
            // destroys the blockades.
            weapon = pedestal.childCount == 3 ? pedestal.GetChild(1).gameObject : null;

            if (weapon == null)
            {
                MusicManager.PlaySFX(gatesOpenClip, 0.95f, 1f);
                Destroy(blockades);
                break;
            }
            yield return null;
        }
    }
}
