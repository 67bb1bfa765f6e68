/*
 * Checks dungeon rooms on a built floor: enemy rooms that lock until cleared, depth-based enemy
 * choice, the first room's weapon pedestal, the shop, weapon stat rolls, and the weapon cards.
 * Most tests first take the first room's weapon with "goto 0 0" and "take", because that opens the
 * way out of the starting room.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RoomTests : GameTest
{
    [Fact]
    public void AnEnemyRoomShutsUntilItsEnemiesAreDead()
    {
        Play();
        // The enemy room is reached from the corridor at (24, 0), so the room at (24, 18) is
        // entered only by the later Goto.
        Do("goto 0 0", "take", "goto 24 0");
        var room = At(24f, 18f);
        var spawner = room.transform.Find("EnemySpawner");

        Goto(room.transform.position);
        Assert.True(spawner.Find("Gates").gameObject.activeSelf);
        // On entry the gates close and the floor is tinted, but enemies appear only after a delay.
        Assert.NotEqual(Color.white, room.transform.Find("Floor").GetComponent<SpriteRenderer>().color);
        Assert.Empty(Object.FindObjectsOfType<EnemyHealth>());
        Do("wait 1");
        foreach (var (x, y) in Scenes.Exits)
        {
            var neighbour = At(room.transform.position.x + x, room.transform.position.y + y);
            // While the room is locked, no neighbouring room through any exit has gained a Map
            // child yet.
            Assert.True(neighbour == null || neighbour.transform.Find("Map") == null);
        }

        var enemies = spawner.GetComponent<EnemySpawnerCollider>().aliveEnemies;
        Assert.Equal(4, enemies.Count);
        // Each spawned enemy is a clone of one of the kinds rolled for the current depth.
        Assert.All(enemies, enemy => Assert.Contains(Manager.activeEnemies, kind => enemy.name == kind.name + "(Clone)"));
        foreach (var enemy in enemies.ToList())
        {
            enemy.GetComponent<EnemyHealth>().TakeDamage(1000f, Color.white);
        }
        Do("wait 0.1");
        // Unity's overloaded == makes a destroyed spawner compare equal to null once every enemy
        // has died.
        Assert.True(spawner == null);
    }

    [Fact]
    public void OnlyEnemiesWhoseDepthWindowHoldsTheDepthAreRolled()
    {
        Play();
        // RerollEnemies is private, so the test calls it through reflection.
        var rerollEnemies = typeof(RoomManager).GetMethod("RerollEnemies", BindingFlags.NonPublic | BindingFlags.Instance);
        Manager.enemies = new List<Enemy>
        {
            new Enemy { prefab = Scenes.skeleton, firstDepth = 1, finalDepth = -1 },
            new Enemy { prefab = Scenes.sludge, firstDepth = 2, finalDepth = 3 },
            new Enemy { prefab = Scenes.wizard, firstDepth = 4, finalDepth = 4 },
        };
        // Windows are inclusive, and a finalDepth of -1 leaves no upper bound. For example, depth
        // 3 holds the skeleton (1 and up) and the sludge (2 to 3) but not the wizard (only 4).
        // Results keep the list's order.
        var expected = new Dictionary<int, GameObject[]>
        {
            [1] = new[] { Scenes.skeleton },
            [3] = new[] { Scenes.skeleton, Scenes.sludge },
            [4] = new[] { Scenes.skeleton, Scenes.wizard },
            [5] = new[] { Scenes.skeleton },
        };
        foreach (var (depth, kinds) in expected)
        {
            RoomManager.currentDepth = depth;
            rerollEnemies.Invoke(Manager, null);
            Assert.Equal(kinds, Manager.activeEnemies);
        }
    }

    [Fact]
    public void TheFirstRoomStaysClosedUntilItsWeaponIsTaken()
    {
        Play();
        var art = Rooms[0].transform.Find("Pedestal(Clone)");
        var weapon = art.GetComponentInChildren<WeaponStatsGenerator>();
        Assert.Equal(1, weapon.level);
        Do("wait 2");
        // The pedestal's blockades stay up, with no time limit, until the weapon is taken.
        Assert.True(art.Find("Blockades").gameObject.activeSelf);

        Do("goto 0 0", "take", "wait 0.1");
        Assert.Same(weapon.gameObject, Movement.activeWeapon);
        // Taking a weapon reparents it under Cyrus and makes it the active weapon.
        Assert.Same(Cyrus.transform, weapon.transform.parent);
        Assert.Null(art.Find("Blockades"));
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.clip != null && source.clip.name == "gatesOpenClip" && source.isPlaying);
    }

    [Fact]
    public void TakingOneShopWeaponClearsTheOtherTwo()
    {
        Play();
        var shop = RoomWith("Shop(Clone)").transform.Find("Shop(Clone)/Shop");
        Do("goto 0 0", "take");
        Goto(shop.position);
        Do("wait 0.1");
        var weapons = shop.GetComponentsInChildren<WeaponStatsGenerator>();
        Assert.Equal(3, weapons.Length);
        // Shop weapons are rolled at level 2, one above the first room's level 1.
        Assert.All(weapons, weapon => Assert.Equal(2, weapon.level));

        Do("take", "wait 0.1");
        // Standing at the shop's centre reaches the middle weapon, and afterwards only the middle
        // pedestal still has a child.
        Assert.Same(weapons[1].gameObject, Movement.activeWeapon);
        Assert.Equal(new[] { 0, 1, 0 }, shop.Cast<Transform>().Select(pedestal => pedestal.childCount));
    }

    [Fact]
    public void WeaponStatsFollowTheDepth()
    {
        Play();
        var stats = Object.Instantiate(Scenes.weapons[0]).GetComponent<WeaponStatsGenerator>();
        // Tuples are (depth, expected level, expected affix count). Depth 0 still gives level 1,
        // and the affix count grows from 1 to 3 by depth 10, then stays at 3.
        foreach (var (depth, level, affixes) in new[] { (0, 1, 1), (4, 4, 1), (5, 5, 2), (10, 10, 3), (30, 30, 3) })
        {
            stats.depth = depth;
            stats.Initialize();
            Assert.Equal(level, stats.level);
            Assert.Equal(affixes, stats.affixes.Count);
        }

        bool boosted = false, plain = false;
        for (int i = 0; i < 100; i++)
        {
            stats.depth = 1;
            // Initialize adds the rolled CritialHitChance affixes onto this preset chance, so 5
            // plus the affix total must come out.
            stats.criticalHitChance = 5f;
            stats.Initialize();
            float boost = stats.affixes.Where(affix => affix.type == AffixType.BaseDamageBoost).Sum(affix => affix.value);
            float crit = stats.affixes.Where(affix => affix.type == AffixType.CritialHitChance).Sum(affix => affix.value);
            Assert.Equal(5f + crit, stats.criticalHitChance);
            if (stats.quality == 0)
            {
                // At quality 0, BaseDamageBoost is a percentage added on top of baseDPS; a 10
                // boost gives baseDPS × 1.1.
                Assert.Equal(stats.baseDPS * (1 + boost / 100f), stats.trueDamage, 3);
                boosted |= boost > 0;
                plain |= boost == 0;
            }
            Assert.Equal(stats.trueDamage, stats.GetComponent<WeaponDamage>().Damage);
        }
        // Over 100 rolls at depth 1, both a boosted and an unboosted weapon are expected at least
        // once.
        Assert.True(boosted && plain);
    }

    [Fact]
    public void CardsDescribeTheHeldAndTheReachableWeapon()
    {
        Play();
        Do("goto 0 0");
        var weapon = Movement.switchingWeapon.GetComponent<WeaponStatsGenerator>();
        var cards = Do("cards");
        Assert.Contains("ActiveWeaponCardOutline: none", cards);
        // The card shows the level in lowercase Roman numerals, the quality as a plus, and
        // trueDamage rounded to a whole DPS.
        Assert.Contains($"SwitchingWeaponCardOutline:\n  Bow - Lv. i (+{weapon.quality})\n  {Mathf.RoundToInt(weapon.trueDamage)} DPS", cards);
        Assert.Contains("0.50s Attack Speed\n  5% Critical Chance\n  Arrow damage decreases over flight time\n> ", cards);
        // Each affix line on the card begins with "> " on a new line, so splitting on that marker
        // counts the affixes.
        Assert.Equal(weapon.affixes.Count, cards.Split("\n> ").Length - 1);

        Do("take");
        cards = Do("cards");
        Assert.Contains("ActiveWeaponCardOutline:\n  Bow - Lv. i", cards);
        Assert.Contains("SwitchingWeaponCardOutline: none", cards);
    }
}
