/*
 * Carries the run between dungeon floors. A single persistent instance fades to black, raises
 * depth and difficulty, resets the room manager's picks and reloads the active scene. It then
 * holds the player at a fixed start point until the room manager reports that loading is done, and
 * fades back in. FadeIn also runs on Awake, so every load fades in. Returning to the menu loads
 * scene 0 and adds a MainMenuReset to clear leftover objects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SingletonManager : MonoBehaviour
{
    [SerializeField]
    private RoomManager roomManager;
    [SerializeField]
    private DynamicCulling dynamicCulling;
    [SerializeField]
    private GhostTimer ghostTimer;

    private Image loadingScreen;
    private GameObject player;
    private GameObject compilingText;

    private static SingletonManager instance;

    private bool currentDepthReset;

    // ==================================================== Built-In
    private void Awake()
    {
        // Only the first instance survives scene loads; later copies are destroyed.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        player = GameObject.Find("Cyrus");
        GameObject gameCamera = GameObject.Find("GameCamera");
        loadingScreen = gameCamera.transform.Find("Canvas/LoadingScreen").GetComponent<Image>();
        compilingText = gameCamera.transform.Find("Canvas/Compiling").gameObject;

        StartCoroutine(FadeIn());
    }

    // ==================================================== Functions

    public void LoadNewDungeon()
    {
        dynamicCulling.allRooms.Clear();
        // Time stays stopped until FadeOut ends, so gameplay freezes during the fade to black.
        Time.timeScale = 0f;
        GameObject.Find("Ghostie").GetComponent<GhostDamage>().enabled = false;
        ghostTimer.inStaircase = true;
        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeOut()
    {
        float duration = 1f;
        float elapsedTime = 0f;

        Color color = loadingScreen.color;
        color.a = 0f;
        loadingScreen.color = color;

        while (elapsedTime < duration)
        {
            // Unscaled time is needed because timeScale is 0; scaled deltaTime would be zero and
            // the fade would never end.
            elapsedTime += Time.unscaledDeltaTime;
            color.a = Mathf.Lerp(0f, 1f, elapsedTime / duration);
            loadingScreen.color = color;
            yield return null;
        }

        color.a = 1f;
        loadingScreen.color = color;
        // Time restarts before FadeIn, whose WaitForSeconds counts scaled time.
        Time.timeScale = 1f;
        compilingText.SetActive(true);

        // FadeIn and ResetVariables run side by side, so the scene reload is requested while
        // FadeIn waits out its first second.
        StartCoroutine(FadeIn());
        StartCoroutine(ResetVariables());
    }

    private IEnumerator FadeIn()
    {
        float duration = 1f;

        Color color = loadingScreen.color;
        color.a = 0f;
        yield return new WaitForSeconds(1f);

        // Cleared here and expected to become true elsewhere once the player may be placed; until
        // then the player is pinned at (-3, 0, 0) every frame.
        roomManager.loadPlayer = false;
        while (roomManager.loadPlayer == false)
        {
            player.transform.position = new Vector3(-3, 0, 0);
            yield return null;
        }
        player.GetComponent<PlayerMovement>().staircaseInteraction = true;
        compilingText.SetActive(false);

        float elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // Alpha falls linearly from 1 to 0; at 0.5 s elapsed it is 0.5.
            color.a = Mathf.Lerp(1f, 0f, elapsedTime / duration); 
            loadingScreen.color = color;
            yield return null;
        }

        color.a = 0f;
        loadingScreen.color = color;
    }

    private IEnumerator ResetVariables()
    {
        ResetCurrentDepth();
        roomManager.currentRooms = 0;
        roomManager.staircaseRoomPick = -1;
        roomManager.weaponRoomPick = -1;
        roomManager.healthPotionPick = -1;
        roomManager.shopsPick = -1;
        roomManager.hasStaircaseRoom = false;
        roomManager.hasShopsRoom = false;
        roomManager.hasWeaponRoom = false;
        roomManager.hasHealthPotion = false;
        ghostTimer.Reset();

        // Scheduled 0.5 s later, so placement restarts after the reload has begun.
        StartCoroutine(ResetRoomManagerPlacement());

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);

        yield return new WaitForSeconds(1f);
        // Cleared after one second, so ResetCurrentDepth counts only one floor per load even if it
        // is called again within that window.
        currentDepthReset = false;
    }

    public void ReturnToMainMenu()
    {
        RoomManager.currentDepth = 0;
        MusicManager.MenuSFX(true);
        MusicManager.SwitchToMusic("Lobby");
        SceneManager.LoadScene(0);
        // Adding MainMenuReset runs its Awake at once, which clears the named objects and then
        // this resetter.
        GameObject resetter = new GameObject("Resetter");
        resetter.AddComponent<MainMenuReset>();
    }

    // ==================================================== Repeated Functions
    private void ResetCurrentDepth()
    {
        if (currentDepthReset == true)
        {
            return;
        }

        currentDepthReset = true;
        RoomManager.currentDepth++;
        // Below depth 15, complexity rises when depth mod 3 is 2 (2, 5, 8, 11, 14); from 15 on it
        // rises when depth mod 4 is 2 (18, 22, 26), so increases become rarer.
        if (RoomManager.currentDepth < 15)
        {
            if (RoomManager.currentDepth % 3 == 2)
            {
                roomManager.dungeonComplexity++;
            }
        }
        else
        {
            if (RoomManager.currentDepth % 4 == 2)
            {
                roomManager.dungeonComplexity++;
            }
        }
    }

    private IEnumerator ResetRoomManagerPlacement()
    {
        yield return new WaitForSeconds(0.5f);
        roomManager.placingRooms = true;
        roomManager.changePlacingRooms = false;
    }
}
