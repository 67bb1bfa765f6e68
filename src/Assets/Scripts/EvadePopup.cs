/*
 * Destroys itself a second after starting; TurnCyrus mirrors each direct child's local x.
 */
using UnityEngine;

public class EvadePopup : MonoBehaviour
{
    private void Start()
    {
        Destroy(gameObject, 1f);
    }

    public void TurnCyrus()
    {
        foreach (Transform child in transform)
        {
            child.localPosition = new Vector3(-child.localPosition.x, child.localPosition.y, child.localPosition.z);
        }
    }
}
