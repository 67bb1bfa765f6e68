using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    [Fact]
    public void TheSkeletonChasesAndLungesIntoCyrus()
    {
        Play();
        // Spawned 8 units to the right, the skeleton closes to under 6 within a second.
        var skeleton = Spawn(Scenes.skeleton, 8f);
        Do("wait 1");
        Assert.True(skeleton.transform.position.x - Cyrus.transform.position.x < 6f);
        // Its lunge costs Cyrus 10 health within three more seconds.
        Do("wait 2");
        Assert.Equal(90f, PlayerHealth.health);
    }

    [Fact]
    public void TheSludgeSpitsAtCyrus()
    {
        Play();
        // Seven seconds give the sludge time to spit at least once.
        Spawn(Scenes.sludge, 5f);
        Do("wait 7");
        Assert.True(PlayerHealth.health < 100f);
    }

    [Fact]
    public void TheVampiresBatHurtsCyrusAndTheVampireComesBack()
    {
        Play();
        var vampire = Spawn(Scenes.vampire, 5f);
        vampire.GetComponent<VampireAI>().Run(0f, 0f);
        var sprite = vampire.GetComponent<SpriteRenderer>();
        // The vampire's sprite is hidden while its bat is out; this polls for up to 10 s.
        for (int i = 0; i < 100 && sprite.enabled; i++)
        {
            Do("wait 0.1");
        }
        Assert.False(sprite.enabled);
        // Within 3 s the bat has hit for 10 and the vampire is visible again.
        Do("wait 3");
        Assert.Equal(90f, PlayerHealth.health);
        Assert.True(sprite.enabled);
    }

    [Fact]
    public void TheWitchFleesAndSummonsIntoTheRoom()
    {
        Play();
        // The room at (24, 18) holds the spawner the witch summons into.
        var spawner = At(24f, 18f).transform.Find("EnemySpawner").gameObject;
        var witch = Spawn(Scenes.witch, 3f);
        witch.GetComponent<WitchAI>().Run(spawner);
        Do("wait 1");
        // Spawned 3 units away, she flees to more than 4 within a second.
        Assert.True(witch.transform.position.x - Cyrus.transform.position.x > 4f);
        Do("wait 4");
        var minion = Assert.Single(spawner.GetComponent<EnemySpawnerCollider>().aliveEnemies);
        Assert.Equal("Goblin(Clone)", minion.name);
        Assert.Equal(10f, minion.GetComponent<EnemyHealth>().coinDropCount);

        // with Cyrus beside her, each countdown ends in a summoning
        witch.GetComponent<WitchAI>().speed = 0f;
        Goto(witch.transform.position + new Vector3(-1f, 0f, 0f));
        Do("wait 26");
        Assert.Equal(3, spawner.GetComponent<EnemySpawnerCollider>().aliveEnemies.Count);
    }

    [Fact]
    public void TheWizardTeleportsAndThrowsFireballs()
    {
        Play();
        var wizard = Spawn(Scenes.wizard, 5f);
        wizard.GetComponent<WizardAI>().Run(0f, 0f);
        Do("wait 1");
        Assert.Equal(9f, Mathf.Abs(wizard.transform.position.x));
        Do("wait 4");
        Assert.True(PlayerHealth.health < 100f);
    }

    [Fact]
    public void DepthChoosesTheWizardsShotsAndTheWitchsMinions()
    {
        Play();
        // Wizard shots by depth: single through 19, double from 20 to 25, homing from 26.
        var shots = new Dictionary<int, WizardAI.Difficulty>
        {
            [19] = WizardAI.Difficulty.singleShot,
            [20] = WizardAI.Difficulty.doubleShot,
            [25] = WizardAI.Difficulty.doubleShot,
            [26] = WizardAI.Difficulty.homingSingle,
        };
        foreach (var (depth, difficulty) in shots)
        {
            RoomManager.currentDepth = depth;
            var wizard = Spawn(Scenes.wizard, 5f).GetComponent<WizardAI>();
            wizard.Run(0f, 0f);
            Assert.Equal(difficulty, wizard.difficulty);
        }

        var spawner = At(24f, 18f).transform.Find("EnemySpawner").gameObject;
        // Witch minions switch from goblins at depth 24 to skeletons at depth 25.
        foreach (var (depth, minions) in new[] { (24, WitchAI.Difficulty.goblins), (25, WitchAI.Difficulty.skeletons) })
        {
            RoomManager.currentDepth = depth;
            var witch = Spawn(Scenes.witch, 3f).GetComponent<WitchAI>();
            witch.Run(spawner);
            Assert.Equal(minions, witch.difficulty);
        }
    }

    [Fact]
    public void ChillSlowsTheSkeleton()
    {
        Play();
        var skeleton = Spawn(Scenes.skeleton, 12f);
        var body = skeleton.GetComponent<Rigidbody2D>();
        Do("wait 0.1");
        // A chilled skeleton moves at 1.8 instead of 3, which is 60% of its speed.
        Assert.Equal(3f, body.linearVelocity.magnitude, 3);
        skeleton.GetComponent<EnemyHealth>().ApplyEffects(new List<string> { "chill" });
        Do("wait 0.1");
        Assert.Equal(1.8f, body.linearVelocity.magnitude, 3);
    }
}
