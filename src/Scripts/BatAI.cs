/*
 * Flies a bat in a straight line to where the player object "Cyrus" stood when the bat started,
 * then back to its spawn point, where it destroys itself. Start fixes both endpoints and spawns a
 * warning marker at the target and a separate line object. Update does nothing until Initialize
 * supplies the owning vampire, and it removes the bat once that vampire is gone. On the way out,
 * the line is stretched between the bat and the target. On arrival the marker and line are
 * destroyed and the bat turns back, drawn translucent and with its hitbox off.
 */
using System.Collections;
using UnityEngine;

public class BatAI : MonoBehaviour {

    [SerializeField] private GameObject warning;
    [SerializeField] private GameObject line;
    private GameObject warningInstance;
    private GameObject lineInstance;
    [SerializeField] private BatDamage batDamage;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private GameObject chillIcon;
    /// <summary>
    /// Set to true once the bat is within 0.1 units of the target, and never cleared.
    /// </summary>
    public bool returning;
    private Vector2 startPosition;
    private Vector2 targetPosition;
    public float moveSpeed;
    private GameObject player;
    private GameObject vampire;
    private bool initialized;

    private void Start() {
        player = GameObject.Find("Cyrus");
        startPosition = new Vector2(transform.position.x, transform.position.y);
        // The target is a snapshot, so the bat does not follow the player after Start.
        targetPosition = new Vector2(player.transform.position.x, player.transform.position.y);
        warningInstance = Instantiate(warning, targetPosition, Quaternion.identity);
        lineInstance = Instantiate(line);
    }

    public void Initialize(GameObject vampireParent)
    {
        initialized = true;
        vampire = vampireParent;
    }

    private void Update() {
        // Start still runs without this, so the marker and line exist even before Initialize is
        // called.
        if (!initialized) return;

        if (vampire == null)
        {
            // Destroy is deferred to the end of the frame, so the movement code below still runs
            // once this frame.
            Destroy(warningInstance);
            Destroy(gameObject);
        }
        
        if (!returning)
        {
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
            
            UpdateWarningLine(transform.position, targetPosition);

            if (Vector3.Distance(transform.position, targetPosition) < 0.1f)
            {
                Destroy(warningInstance);
                Destroy(lineInstance);
                returning = true;
            }
        }
        else
        {
            // The grey tint and the disabled hitbox are reapplied on every frame of the return
            // leg.
            spriteRenderer.color = new Color32(188, 188, 188, 150);
            batDamage.hitbox.enabled = false;
            transform.position = Vector3.MoveTowards(transform.position, startPosition, moveSpeed * Time.deltaTime);

            if (Vector3.Distance(transform.position, startPosition) < 0.1f)
            {
                Destroy(gameObject);
            }
        }
    }
    
    private void UpdateWarningLine(Vector3 from, Vector3 to)
    {
        if (lineInstance == null) return;

        Vector3 dir = to - from;
        float dist = dir.magnitude;

        // The line ends 0.75 units short of the target, clamped at zero: a distance of 5 gives a
        // length of 4.25, and any distance under 0.75 gives 0.
        float maxDist = Mathf.Max(0f, dist - 0.75f);
        
        Vector3 normalizedDir = dir.normalized;
        
        Vector3 scale = lineInstance.transform.localScale;
        lineInstance.transform.localScale = new Vector3(maxDist, 1f, scale.z);
        
        Vector3 finalPosition = from + normalizedDir * maxDist;
        
        // The line is centred between the bat and the shortened end. With from (0,0) and to (5,0),
        // the end is (4.25,0), the centre is (2.125,0) and the angle is 0°.
        Vector3 midPoint = (from + finalPosition) * 0.5f;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        
        lineInstance.transform.SetPositionAndRotation(midPoint, Quaternion.Euler(0, 0, angle));
    }

    /// <summary>
    /// Parents a chill icon to the bat, 0.4 units above it. The one-second wait that follows is the
    /// last step, so nothing runs after it.
    /// </summary>
    public IEnumerator SpawnChill()
    {
        Instantiate(chillIcon, transform.position + new Vector3(0f, 0.4f, 0f), Quaternion.identity, transform);
        yield return new WaitForSeconds(1f);
    }
    
    /// <summary>
    /// Destroys the line here as well, because the vampire-gone path in Update destroys only the
    /// warning marker.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(lineInstance);
    }
}
