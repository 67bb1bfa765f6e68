using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's game on a clean engine with its own PlayerPrefs file and drives it
// with the example's commands and scenes
public abstract class GameTest : System.IDisposable
{
    /// <summary>
    /// The process id in the name keeps separate test runs from sharing one prefs file.
    /// </summary>
    static readonly string prefs = Path.Combine(Path.GetTempPath(), $"cyrus-tests-{System.Environment.ProcessId}.txt");

    protected GameTest()
    {
        // Deleting the file gives each test fresh PlayerPrefs; a Boot within a test keeps them.
        File.Delete(prefs);
        System.Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
        // evadeChance is static, so a value left by an earlier test is cleared here.
        PlayerHealth.evadeChance = 0f;
        Boot();
    }

    // No test may log an exception from the game's scripts
    public void Dispose() => Assert.Equal(0, EngineHost.ExceptionCount);

    // A run of the program: what a restart keeps is the PlayerPrefs file
    protected static void Boot()
    {
        EngineHost.Reset();
        Commands.Boot();
    }

    /// <summary>
    /// Each line runs as a command, and the answers come back joined by newlines.
    /// </summary>
    protected static string Do(params string[] lines) => string.Join("\n", lines.Select(Commands.Execute));

    // A new game on a seed, played until its dungeon is built
    protected static void Play(int seed = 1) => Do($"seed {seed}", "play", "wait 25");

    protected static GameObject Cyrus => GameObject.Find("Cyrus");
    protected static PlayerMovement Movement => Cyrus.GetComponent<PlayerMovement>();
    protected static RoomManager Manager => GameObject.Find("RoomManager").GetComponent<RoomManager>();
    protected static List<GameObject> Rooms => Commands.Rooms();
    protected static GameObject RoomWith(string child) => Rooms.First(room => room.transform.Find(child) != null);
    /// <summary>
    /// Returns null when no room lies within 1 unit of the point.
    /// </summary>
    protected static GameObject At(float x, float y) => Rooms.FirstOrDefault(room => Vector2.Distance(room.transform.position, new Vector2(x, y)) < 1f);

    /// <summary>
    /// Invariant formatting keeps the decimal point a '.' whatever the culture.
    /// </summary>
    protected static void Goto(Vector3 position) => Do(System.FormattableString.Invariant($"goto {position.x} {position.y}"));

    protected static GameObject Spawn(GameObject prefab, float dx, float dy = 0f) =>
        Object.Instantiate(prefab, Cyrus.transform.position + new Vector3(dx, dy, 0f), Quaternion.identity);

    // Cyrus holds a new weapon of that kind at level 1, with only these affixes and no critical hits
    protected static WeaponDamage Hold(string kind, params Affix[] affixes)
    {
        var weapon = Object.Instantiate(Scenes.weapons.First(prefab => prefab.name == kind), Cyrus.transform);
        var stats = weapon.GetComponent<WeaponStatsGenerator>();
        stats.level = 1;
        // Damage equals the base DPS, and a chance below zero means no roll can crit.
        stats.trueDamage = stats.baseDPS;
        stats.criticalHitChance = -1f;
        stats.affixes = affixes.ToList();
        // Initialize runs after the stats are set, so WeaponDamage uses them.
        weapon.GetComponent<WeaponDamage>().Initialize();
        Object.Destroy(Movement.activeWeapon);
        Movement.activeWeapon = weapon;
        return weapon.GetComponent<WeaponDamage>();
    }

    // A goblin (only EnemyHealth) in reach of the weapon, standing still when hit; earlier ones go
    protected static EnemyHealth Goblin(float health = 1000f)
    {
        foreach (var enemy in Object.FindObjectsOfType<EnemyHealth>())
        {
            Object.Destroy(enemy.gameObject);
        }
        // Destroy takes effect at the end of the frame, so one step clears the old enemies before
        // the new one appears.
        EngineHost.Step();
        var goblin = Spawn(Scenes.goblin, 1f).GetComponent<EnemyHealth>();
        goblin.health = health;
        // Without knockback, the goblin stays in reach for the next hit.
        goblin.knockbackForce = 0f;
        return goblin;
    }

    // One attack and its window: the health the enemy lost
    protected static float Hit(EnemyHealth enemy)
    {
        float before = enemy.health;
        // 0.65 s covers the whole attack: CombatTests shows it still running at 0.55 s and over by
        // 0.65 s.
        Do("attack", "wait 0.65");
        return before - enemy.health;
    }
}
