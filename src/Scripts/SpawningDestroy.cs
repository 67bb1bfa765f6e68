/*
 * Destroys its own game object one second after it starts.
 */
using UnityEngine;

public class SpawningDestroy : MonoBehaviour
{
    private void Start()
    {
        Destroy(gameObject, 1f);
    }
}
