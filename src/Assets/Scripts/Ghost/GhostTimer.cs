/*
 * Counts time while inStaircase is false and, once timeLimit seconds (120 by default) have passed,
 * enables the GhostDamage on the object named Ghostie; Reset zeroes the timer, clears inStaircase,
 * disables that component and moves its object back to the position saved in Start.
 */
using UnityEngine;

public class GhostTimer : MonoBehaviour
{
    public bool inStaircase;
    [SerializeField]
    private float timeLimit = 120f;
    private float timer;

    private GhostDamage ghostDamage;
    private Vector3 ghostStart;

    // ==================================================== Built-In
    private void Start()
    {
        ghostDamage = GameObject.Find("Ghostie").GetComponent<GhostDamage>();
        ghostStart = ghostDamage.transform.position;
    }

    private void Update()
    {
        if (inStaircase)
        {
            return;
        }

        timer += Time.deltaTime;
        if (timer >= timeLimit)
        {
            ghostDamage.enabled = true;
        }
    }

    // ==================================================== Functions
    public void Reset()
    {
        timer = 0f;
        inStaircase = false;
        ghostDamage.enabled = false;
        ghostDamage.transform.position = ghostStart;
    }
}
