using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests : GameTest
{
    [Fact]
    public void AnAttackHitsOnceInItsWindowAndCritsSlowTime()
    {
        Play();
        var weapon = Hold("Mace");
        var animationManager = weapon.GetComponent<WeaponAnimationManager>();
        var goblin = Goblin();

        // At 0.55 s the swing is still under way, but its one hit has already landed.
        Do("attack", "wait 0.55");
        Assert.True(animationManager.isAttacking);
        // Goblin() starts the enemy at 1000 health, so the missing health is the damage dealt.
        Assert.Equal(weapon.Damage, 1000f - goblin.health, 3);
        Do("wait 0.1");
        Assert.False(animationManager.isAttacking);
        // Hit waits out a whole attack window, so a second hit in that window would show as twice
        // the damage.
        Assert.Equal(weapon.Damage, Hit(goblin), 3);

        goblin.isImmune = true;
        Assert.Equal(0f, Hit(goblin));

        // Hold sets a chance below zero so nothing crits; 100 makes every hit critical.
        weapon.weaponStatsGenerator.criticalHitChance = 100f;
        goblin = Goblin();
        Do("attack", "wait 0.05");
        Assert.Equal(new Color32(229, 55, 53, 255), (Color32)GameObject.Find("DamageNumber(Clone)").GetComponent<TextMeshPro>().color);
        // A critical slows time to a tenth, and 0.2 s after the attack it is back to normal speed.
        Assert.Equal(0.1f, Time.timeScale);
        Do("wait 0.15");
        Assert.Equal(1f, Time.timeScale);

        // one swing crits two enemies: the camera gets back its size
        float size = GameObject.Find("GameCamera").GetComponent<Camera>().orthographicSize;
        Goblin();
        // The second goblin stands 0.2 above the first and is still in reach. With no knockback,
        // both are struck in the same swing.
        Spawn(Scenes.goblin, 1f, 0.2f).GetComponent<EnemyHealth>().knockbackForce = 0f;
        Do("attack", "wait 0.65");
        Assert.Equal(size, GameObject.Find("GameCamera").GetComponent<Camera>().orthographicSize);
    }

    [Fact]
    public void EachWeaponTypeHasItsBonus()
    {
        Play();
        var scimitar = Hold("Scimitar");
        var goblin = Goblin();
        // Only the first scimitar hit on this goblin gets the 10% bonus; the next hit on the same
        // enemy is plain.
        Assert.Equal(scimitar.Damage * 1.1f, Hit(goblin), 3);
        Assert.Equal(scimitar.Damage, Hit(goblin), 3);

        // A critical Sai hit leaves the enemy bleeding.
        Hold("Sai").weaponStatsGenerator.criticalHitChance = 100f;
        goblin = Goblin();
        Hit(goblin);
        Assert.Contains("bleed", goblin.enemyEffects);

        var mace = Hold("Mace");
        goblin = Goblin();
        // A mace hit on a chilled enemy does 20% more.
        goblin.ApplyEffects(new List<string> { "chill" });
        Assert.Equal(mace.Damage * 1.2f, Hit(goblin), 3);

        var dagger = Hold("Dagger");
        // The dagger bonus follows Movement.speedState: 30% at state 3 and 55% at state 4.
        Movement.speedState = 3;
        Assert.Equal(dagger.Damage * 1.3f, Hit(Goblin()), 3);
        Movement.speedState = 4;
        Assert.Equal(dagger.Damage * 1.55f, Hit(Goblin()), 3);
    }

    [Fact]
    public void AffixesAddDamageAndHeal()
    {
        Play();
        var bow = Hold("Bow", new Affix { type = AffixType.DamageVsEffect, value = 20f, targetEffect = "burn" },
                              new Affix { type = AffixType.BelowHalfHealthBoost, value = 30f },
                              new Affix { type = AffixType.LifeSteal, value = 3f });
        // Without burn on the target, the DamageVsEffect affix adds nothing.
        Assert.Equal(bow.Damage, Hit(Goblin()), 3);
        var goblin = Goblin();
        goblin.ApplyEffects(new List<string> { "burn" });
        Assert.Equal(bow.Damage * 1.2f, Hit(goblin), 3);

        // At 40 of 100 health Cyrus is below half, so the 30% boost applies, and the 3 of life
        // steal heals him to 43.
        PlayerHealth.health = 40f;
        Assert.Equal(bow.Damage * 1.3f, Hit(Goblin()), 3);
        Assert.Equal(43f, PlayerHealth.health, 3);
        // Healing stops at 100: 99 plus 3 ends at 100.
        PlayerHealth.health = 99f;
        Hit(Goblin());
        Assert.Equal(100f, PlayerHealth.health);

        // A 100% ApplyEffect affix poisons on the first attack and leaves a poison cloud.
        Hold("Bow", new Affix { type = AffixType.ApplyEffect, value = 100f, targetEffect = "poison" });
        goblin = Goblin();
        Do("attack", "wait 0.1");
        Assert.Equal(new[] { "poison" }, goblin.enemyEffects);
        Assert.NotNull(GameObject.Find("PoisonCloud(Clone)"));
    }

    [Fact]
    public void ChainLightningStrikesTheNearestOtherEnemies()
    {
        Play();
        var goblin = Goblin();
        var near = Spawn(Scenes.goblin, 3f).GetComponent<EnemyHealth>();
        var far = Spawn(Scenes.goblin, 6f).GetComponent<EnemyHealth>();

        // The goblin at 3 drops to 10, while the one at 6 stays at 15.
        goblin.ChainLightning(5f, 1f);
        Do("wait 1");
        Assert.Equal(10f, near.health);
        Assert.Equal(15f, far.health);

        Hold("Bow", new Affix { type = AffixType.ChainLightning, value = 2f });
        // Not every hit chains, so up to ten hits are tried until the farther goblin is struck.
        for (int i = 0; i < 10 && far.health == 15f; i++)
        {
            Hit(goblin);
        }
        Assert.True(far.health < 15f);
    }

    [Fact]
    public void AnEmpowerAffixZoomsTheNextHit()
    {
        Play();
        var weapon = Hold("Bow", new Affix { type = AffixType.EmpowerAttack, value = 100f });
        var goblin = Goblin();
        // With EmpowerAttack at 100, the first hit empowers the weapon and shows its icon.
        Hit(goblin);
        Assert.True(weapon.empowered);
        Assert.NotNull(GameObject.Find("EmpowerIcon(Clone)"));

        // The next swing spends the empowerment: time stops and the camera zooms in below its size
        // of 5.
        Do("attack", "wait 0.3");
        Assert.False(weapon.empowered);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(GameObject.Find("GameCamera").GetComponent<Camera>().orthographicSize < 5f);
        Do("wait 0.6");
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(GameObject.Find("EmpoweredAttack(Clone)"));
        Assert.Null(GameObject.Find("EmpowerIcon(Clone)"));

        // one swing: the first hit is empowered and so crits, the second zooms; the camera gets back its size
        Do("wait 1");
        Goblin();
        Spawn(Scenes.goblin, 1f, 0.2f).GetComponent<EnemyHealth>().knockbackForce = 0f;
        Do("attack", "wait 2");
        Assert.Equal(5f, GameObject.Find("GameCamera").GetComponent<Camera>().orthographicSize);
    }

    [Fact]
    public void TheEvadeAffixAvoidsDamageAndTakenDamageShakes()
    {
        Play();
        // Cyrus stands at the start pedestal, so its weapon is the one he can switch to.
        Do("goto 0 0");
        // The two EvadeAttack values add up when the weapon is taken: 35 + 65 = 100.
        Movement.switchingWeapon.GetComponent<WeaponStatsGenerator>().affixes = new List<Affix>
        {
            new Affix { type = AffixType.EvadeAttack, value = 35f },
            new Affix { type = AffixType.EvadeAttack, value = 65f },
        };
        Do("take");
        Assert.Equal(100f, PlayerHealth.evadeChance);
        var playerHealth = Cyrus.GetComponent<PlayerHealth>();
        // With evade at 100, the 30 damage is avoided and an evade text appears, gone within 1.1
        // s.
        playerHealth.TakeDamage(30f);
        Assert.Equal(100f, PlayerHealth.health);
        Assert.NotNull(GameObject.Find("EvadeText(Clone)"));
        Do("wait 1.1");
        Assert.Null(GameObject.Find("EvadeText(Clone)"));

        PlayerHealth.evadeChance = 0f;
        playerHealth.TakeDamage(30f);
        var shake = GameObject.Find("GameCamera").GetComponent<CameraShake>();
        Assert.True(shake.isShaking);
        Do("wait 0.05");
        Assert.NotEqual(Vector3.zero, shake.transform.localPosition);
        Do("wait 0.2");
        Assert.False(shake.isShaking);
        // The health bar shows 100 − 30 = 70.
        Assert.Equal(70f, GameObject.Find("HealthBar").GetComponent<Slider>().value);
    }

    [Fact]
    public void DamageShowsItsNumberMakesImmuneAndPushesAway()
    {
        Play();
        var goblin = Goblin(15f);
        goblin.knockbackForce = 20f;
        // The number is rounded, so 4.6 shows as "5", in the colour passed in.
        goblin.TakeDamage(4.6f, new Color32(1, 2, 3, 255));
        var number = GameObject.Find("DamageNumber(Clone)").GetComponent<TextMeshPro>();
        Assert.Equal("5", number.text);
        Assert.Equal(new Color32(1, 2, 3, 255), (Color32)number.color);
        Assert.True(goblin.isImmune && goblin.takingKnockback);
        Do("wait 0.3");
        Assert.False(goblin.isImmune || goblin.takingKnockback);
        // A knockback force of 20 pushes the goblin from 1 to about 3 units away within 0.3 s, and
        // its immunity ends with the push.
        Assert.InRange(goblin.transform.position.x - Cyrus.transform.position.x, 2.8f, 3.2f);

        goblin.coinDropCount = 2f;
        goblin.TakeDamage(20f, Color.white);
        Do("wait 0.05");
        // A destroyed Unity object compares equal to null through ==, which is why this check is
        // not Assert.Null.
        Assert.True(goblin == null);
        Assert.Equal(1, RoomManager.enemiesKilled);
        Assert.Equal(2, Object.FindObjectsOfType<SpriteRenderer>().Count(coin => coin.name == "Coin(Clone)"));
    }

    [Fact]
    public void EffectsLastAFewSecondsAndHurtEachSecond()
    {
        Play();
        var goblin = Goblin(100f);
        goblin.ApplyEffects(new List<string> { "chill", "burn" });
        // Applying burn again neither duplicates nor reorders the effects.
        goblin.ApplyEffects(new List<string> { "burn" });
        Assert.True(goblin.isChilled);
        Assert.Equal(new[] { "chill", "burn" }, goblin.enemyEffects);
        // The two effects together cost 2 health a second: 98 after the first second, 94 after the
        // third, and both have ended by then.
        Do("wait 1.05");
        Assert.Equal(98f, goblin.health);
        Do("wait 2");
        Assert.Equal(94f, goblin.health);
        Assert.False(goblin.isChilled);
        Assert.Empty(goblin.enemyEffects);
    }

    [Fact]
    public void KillsWithASpeedBoostWeaponRaiseTheSpeedStateForThreeSeconds()
    {
        Play();
        Hold("Dagger", new Affix { type = AffixType.OnKillSpeedBoost });
        // Four kills with the affix bring the speed state to 4. It holds for 3 s, then falls back
        // to 1.
        for (int kill = 0; kill < 4; kill++)
        {
            Goblin(1f).TakeDamage(5f, Color.white);
        }
        Assert.Equal(4, Movement.speedState);
        Do("wait 2.9");
        Assert.Equal(4, Movement.speedState);
        Do("wait 0.2");
        Assert.Equal(1, Movement.speedState);

        // Without the affix, a kill leaves the state at 1.
        Hold("Dagger");
        Goblin(1f).TakeDamage(5f, Color.white);
        Assert.Equal(1, Movement.speedState);
    }
}
