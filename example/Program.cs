// The start: plays the host's part for the game's scripts (Unity would load the scenes, run the
// frames and read the input). Each typed line is one command, answered on standard output.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Program hosts a read-and-answer loop on standard input and output; Commands does all the work.
/// </summary>
public static class Program
{
    /// <summary>
    /// Boot runs once before any input is read. The loop ends when ReadLine returns null at end of
    /// input, and lines that are only spaces are skipped. Only FormatException and
    /// IndexOutOfRangeException are caught, which is what Arg throws for a non-number or a missing
    /// word. Any other exception propagates out of Main.
    /// </summary>
    public static void Main()
    {
        Commands.Boot();
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                try
                {
                    System.Console.WriteLine(Commands.Execute(line));
                }
                catch (System.Exception e) when (e is System.FormatException || e is System.IndexOutOfRangeException)
                {
                    System.Console.WriteLine(line.Trim() + ": a number is missing or is not a number");
                }
            }
        }
    }
}

/// <summary>
/// Commands looks up the scene's objects by name on every command and drives the host through
/// EngineHost.Step and EngineHost.Run.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Register builds the prefabs and names the scenes, and scene 0 is MainMenu. The single Step
    /// gives the load a host step before the first command searches the scene.
    /// </summary>
    public static void Boot()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        EngineHost.Step();
    }

    /// <summary>
    /// Splitting drops empty entries, so "goto  1   2" still yields three words. words[0] always
    /// exists because Main never passes a blank line. Cyrus, his PlayerMovement and GameCamera are
    /// looked up afresh each time, since "play" and "menu" swap scenes. In the main menu all three
    /// are null.
    /// </summary>
    public static string Execute(string line)
    {
        var words = line.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // The invariant culture makes "1.5" parse the same on every machine. A missing word throws
        // IndexOutOfRangeException, which Main turns into its "number is missing" reply.
        float Arg(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        var cyrus = GameObject.Find("Cyrus");
        var movement = cyrus != null ? cyrus.GetComponent<PlayerMovement>() : null;
        var gameCamera = GameObject.Find("GameCamera");

        switch (words[0])
        {
            case "seed":
                // The argument is parsed as a float and truncated, so "seed 7.9" seeds 7.
                Random.InitState((int)Arg(1));
                return $"seed {(int)Arg(1)}";
            case "play":
                MusicManager.MenuSFX(true);
                // The Step lets the reply report the newly loaded scene.
                SceneManager.LoadScene("Game");
                EngineHost.Step();
                return "Play pressed: scene " + SceneManager.GetActiveScene().name;
            case "wait":
                EngineHost.Run(Arg(1));
                return $"waited {Arg(1)} s";
            case "goto":
                if (cyrus == null) return "no Cyrus here";
                // The target lies on the z = 0 plane, the same plane Cyrus is placed on.
                return Goto(cyrus, new Vector3(Arg(1), Arg(2), 0f));
            case "attack":
                if (movement == null || movement.activeWeapon == null) return "no weapon held";
                // No step is taken, so any effect of the attack shows only after a later wait or
                // goto.
                movement.activeWeapon.GetComponent<WeaponAnimationManager>().Attack();
                return $"attack with {Name(movement.activeWeapon)}";
            case "take":
                if (movement == null || movement.switchingWeapon == null) return "no weapon in reach";
                movement.TakeWeapon();
                // One Step follows the swap before the reply reads activeWeapon.
                EngineHost.Step();
                return $"holding {Name(movement.activeWeapon)}";
            case "cards":
                if (gameCamera == null) return "no cards here";
                // The active card is listed first, then the switching card, each read from the
                // camera's canvas.
                return Card(gameCamera, "ActiveWeaponCardOutline", movement.activeWeapon) + "\n" +
                       Card(gameCamera, "SwitchingWeaponCardOutline", movement.switchingWeapon);
            case "map":
                return Map();
            case "status":
                return Status(cyrus, gameCamera);
            case "fps":
                var dropdown = GameObject.Find("FPSDropdown");
                if (dropdown == null) return "no FPS setting here";
                // The reply reads Application.targetFrameRate right after the assignment, with no
                // step in between.
                dropdown.GetComponent<TMP_Dropdown>().value = (int)Arg(1);
                return $"FPS setting {(int)Arg(1)}: target frame rate {Application.targetFrameRate}";
            case "hover":
                // PlayButton exists only in the main menu and MainMenuButton only in the game
                // scene. The second lookup runs only when the first finds nothing.
                var button = GameObject.Find("PlayButton") ?? GameObject.Find("MainMenuButton");
                if (button == null) return "no button here";
                button.GetComponent<ButtonWobble>().OnPointerEnter(new PointerEventData(EventSystem.current));
                // A quarter second is run so the wobble has time to show up in the rotation,
                // printed to two decimals.
                EngineHost.Run(0.25f);
                return $"hovering {button.name}: rotation {button.transform.rotation.eulerAngles.z:0.00} degrees";
            case "focus":
                EngineHost.Focus(true);
                return "focus: selected " + Selected();
            case "screen":
                // Both sizes are truncated to int. They are set before the camera check, so they
                // change even in a scene without GameCamera.
                Screen.width = (int)Arg(1);
                Screen.height = (int)Arg(2);
                if (gameCamera == null) return $"screen {Screen.width}x{Screen.height}: no camera in this scene";
                gameCamera.GetComponent<CameraAspectRatioFix>().Adjust();
                var rect = gameCamera.GetComponent<Camera>().rect;
                return $"screen {Screen.width}x{Screen.height}: camera rect x {rect.x:0.###} y {rect.y:0.###} width {rect.width:0.###} height {rect.height:0.###}";
            case "menu":
                // Transform.Find takes the path from the camera and also reaches inactive
                // children, so the check rests on activeSelf alone.
                if (gameCamera == null || !gameCamera.transform.Find("Canvas/DeathScreen").gameObject.activeSelf) return "no Main Menu button shown";
                GameObject.Find("RoomManager").GetComponent<SingletonManager>().ReturnToMainMenu();
                EngineHost.Step();
                return "Main Menu pressed: scene " + SceneManager.GetActiveScene().name;
            default:
                return "unknown command: " + words[0];
        }
    }

    // Cyrus walks there at 8 units a second, facing the way he goes
    static string Goto(GameObject cyrus, Vector3 target)
    {
        // The loop has three stops: 3600 frames, arrival within 0.01 units, or Cyrus dying. Each
        // frame moves him at most 8 × deltaTime. For example, at deltaTime 1/60 the step is about
        // 0.133 units, so 10 units take 75 frames. Because he is moved by position and not by
        // physics, nothing in the path stops him.
        for (int frame = 0; frame < 3600 && Vector3.Distance(cyrus.transform.position, target) > 0.01f && !PlayerHealth.isDead; frame++)
        {
            float dx = target.x - cyrus.transform.position.x;
            // When the move is almost purely vertical the scale is left alone, so he keeps his
            // last facing.
            if (Mathf.Abs(dx) > 0.01f)
            {
                cyrus.transform.localScale = new Vector3(Mathf.Sign(dx), 1f, 1f);
            }
            cyrus.transform.position = Vector3.MoveTowards(cyrus.transform.position, target, 8f * Time.deltaTime);
            EngineHost.Step();
        }
        return "Cyrus at " + Pos(cyrus);
    }

    static string Card(GameObject gameCamera, string name, GameObject weapon)
    {
        // The five text names match those the Game scene builds under each card. The regex strips
        // rich-text tags, so "<b>Sai</b>" prints as "Sai".
        var card = gameCamera.transform.Find("Canvas/" + name);
        if (weapon == null) return name + ": none";
        var texts = new[] { "nameText", "damageText", "attackSpeedText", "criticalHitChanceText", "affixText" }
            .Select(text => Regex.Replace(card.Find(text).GetComponent<TextMeshProUGUI>().text, "<[^>]+>", ""));
        return name + ":\n  " + string.Join("\n  ", texts);
    }

    /// <summary>
    /// The report lists rooms first, then enemies, damage numbers and lightning bolts, each group
    /// found by component type.
    /// </summary>
    static string Map()
    {
        var manager = GameObject.Find("RoomManager");
        if (manager == null) return "no dungeon here";
        var roomManager = manager.GetComponent<RoomManager>();
        var rooms = Rooms();
        var map = new StringBuilder($"depth {RoomManager.currentDepth}, complexity {roomManager.dungeonComplexity}, rooms {rooms.Count}");
        foreach (var room in rooms)
        {
            // A floor red channel below 1 counts as entered. Scenes gives RoomArtGenerator a
            // visited colour of 0.6 grey, against the floor's untinted white.
            bool entered = room.transform.Find("Floor").GetComponent<SpriteRenderer>().color.r < 1f;
            map.Append($"\nroom {Pos(room)} {Content(room)}, {(room.activeSelf ? "active" : "culled")}, " +
                       $"{(entered ? "entered" : "not entered")}, map tile {(room.transform.Find("Map") == null ? "revealed" : "hidden")}");
        }
        foreach (var enemy in Object.FindObjectsOfType<EnemyHealth>())
        {
            map.Append($"\nenemy {Name(enemy.gameObject)} at {Pos(enemy.gameObject)}, health {enemy.health:0.#}" +
                       (enemy.enemyEffects.Count > 0 ? ", " + string.Join(" ", enemy.enemyEffects) : ""));
        }
        foreach (var text in Object.FindObjectsOfType<TextMeshPro>().Where(text => text.name == "DamageNumber(Clone)"))
        {
            // Converting to Color32 prints each channel as 0 to 255 instead of a fraction.
            Color32 color = text.color;
            map.Append($"\ndamage number {text.text} at {Pos(text.gameObject)}, colour {color.r},{color.g},{color.b}");
        }
        foreach (var bolt in Object.FindObjectsOfType<LightningBoltAnimation>())
        {
            map.Append($"\nlightning bolt at {Pos(bolt.gameObject)}");
        }
        return map.ToString();
    }

    // The start room, which the Game scene holds, then the rooms that GhostRoom placed
    public static List<GameObject> Rooms()
    {
        return GameObject.Find("RoomManager").GetComponent<DynamicCulling>().allRooms.Prepend(GameObject.Find("StartRoom")).Where(room => room != null).ToList();
    }

    /// <summary>
    /// The first child whose name ends in "(Clone)" is treated as placed content. The passed true
    /// makes weapons on inactive objects count too. Without such a child, the spawner decides the
    /// label: absent means the start room or a cleared enemy room, inactive means empty, and active
    /// means an enemy room.
    /// </summary>
    static string Content(GameObject room)
    {
        foreach (Transform child in room.transform)
        {
            if (child.name.EndsWith("(Clone)"))
            {
                var weapons = child.GetComponentsInChildren<WeaponStatsGenerator>(true).Select(weapon => Name(weapon.gameObject));
                var blockades = child.Find("Blockades");
                return Name(child.gameObject) + (weapons.Any() ? " with " + string.Join(", ", weapons) : "") +
                       (blockades != null && blockades.gameObject.activeSelf ? ", blockades up" : "");
            }
        }
        var spawner = room.transform.Find("EnemySpawner");
        if (spawner == null) return room.name == "StartRoom" ? "empty" : "enemy room, cleared";
        if (!spawner.gameObject.activeSelf) return "empty";
        return "enemy room" + (spawner.Find("Gates").gameObject.activeSelf ? ", gates closed" : "");
    }

    /// <summary>
    /// The first line is always written. The Cyrus block assumes the game scene, since it uses
    /// GameCamera, its canvas children and Ghostie without checking them. The music line appears
    /// only where a MusicManager exists.
    /// </summary>
    static string Status(GameObject cyrus, GameObject gameCamera)
    {
        var status = new StringBuilder($"scene {SceneManager.GetActiveScene().name}, depth {RoomManager.currentDepth}, time scale {Time.timeScale:0.##}");
        if (cyrus != null)
        {
            var movement = cyrus.GetComponent<PlayerMovement>();
            status.Append($"\nCyrus at {Pos(cyrus)}, health {PlayerHealth.health:0.#}/{PlayerHealth.baseHealth:0.#}, " +
                          $"evade chance {PlayerHealth.evadeChance}%, speed state {movement.speedState}");
            if (movement.activeWeapon != null)
            {
                var stats = movement.activeWeapon.GetComponent<WeaponStatsGenerator>();
                status.Append($"\nweapon {Name(stats.gameObject)} ({stats.type}): level {stats.level}, quality +{stats.quality}, " +
                              $"{stats.trueDamage:0.#} DPS, {stats.attackFrames} attack frames, {stats.criticalHitChance}% critical, affixes " +
                              string.Join(", ", stats.affixes.Select(affix => $"{affix.type} {affix.value} {affix.targetEffect}")));
            }
            else
            {
                status.Append("\nweapon none");
            }
            var canvas = gameCamera.transform.Find("Canvas");
            status.Append($"\nloading screen alpha {canvas.Find("LoadingScreen").GetComponent<Image>().color.a:0.##}, " +
                          $"compiling text {(canvas.Find("Compiling").gameObject.activeSelf ? "shown" : "hidden")}, " +
                          $"death screen {(canvas.Find("DeathScreen").gameObject.activeSelf ? "shown" : "hidden")}, " +
                          $"camera size {gameCamera.GetComponent<Camera>().orthographicSize:0.##}" +
                          (gameCamera.GetComponent<CameraShake>().isShaking ? " (shaking)" : "") +
                          $", health bar {canvas.Find("HealthBar").GetComponent<Slider>().value:0.#}");
            var ghostie = GameObject.Find("Ghostie");
            // GhostDamage starts disabled in the Game scene, so "waiting" holds until something
            // enables it.
            status.Append($"\nghost at {Pos(ghostie)}, {(ghostie.GetComponent<GhostDamage>().enabled ? "hunting" : "waiting")}");
        }
        var music = GameObject.Find("MusicManager");
        if (music != null)
        {
            var musicManager = music.GetComponent<MusicManager>();
            status.Append($"\nmusic: {Playing(musicManager.introSource)}, {Playing(musicManager.loopSource)}");
        }
        status.Append($"\nselected button {Selected()}, target frame rate {Application.targetFrameRate}");
        status.Append($"\nkills {RoomManager.enemiesKilled}, time played {RoomManager.timePlayed:0.0} s, " +
                      $"total time played {TotalTimePlayedManager.totalTimePlayed:0.0} s");
        status.Append($"\nexceptions logged {EngineHost.ExceptionCount}");
        return status.ToString();
    }

    static string Playing(AudioSource source)
    {
        if (source.clip == null) return "no clip";
        return $"{source.clip.name} {(source.isPlaying ? "playing" : "stopped")}{(source.loop ? " (loop)" : "")}";
    }

    static string Selected()
    {
        // EventSystem.current can be null, for example before any EventSystem is built, so it is
        // checked first.
        var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        return selected != null ? selected.name : "none";
    }

    static string Name(GameObject owner)
    {
        // Every "(Clone)" is removed, so "Sai(Clone)" becomes "Sai".
        return owner.name.Replace("(Clone)", "");
    }

    static string Pos(GameObject owner)
    {
        var position = owner.transform.position;
        // Up to two decimals are shown, with trailing zeros dropped, for example "(-3, 0)" or
        // "(1.25, 0.5)".
        return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", position.x, position.y);
    }
}
