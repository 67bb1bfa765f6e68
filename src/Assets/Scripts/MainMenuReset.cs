/*
 * Restores normal time, destroys the RoomManager, Cyrus and GameCamera objects, then removes
 * itself.
 */
using UnityEngine;

public class MainMenuReset : MonoBehaviour
{
    private void Awake()
    {
        Time.timeScale = 1f;
        Destroy(GameObject.Find("RoomManager"));
        Destroy(GameObject.Find("Cyrus"));
        Destroy(GameObject.Find("GameCamera"));
        Destroy(gameObject);
    }
}
