using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FloorTests : GameTest
{
    [Fact]
    public void PlayGeneratesADungeonOfTheDepthsComplexity()
    {
        // the start, typed: a command short of its number is answered and the next ones still run
        var stdout = System.Console.Out;
        var output = new StringWriter();
        // "seed" lacks its number and "wait soon" has none that parses. Both get an error answer,
        // and the lines after them still run.
        System.Console.SetIn(new StringReader("seed\nwait soon\nseed 1\nplay\nwait 25\n"));
        System.Console.SetOut(output);
        EngineHost.Reset();
        Program.Main();
        // Console.Out is put back before the asserts so later output reaches the real console.
        System.Console.SetOut(stdout);
        // Carriage returns are dropped so the expected text matches under either newline
        // convention.
        Assert.StartsWith("seed: a number is missing or is not a number\nwait soon: a number is missing or is not a number\nseed 1\n", output.ToString().Replace("\r", ""));

        Assert.Equal(1, RoomManager.currentDepth);
        Assert.True(Manager.currentRooms >= Manager.dungeonComplexity);
        // The room list holds one room more than currentRooms, and no two rooms share a position.
        Assert.Equal(Manager.currentRooms + 1, Rooms.Count);
        Assert.Equal(Rooms.Count, Rooms.Select(room => room.transform.position.ToString()).Distinct().Count());
        Assert.Equal(Vector3.zero, Rooms[0].transform.position);
        Assert.NotNull(Rooms[0].transform.Find("Pedestal(Clone)/Blockades"));
        Assert.Single(Rooms, room => room.transform.Find("Staircase(Clone)") != null);
        Assert.Single(Rooms, room => room.transform.Find("Shop(Clone)") != null || room.transform.Find("Blacksmith(Clone)") != null);
        Assert.Single(Rooms, room => room.transform.Find("HealthPotion(Clone)") != null);
        Assert.Contains("room (24, 0) empty", Do("map"));
        // Every room past the first two has a spawned child or an active enemy spawner.
        Assert.All(Rooms.Skip(2), room => Assert.True(room.transform.Cast<Transform>().Any(child => child.name.EndsWith("(Clone)"))
                                                       || room.transform.Find("EnemySpawner").gameObject.activeSelf));
        Assert.Contains(Rooms, room => !room.activeSelf);
        // Rooms within 40 units of Cyrus are active, and all others are inactive.
        Assert.All(Rooms, room => Assert.Equal(Vector2.Distance(room.transform.position, Cyrus.transform.position) <= 40f, room.activeSelf));
        Assert.Contains("game playing (loop)", Do("status"));
    }

    [Fact]
    public void TheStaircaseLeadsDownToANewDungeon()
    {
        Play(7); // the staircase at (48, 0), farther from the start room than the cull distance
        var ghost = GameObject.Find("Ghostie").GetComponent<GhostDamage>();
        // The ghost is switched on here to show that taking the stairs switches it off.
        ghost.enabled = true;
        var staircase = RoomWith("Staircase(Clone)");

        Goto(staircase.transform.position);
        Do("wait 1");
        Assert.False(ghost.enabled);
        Assert.Contains("loading screen alpha 1, compiling text shown", Do("status"));

        Do("wait 25");
        Assert.Equal(2, RoomManager.currentDepth);
        // Depth 2 brings a complexity of 6, and Cyrus starts the new floor at (-3, 0) with full
        // health.
        Assert.Equal(6, Manager.dungeonComplexity);
        Assert.Contains("Cyrus at (-3, 0)", Do("status"));
        Assert.Contains("loading screen alpha 0, compiling text hidden", Do("status"));
        // The staircase is destroyed with the old dungeon; Unity's == treats it as null.
        Assert.True(staircase == null);
        Assert.True(Manager.currentRooms >= 6);
        Assert.Equal(Manager.currentRooms + 1, Rooms.Count);
        Assert.Equal(Rooms.Count, Rooms.Select(room => room.transform.position.ToString()).Distinct().Count());
        Assert.Contains("health 100/100", Do("status"));
        Assert.Equal(new Vector3(0f, 30f, 0f), ghost.transform.position);
    }

    [Fact]
    public void ComplexityRisesEveryThirdDepthThenEveryFourthFrom15()
    {
        Play();
        var singleton = GameObject.Find("RoomManager").GetComponent<SingletonManager>();
        var resetCurrentDepth = typeof(SingletonManager).GetMethod("ResetCurrentDepth", BindingFlags.NonPublic | BindingFlags.Instance);
        var risen = new List<int>();

        for (int floor = 0; floor < 29; floor++)
        {
            int complexity = Manager.dungeonComplexity;
            // Clearing the flag lets the first call advance the depth, and the second call must
            // leave it unchanged. That is why 29 loops take the depth from 1 to 30.
            EngineHost.SetField(singleton, "currentDepthReset", false);
            resetCurrentDepth.Invoke(singleton, null);
            resetCurrentDepth.Invoke(singleton, null); // once a descent
            if (Manager.dungeonComplexity > complexity) risen.Add(RoomManager.currentDepth);
        }
        // Complexity rises every third depth up to 14 and every fourth depth after that.
        Assert.Equal(new[] { 2, 5, 8, 11, 14, 18, 22, 26, 30 }, risen);
        Assert.Equal(30, RoomManager.currentDepth);
    }

    [Fact]
    public void DeathShowsTheDeathScreenAndMainMenuStartsOver()
    {
        Play();
        // 100 damage kills from full health, since the constructor sets evade to 0.
        Cyrus.GetComponent<PlayerHealth>().TakeDamage(100f);
        Do("wait 2");
        var status = Do("status");
        Assert.Contains("time scale 0", status);
        Assert.Contains("death screen shown, camera size 4", status);
        Assert.Contains("selected button MainMenuButton", status);
        // Death sets the depth to 0, and the next Play starts at 1.
        Assert.Equal(0, RoomManager.currentDepth);

        Do("menu", "wait 0.5");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("Cyrus"));
        Assert.Null(GameObject.Find("RoomManager"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("music: intro playing, lobby stopped (loop)", Do("status"));

        Do("play", "wait 25");
        Assert.Equal(1, RoomManager.currentDepth);
        Assert.Equal(100f, PlayerHealth.health);
        Assert.Contains("death screen hidden", Do("status"));
    }
}
