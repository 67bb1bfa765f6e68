// The example's scenes and prefabs: what Unity's scene and prefab files hold, built in code.
// All art and sound is blank: SpriteRenderers without sprites and silent one-second clips.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scenes builds every prefab once in Register and keeps them in static fields. The scene builders
/// read those fields later, so they must be filled before either scene loads.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Four exit offsets (right, left, up, down) are shared by the MapExpanders and SpawnPoints of
    /// every room.
    /// </summary>
    public static readonly (float x, float y)[] Exits = { (24f, 0f), (-24f, 0f), (0f, 18f), (0f, -18f) };

    static GameObject ghostRoom, pedestal, staircase, potion, shop, blacksmith;
    static GameObject damageNumber, coin, poisonCloud, spawnEffect, line, cardIcon;
    static GameObject lightning, evadeText, empowered, empowerIcon;
    static List<GameObject> rooms;
    public static List<GameObject> weapons;
    public static GameObject skeleton, sludge, vampire, witch, wizard, goblin;

    /// <summary>
    /// Prefabs come first because both scene builders and the room prefabs use them. Index 0 is
    /// what Boot loads, and "Game" is loaded by name on "play".
    /// </summary>
    public static void Register()
    {
        BuildPrefabs();
        EngineHost.RegisterScene(0, "MainMenu", BuildMainMenu);
        EngineHost.RegisterScene(1, "Game", BuildGame);
    }

    // ==================================================== Scenes
    static void BuildMainMenu()
    {
        var music = new GameObject("MusicManager");
        var musicManager = music.AddComponent<MusicManager>();
        musicManager.introSource = music.AddComponent<AudioSource>();
        musicManager.loopSource = music.AddComponent<AudioSource>();
        musicManager.SFXSource = music.AddComponent<AudioSource>();
        FillBlanks(music);

        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("Canvas");
        var play = Child(canvas.transform, "PlayButton");
        play.AddComponent<RectTransform>();
        play.AddComponent<ButtonWobble>();
        // The play button is its own focus target, which is what "focus" reports as selected.
        play.AddComponent<FocusButtonSelector>().buttonToSelect = play;
        var fps = Child(canvas.transform, "FPSDropdown");
        var dropdown = fps.AddComponent<TMP_Dropdown>();
        var dropdownFPS = fps.AddComponent<DropdownFPS>();
        // Set assigns the field by name through EngineHost.SetField, the same way every other Set
        // call here does.
        Set(dropdownFPS, "dropdown", dropdown);
        // Every value change on the dropdown plays the effect sound, whatever the new index is.
        dropdown.onValueChanged.AddListener(index => dropdownFPS.PlaySFX());
        new GameObject("TotalTimePlayed").AddComponent<TotalTimePlayedManager>();
    }

    /// <summary>
    /// The root stays inactive while every component and reference is wired, then is activated at
    /// the end. Under Unity's rules, no Awake or OnEnable on it or its children runs before those
    /// references are set.
    /// </summary>
    static void BuildGame()
    {
        var root = new GameObject("RoomManager");
        root.SetActive(false);

        // Cyrus starts at (-3, 0). The Player tag is set on him here.
        var cyrus = Child(root.transform, "Cyrus", -3f, 0f);
        cyrus.tag = "Player";
        Box(cyrus, 1f, 1f);
        cyrus.AddComponent<Rigidbody2D>();
        cyrus.AddComponent<SpriteRenderer>();
        var playerHealth = cyrus.AddComponent<PlayerHealth>();
        var playerMovement = cyrus.AddComponent<PlayerMovement>();
        playerMovement.empowerIcon = empowerIcon;

        var gameCamera = Child(root.transform, "GameCamera");
        // Moving the camera to z = -10 puts it in front of the z = 0 plane that everything else
        // sits on.
        gameCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
        gameCamera.AddComponent<Camera>();
        gameCamera.AddComponent<CameraShake>();
        gameCamera.AddComponent<CameraAspectRatioFix>();
        // This EventSystem serves the game scene, since the main menu's one is built in the other
        // scene.
        gameCamera.AddComponent<EventSystem>();
        var canvas = Child(gameCamera.transform, "Canvas");
        Child(canvas.transform, "LoadingScreen").AddComponent<Image>().color = Color.black;
        Child(canvas.transform, "Compiling").AddComponent<TextMeshProUGUI>().text = "Compiling...";
        var healthBar = Child(canvas.transform, "HealthBar").AddComponent<HealthBar>();
        healthBar.slider = healthBar.gameObject.AddComponent<Slider>();
        healthBar.slider.maxValue = 100f;
        healthBar.healthText = Child(healthBar.transform, "Text").AddComponent<TextMeshProUGUI>();
        // The death screen starts hidden, and Commands' "menu" works only once it is active.
        var deathScreen = Child(canvas.transform, "DeathScreen", 0f, 0f, false);
        var menuButton = Child(deathScreen.transform, "MainMenuButton");
        menuButton.AddComponent<RectTransform>();
        menuButton.AddComponent<ButtonWobble>();
        // Both cards get the same five text children, which Commands.Card reads back by these
        // exact names.
        foreach (var card in new[] { "ActiveWeaponCardOutline", "SwitchingWeaponCardOutline" })
        {
            var updater = Child(canvas.transform, card).AddComponent<WeaponCardsUpdater>();
            foreach (var text in new[] { "nameText", "damageText", "attackSpeedText", "criticalHitChanceText", "affixText" })
            {
                Set(updater, text, Child(updater.transform, text).AddComponent<TextMeshProUGUI>());
            }
            Set(updater, "playerMovement", playerMovement);
        }

        // Ghostie starts 30 units above the origin with its damage disabled.
        var ghostie = Child(root.transform, "Ghostie", 0f, 30f);
        Circle(ghostie, 0.5f);
        ghostie.AddComponent<GhostDamage>().enabled = false;

        Set(playerHealth, "startHealth", 100f);
        Set(playerHealth, "DeathScreen", deathScreen);
        Set(playerHealth, "evadeText", evadeText);
        Set(playerHealth, "mainMenuButton", menuButton);
        Set(playerHealth, "empoweredAttackPrefab", empowered);
        playerHealth.lightningAttackPrefab = lightning;

        var roomManager = root.AddComponent<RoomManager>();
        var singletonManager = root.AddComponent<SingletonManager>();
        var dynamicCulling = root.AddComponent<DynamicCulling>();
        var ghostTimer = root.AddComponent<GhostTimer>();
        roomManager.enemyRoomPrefabs = rooms;
        // Each enemy has a depth window from firstDepth to finalDepth. Sludge's window ends at 5,
        // and the other four use -1.
        roomManager.enemies = new List<Enemy>
        {
            new Enemy { prefab = skeleton, firstDepth = 1, finalDepth = -1 },
            new Enemy { prefab = sludge, firstDepth = 1, finalDepth = 5 },
            new Enemy { prefab = vampire, firstDepth = 2, finalDepth = -1 },
            new Enemy { prefab = witch, firstDepth = 2, finalDepth = -1 },
            new Enemy { prefab = wizard, firstDepth = 3, finalDepth = -1 },
        };
        roomManager.dungeonComplexity = 5;
        roomManager.depthStart = 1;
        roomManager.staircase = staircase;
        roomManager.pedestal = pedestal;
        roomManager.shop = shop;
        roomManager.blacksmith = blacksmith;
        roomManager.healthPotion = potion;
        Set(roomManager, "dynamicCulling", dynamicCulling);
        Set(singletonManager, "roomManager", roomManager);
        Set(singletonManager, "dynamicCulling", dynamicCulling);
        Set(singletonManager, "ghostTimer", ghostTimer);
        FillBlanks(root);
        // Activation happens only after FillBlanks has given every clip field a value.
        root.SetActive(true);

        // StartRoom is built at scene root after activation, with exits but no enemy spawner.
        // Content therefore reports it as "empty".
        Room(new GameObject("StartRoom"), true, false);
    }

    // ==================================================== Prefabs
    static void BuildPrefabs()
    {
        damageNumber = Effect("DamageNumber");
        damageNumber.AddComponent<TextMeshPro>();
        coin = Prefab("Coin");
        coin.AddComponent<SpriteRenderer>();
        poisonCloud = Effect("PoisonCloud");
        spawnEffect = Effect("EnemySpawnEffect");
        line = Prefab("WarningLine");
        cardIcon = Prefab("CardIcon");
        empowered = Effect("EmpoweredAttack");
        empowerIcon = Prefab("EmpowerIcon");
        empowerIcon.tag = "Empowered";
        evadeText = Prefab("EvadeText");
        evadeText.AddComponent<EvadePopup>();
        // The evade popup's text sits offset at (0.8, 0.5) from its root.
        Child(evadeText.transform, "Text", 0.8f, 0.5f).AddComponent<TextMeshPro>().text = "evade";

        lightning = Prefab("LightningBolt");
        Circle(lightning, 0.3f);
        var bolt = lightning.AddComponent<LightningBoltAnimation>();
        // The bolt's Rigidbody2D and its hit effect are wired by field name.
        Set(bolt, "rb", lightning.AddComponent<Rigidbody2D>());
        Set(bolt, "lightningHit", Effect("LightningHit"));
        bolt.speed = 15f;
        bolt.lifetime = 2f;

        // The arguments are base DPS, attack frames and critical chance, then the animator type
        // and states, with the first state being idle. Dagger reuses the Sai animator and Sai
        // states.
        weapons = new List<GameObject>
        {
            Weapon("Scimitar", WeaponStatsGenerator.DamageType.Scimitar, 10f, 24f, 5f, typeof(Scimitar), "ScimitarIdle", "ScimitarDraw", "ScimitarDown", "ScimitarUp"),
            Weapon("Sai", WeaponStatsGenerator.DamageType.Sai, 8f, 18f, 10f, typeof(SaiAnimator), "SaiIdle", "SaiDown", "SaiForward"),
            Weapon("Mace", WeaponStatsGenerator.DamageType.Mace, 14f, 36f, 5f, typeof(MaceAnimator), "MaceIdle", "MaceSwing"),
            Weapon("Dagger", WeaponStatsGenerator.DamageType.Dagger, 7f, 15f, 10f, typeof(SaiAnimator), "SaiIdle", "SaiDown", "SaiForward"),
            Weapon("Bow", WeaponStatsGenerator.DamageType.Bow, 9f, 30f, 5f, typeof(BowAnimator), "BowIdle", "BowShoot"),
        };

        BuildEnemies();

        ghostRoom = Prefab("GhostRoom");
        ghostRoom.AddComponent<GhostRoom>();
        // Both room prefabs get an enemy spawner, but only Room gets SpawnPoints. DeadEnd gets
        // none.
        rooms = new List<GameObject> { Room(Prefab("Room"), true, true), Room(Prefab("DeadEnd"), false, true) };

        // The standalone pedestal uses depthIncrease 0, while the shop pedestals below use 1.
        var weaponPedestal = WeaponPedestal("WeaponPedestal", 0f, 0);
        Child(weaponPedestal.transform, "Shadow");
        pedestal = Art("Pedestal", weaponPedestal);
        // The blockades start inactive. Content reports "blockades up" only once they are active.
        Set(pedestal.GetComponent<NonSpawnerCollider>(), "blockades", Child(pedestal.transform, "Blockades", 0f, 0f, false));

        var stairs = Prefab("Stairs");
        stairs.tag = "Staircase";
        Box(stairs, 2f, 2f);
        staircase = Art("Staircase", stairs);
        potion = Art("HealthPotion", Prefab("Potion"));
        blacksmith = Art("Blacksmith", Prefab("Anvil"));

        var shopContent = Prefab("Shop");
        var shopLock = shopContent.AddComponent<ShopWeaponLock>();
        // The three shop pedestals sit at x = 4i - 8, which gives -4, 0 and 4.
        for (int i = 1; i <= 3; i++)
        {
            var shopPedestal = WeaponPedestal("Pedestal" + i, 4f * i - 8f, 1);
            shopPedestal.transform.SetParent(shopContent.transform, false);
            Set(shopLock, "pedestal" + i, shopPedestal.transform);
            Set(shopLock, "pedestal" + i + "Script", shopPedestal.GetComponent<WeaponGenerator>());
        }
        shop = Art("Shop", shopContent);
        // The whole prefab holder is filled in one pass, inactive prefabs included.
        FillBlanks(EngineHost.Prefabs.gameObject);
    }

    static void BuildEnemies()
    {
        // The goblin is built first because the witch refers to it. It gets no AI of its own here.
        goblin = Enemy("Goblin", 15f);

        skeleton = Enemy("Skeleton", 30f);
        var skeletonAnimator = skeleton.AddComponent<Animator>();
        skeletonAnimator.AddState("SkeletonIdle", 1f);
        skeletonAnimator.AddState("SkeletonWalk", 1f);
        // The attack state is shorter than idle, at 0.4 s, and returns to SkeletonIdle.
        skeletonAnimator.AddState("SkeletonAttackAnimation", 0.4f, "SkeletonIdle", (0.1f, "DamageEnabled"));
        var skeletonAI = skeleton.AddComponent<SkeletonAI>();
        EnemyParts(skeletonAI, skeleton);
        Set(skeletonAI, "line", line);
        Set(skeletonAI, "shadow", Child(skeleton.transform, "Shadow", 0f, -1f).transform);
        Set(skeletonAI, "moveSpeed", 3f);
        Set(skeletonAI, "spacingDistance", 4f);
        Set(skeletonAI, "lungeDuration", 0.4f);
        Set(skeletonAI, "lungeHeight", 1f);
        Set(skeletonAI, "lungeDistance", 4f);
        Set(skeletonAI, "lungeCooldown", 1f);
        Set(skeletonAI, "preLungeDelay", 0.5f);
        var skeletonDamage = skeleton.AddComponent<SkeletonDamage>();
        Set(skeletonDamage, "damage", 10f);
        Set(skeletonDamage, "skeletonAI", skeletonAI);

        var spit = Prefab("SludgeSpit");
        spit.AddComponent<Rigidbody2D>();
        Circle(spit, 0.3f);
        var spitDamage = spit.AddComponent<SludgeSpitDamage>();
        Set(spitDamage, "linePrefab", line);
        spitDamage.damage = 10f;
        spitDamage.spitSpeed = 8f;
        // The spit prefab is built before the sludge that holds it.
        sludge = Enemy("Sludge", 25f);
        var sludgeAnimator = sludge.AddComponent<Animator>();
        sludgeAnimator.AddState("SlimeWalking", 1f);
        sludgeAnimator.AddState("SlimeSpit", 0.6f, "SlimeWalking", (0.3f, "SpitBoolean"));
        var sludgeAI = sludge.AddComponent<SludgeAI>();
        EnemyParts(sludgeAI, sludge);
        Set(sludgeAI, "spit", spit);
        sludgeAI.animator = sludgeAnimator;
        sludgeAI.moveSpeed = 1f;

        // The bat is a separate prefab held by the vampire. It is built from Prefab, not Enemy, so
        // it has no EnemyHealth.
        var bat = Prefab("Bat");
        var batDamage = bat.AddComponent<BatDamage>();
        batDamage.damage = 10f;
        batDamage.hitbox = Circle(bat, 0.4f);
        var batAI = bat.AddComponent<BatAI>();
        Set(batAI, "warning", Prefab("BatWarning"));
        Set(batAI, "line", line);
        Set(batAI, "batDamage", batDamage);
        Set(batAI, "spriteRenderer", bat.AddComponent<SpriteRenderer>());
        Set(batAI, "chillIcon", Effect("ChillIcon"));
        batAI.moveSpeed = 8f;
        vampire = Enemy("Vampire", 30f, "Vampires");
        var vampireAI = vampire.AddComponent<VampireAI>();
        EnemyParts(vampireAI, vampire);
        Set(vampireAI, "bat", bat);
        Set(vampireAI, "spriteRenderer", vampire.GetComponent<SpriteRenderer>());
        Set(vampireAI, "boxCollider2D", vampire.GetComponent<BoxCollider2D>());

        witch = Enemy("Witch", 30f, "Witch");
        var witchAnimator = witch.AddComponent<Animator>();
        witchAnimator.AddState("WitchIdle", 1f);
        witchAnimator.AddState("WitchWalking", 1f);
        witchAnimator.AddState("WitchAttack", 0.5f, "WitchIdle");
        var witchAI = witch.AddComponent<WitchAI>();
        // Witch and wizard set healthBar to the Transform itself, not through EnemyParts, which
        // passes a GameObject.
        Set(witchAI, "healthBar", witch.transform.Find("HealthBar"));
        Set(witchAI, "goblinPrefab", goblin);
        Set(witchAI, "skeletonPrefab", skeleton);
        Set(witchAI, "enemySpawnParticle", spawnEffect);
        witchAI.speed = 3f;
        witchAI.radius = 6f;
        // The witch prefab starts in the attacking state.
        witchAI.state = WitchAI.State.attacking;

        var fireball = Prefab("Fireball");
        fireball.AddComponent<Rigidbody2D>();
        Circle(fireball, 0.3f);
        var wizardDamage = fireball.AddComponent<WizardDamage>();
        wizardDamage.damage = 10f;
        wizardDamage.speed = 8f;
        wizard = Enemy("Wizard", 30f, "Wizard");
        var wizardAnimator = wizard.AddComponent<Animator>();
        wizardAnimator.AddState("WizardIdle", 1f);
        wizardAnimator.AddState("Wizard", 0.5f, "WizardIdle");
        var wizardAI = wizard.AddComponent<WizardAI>();
        Set(wizardAI, "healthBar", wizard.transform.Find("HealthBar"));
        Set(wizardAI, "warningSign", wizard.transform.Find("WarningSign").gameObject);
        Set(wizardAI, "fireballPrefab", fireball);
        Set(wizardAI, "startTeleportParticles", Prefab("TeleportParticles"));
    }

    /// <summary>
    /// Enemy builds the shared base for each enemy: a tag ("Untagged" unless given), the Enemy
    /// layer, a body and a 1 × 1 box. It adds a HealthBar child and a hidden WarningSign one unit
    /// above, plus EnemyHealth with the given health and three coins. These children must exist
    /// before EnemyParts or an AI looks them up by name.
    /// </summary>
    static GameObject Enemy(string name, float health, string tag = "Untagged")
    {
        var enemy = Prefab(name);
        enemy.tag = tag;
        enemy.layer = LayerMask.NameToLayer("Enemy");
        enemy.AddComponent<Rigidbody2D>();
        enemy.AddComponent<SpriteRenderer>();
        Box(enemy, 1f, 1f);
        Child(enemy.transform, "HealthBar");
        Child(enemy.transform, "WarningSign", 0f, 1f, false);
        var enemyHealth = enemy.AddComponent<EnemyHealth>();
        enemyHealth.health = health;
        enemyHealth.coinDropCount = 3f;
        Set(enemyHealth, "damageNumber", damageNumber);
        Set(enemyHealth, "coin", coin);
        Set(enemyHealth, "poisonCloud", poisonCloud);
        return enemy;
    }

    // The parts that every enemy AI names alike
    static void EnemyParts(MonoBehaviour ai, GameObject enemy)
    {
        Set(ai, "enemyHealth", enemy.GetComponent<EnemyHealth>());
        Set(ai, "healthBar", enemy.transform.Find("HealthBar").gameObject);
        Set(ai, "warningSign", enemy.transform.Find("WarningSign").gameObject);
    }

    /// <summary>
    /// The first state is idle with length 1, and each further state lasts 0.8 s and returns to
    /// idle. The 2 × 2 hitbox is offset one unit along x. The animation component is added by type,
    /// so its fields are set by name, and the same three names must exist on each type passed.
    /// </summary>
    static GameObject Weapon(string name, WeaponStatsGenerator.DamageType type, float dps, float frames, float crit, System.Type animation, params string[] states)
    {
        var weapon = Prefab(name);
        weapon.AddComponent<SpriteRenderer>();
        Box(weapon, 2f, 2f, 1f, 0f);
        var animator = weapon.AddComponent<Animator>();
        animator.AddState(states[0], 1f);
        for (int i = 1; i < states.Length; i++)
        {
            animator.AddState(states[i], 0.8f, states[0]);
        }

        var stats = weapon.AddComponent<WeaponStatsGenerator>();
        stats.type = type;
        stats.baseDPS = dps;
        stats.attackFrames = frames;
        stats.criticalHitChance = crit;
        var damage = weapon.AddComponent<WeaponDamage>();
        damage.weaponStatsGenerator = stats;
        damage.animator = animator;
        weapon.AddComponent<WeaponAnimationManager>();
        var swing = weapon.AddComponent(animation);
        Set(swing, "animator", animator);
        Set(swing, "minPitch", 0.9f);
        Set(swing, "maxPitch", 1.1f);

        // The card child carries the display name and the shared icon prefab.
        var card = Child(weapon.transform, "Card").AddComponent<CardName>();
        card.cardName = name;
        card.cardSprite = cardIcon;
        return weapon;
    }

    /// <summary>
    /// WeaponPedestal reads the static weapons list, so it must run after that list is built.
    /// </summary>
    static GameObject WeaponPedestal(string name, float x, int depthIncrease)
    {
        var weaponPedestal = Prefab(name);
        weaponPedestal.transform.localPosition = new Vector3(x, 0f, 0f);
        Child(weaponPedestal.transform, "Stand");
        var generator = weaponPedestal.AddComponent<WeaponGenerator>();
        Set(generator, "weaponPrefabs", weapons);
        Set(generator, "depthIncrease", depthIncrease);
        return weaponPedestal;
    }

    // A room's art: its root holds the NonSpawnerCollider, the content (POI) shows once Cyrus enters
    static GameObject Art(string name, GameObject content)
    {
        var art = Prefab(name);
        Box(art, 16f, 10f);
        content.transform.SetParent(art.transform, false);
        content.SetActive(false);
        Set(art.AddComponent<NonSpawnerCollider>(), "POI", content);
        return art;
    }

    /// <summary>
    /// The room boundaries are a tagged 20 × 14 box. The floor renderer is what Commands.Map
    /// tints-checks for "entered". The Map child starts hidden. Each exit always gets a hidden
    /// MapExpander, and gets a SpawnPoint only when exits is true.
    /// </summary>
    static GameObject Room(GameObject room, bool exits, bool spawner)
    {
        var boundaries = Child(room.transform, "RoomBoundaries");
        boundaries.tag = "RoomBoundaries";
        Box(boundaries, 20f, 14f);
        var art = room.AddComponent<RoomArtGenerator>();
        Set(art, "floor", Child(room.transform, "Floor").AddComponent<SpriteRenderer>());
        Set(art, "visitedColor", new Color(0.6f, 0.6f, 0.6f));
        Child(room.transform, "Map", 0f, 0f, false).AddComponent<SpriteRenderer>();

        foreach (var (x, y) in Exits)
        {
            var mapExpander = Child(room.transform, "MapExpander", x, y, false);
            mapExpander.AddComponent<MapExpander>();
            Box(mapExpander, 1f, 1f);
            if (exits)
            {
                var spawnPoint = Child(room.transform, "SpawnPoint", x, y);
                spawnPoint.AddComponent<SpawnPoint>().ghostRoom = ghostRoom;
                Box(spawnPoint, 1f, 1f);
            }
        }

        if (spawner)
        {
            // The spawner starts inactive, with a 16 × 10 trigger area and hidden gates.
            var enemySpawner = Child(room.transform, "EnemySpawner", 0f, 0f, false);
            var spawnerCollider = enemySpawner.AddComponent<EnemySpawnerCollider>();
            Set(spawnerCollider, "boxCollider2D", Box(enemySpawner, 16f, 10f));
            Set(spawnerCollider, "gates", Child(enemySpawner.transform, "Gates", 0f, 0f, false));
            Set(spawnerCollider, "enemySpawnParticle", spawnEffect);
            // The vertical groups are the left column (-5, ±3) and the right column (5, ±3). The
            // horizontal groups are the top row (±4, 4) and the bottom row (±4, -4).
            spawnerCollider.verticalGroup = Groups(enemySpawner, (-5f, 3f), (-5f, -3f), (5f, 3f), (5f, -3f));
            spawnerCollider.horizontalGroup = Groups(enemySpawner, (-4f, 4f), (4f, 4f), (-4f, -4f), (4f, -4f));
        }
        return room;
    }

    // Two groups of two spawn positions each
    static List<Group> Groups(GameObject spawner, params (float x, float y)[] positions)
    {
        var groups = new List<Group>();
        for (int i = 0; i < positions.Length; i += 2)
        {
            groups.Add(new Group { spawnPositions = new List<GameObject>
            {
                Child(spawner.transform, "SpawnPosition", positions[i].x, positions[i].y),
                Child(spawner.transform, "SpawnPosition", positions[i + 1].x, positions[i + 1].y),
            } });
        }
        return groups;
    }

    // ==================================================== Helpers
    static GameObject Child(Transform parent, string name, float x = 0f, float y = 0f, bool active = true)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent, false);
        child.transform.localPosition = new Vector3(x, y, 0f);
        child.SetActive(active);
        return child;
    }

    // Prefabs live under the host's inactive holder, so they never run
    static GameObject Prefab(string name)
    {
        return Child(EngineHost.Prefabs, name);
    }

    // A short-lived effect that removes itself
    static GameObject Effect(string name)
    {
        var effect = Prefab(name);
        effect.AddComponent<SpawningDestroy>();
        return effect;
    }

    static BoxCollider2D Box(GameObject owner, float width, float height, float x = 0f, float y = 0f)
    {
        var box = owner.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.offset = new Vector2(x, y);
        return box;
    }

    static CircleCollider2D Circle(GameObject owner, float radius)
    {
        var circle = owner.AddComponent<CircleCollider2D>();
        circle.radius = radius;
        return circle;
    }

    /// <summary>
    /// Set is a thin name-based assignment through the host. Every field named here must exist on
    /// the target's type.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        EngineHost.SetField(target, field, value);
    }

    // Blank sound: every empty AudioClip field gets a silent one-second clip named after the field
    static void FillBlanks(GameObject owner)
    {
        foreach (var behaviour in owner.GetComponentsInChildren<MonoBehaviour>(true))
        {
            foreach (var field in behaviour.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(AudioClip) && field.GetValue(behaviour) == null)
                {
                    field.SetValue(behaviour, AudioClip.Create(field.Name, 44100, 1, 44100, false));
                }
            }
        }
    }
}
