/*
 * Loads the saved TotalTimePlayed preference, default zero, into a static field on Awake.
 */
using UnityEngine;

public class TotalTimePlayedManager : MonoBehaviour
{
    public static float totalTimePlayed;

    private void Awake()
    {
        totalTimePlayed = PlayerPrefs.GetFloat("TotalTimePlayed", 0f);
    }
}
