// The host's scenes: it builds in code what the engine would load from each scene file, with
// just the objects and fields that the scenes' jobs need. Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Each scene builder here runs when the engine loads that scene, while Register runs once at
/// startup and fills the engine's scene and prefab tables.
/// </summary>
public static class Scenes
{
    /// <summary>Registers the nine scenes and the "Coin" and "MusicController" prefabs.</summary>
    public static void Register()
    {
        Engine.RegisterScene(0, Title);
        for (int level = 1; level <= 8; level++)
        {
            // The copy gives each lambda its own number. A for loop's variable is shared by every
            // iteration, so capturing level directly would make every scene call Level(9) and fail
            // on layouts[9].
            int n = level;
            Engine.RegisterScene(n, () => Level(n));
        }
        // Prefab templates are kept inactive so their components stay idle; the coin's trigger box
        // and Coin tag match the coins placed in levels.
        GameObject coin = Inactive(Make("Coin", 0, 0, 0, null, "Coin"));
        coin.AddComponent<Coin>();
        Box(coin, 1, 1, 1, true);
        Prefab("Coin", coin);
        GameObject music = Inactive(Make("MusicController", 0, 0, 0));
        music.AddComponent<MusicController>();
        Prefab("MusicController", music);
    }

    private static void Prefab(string path, GameObject prefab)
    {
        // The templates are registered only once, at startup, so they are kept alive across scene
        // loads.
        UnityEngine.Object.DontDestroyOnLoad(prefab);
        Engine.RegisterPrefab(path, prefab);
    }

    /// <summary>Makes an object at a world position, under a parent when given.</summary>
    public static GameObject Make(string name, float x, float y, float z, Transform parent = null, string tag = "Untagged")
    {
        // The parent is set before the position, so the given coordinates are world coordinates
        // even under a moved parent.
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Returns the collider so callers can change its center or enabled state afterwards.
    /// </summary>
    private static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(x, y, z);
        box.isTrigger = trigger;
        return box;
    }

    private static AudioSource Sound(GameObject go, string clip)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>(clip);
        // Sounds wait for game code to play them instead of starting when the object wakes.
        source.playOnAwake = false;
        return source;
    }

    /// <summary>
    /// Returns its argument, so it can wrap a Make call inside one expression.
    /// </summary>
    private static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }
    private static Texture2D Texture(string name) { return Resources.Load<Texture2D>("GUI/" + name); }

    /// <summary>Sets a serialized private field, as the engine does when it loads a scene.</summary>
    private static void Set(object target, string field, object value)
    {
        // The lookup is on the object's runtime type, covering public and private instance fields;
        // when the name is not found, GetField gives null and the call throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>A camera with the game's GUI and its styles.</summary>
    public static GameGUI Gui(GameObject camera)
    {
        // Each style gets a fresh GUIStyle, so the GUI code finds none of them null.
        camera.AddComponent<Camera>();
        GameGUI gui = camera.AddComponent<GameGUI>();
        gui.buttonStyle = new GUIStyle();
        gui.labelStyle = new GUIStyle();
        gui.labelBottomMiddle = new GUIStyle();
        gui.alertStyle = new GUIStyle();
        gui.questionStyle = new GUIStyle();
        gui.informationStyle = new GUIStyle();
        return gui;
    }

    private static void Title()
    {
        GameObject camera = Make("Main Camera", 0, 3, -10, null, "MainCamera");
        Menu menu = camera.AddComponent<Menu>();
        menu.gameGui = Gui(camera);
        menu.guiTextures = new[] { Texture("logo"), Texture("btnStart") };
        Make("ive", 0, 0.5f, 0).AddComponent<Animator>();
        Make("Enemy1", -4, 0.5f, 6, null, "Enemy");
        Make("Enemy2", 0, 0.5f, 9, null, "Enemy");
        Make("Enemy3", 4, 0.5f, 6, null, "Enemy");
        menu.menuBall = Make("MenuBall", 0, 1, 0).transform;
        GameObject loading = Make("Loading", 0, 1, -5);
        // The loading object stays hidden with its sound ready, and it reaches the menu's private
        // Loading field by reflection.
        loading.AddComponent<MeshRenderer>().enabled = false;
        Sound(loading, "loading");
        Set(menu, "Loading", loading);
        // The title scene has its own music object rather than one made from the MusicController
        // prefab.
        Make("MusicController", 0, 0, 0).AddComponent<MusicController>();
    }

    /// <summary>Where the player walks in, the floor's height and the level exit, per level.</summary>
    private static readonly float[][] layouts = {
        null,
        new float[] { -10, 0, 40 }, new float[] { 0, 0, 40 }, new float[] { 0, 0, 40 }, new float[] { 400, 0, 470 },
        new float[] { 530, -7.8f, 585 }, new float[] { 0, 0, 40 }, new float[] { 0, 0, 40 }, new float[] { 0, 0, 40 },
    };

    private static void Level(int n)
    {
        // Row n of layouts gives the start x, the floor height and the exit x; row 0 is null
        // because scene 0 is the title. y is the standing height, half a unit above the floor:
        // level 5 gives startX 530, floorY -7.8, exitX 585 and y -7.3.
        float startX = layouts[n][0], floorY = layouts[n][1], exitX = layouts[n][2], y = floorY + 0.5f;

        // The camera starts over the player's start, 4 units above standing height and 10 back on
        // z.
        GameObject camera = Make("Main Camera", startX, y + 4, -10, null, "MainCamera");
        GameGUI gameGUI = Gui(camera);
        GUIManager guiManager = camera.AddComponent<GUIManager>();
        guiManager.gameGUI = gameGUI;
        guiManager.guiTextures = new[] { Texture("lifeBarBg"), Texture("lifeBar") };
        // coinsLabelStyle is private, so it is set by reflection.
        Set(guiManager, "coinsLabelStyle", new GUIStyle { fontSize = 30 });
        camera.AddComponent<CameraFollow>().guiManager = guiManager;

        // The floor is 400 wide and centred 50 past the start, so it spans startX - 150 to startX
        // + 250, with its top at floorY. Level 4 gets x 250 to 650, which covers its exit at 470.
        Box(Make("Floor", startX + 50, floorY - 0.5f, 0), 400, 1, 60);

        GameObject player = Make("Player", startX, y, 0, null, "Player");
        PlayerMove move = player.AddComponent<PlayerMove>();
        Box(player, 1, 1, 1);
        move.animator = player.AddComponent<Animator>();
        move.jumpSound = Resources.Load<AudioClip>("jump");
        move.landSound = Resources.Load<AudioClip>("land");
        move.groundedFX = Inactive(Make("GroundedFX", 0, 0, 0));
        // Only level 6 plays as a sidescroller.
        move.sidescroller = n == 6;
        move.secondJumpForce = new Vector3(0, 15, 0);
        move.thirdJumpForce = new Vector3(0, 17, 0);
        // LookTarget is a child one unit above the player.
        Make("LookTarget", startX, y + 1, 0, player.transform);
        move.floorChecks = Make("FloorChecks", startX, y, 0, player.transform).transform;
        Make("Check0", startX, y, 0, move.floorChecks);
        // Check0 sits at the centre and Check1 to Check4 take the four corners at ±0.4 in x and z:
        // i = 1 gives (-0.4, +0.4), 2 gives (-0.4, -0.4), 3 gives (+0.4, +0.4) and 4 gives (+0.4,
        // -0.4).
        for (int i = 1; i <= 4; i++) Make("Check" + i, startX + (i < 3 ? -0.4f : 0.4f), y, i % 2 == 0 ? -0.4f : 0.4f, move.floorChecks);
        // The missile template is inactive; Throwing.Spawn makes the live copies from it.
        player.AddComponent<Throwing>().missilePrefab = Inactive(Make("Missile", 0, 0, 0));
        player.AddComponent<Health>();

        GameObject level = Make("Level", 0, 0, 0);
        IveLevel iveLevel = level.AddComponent<IveLevel>();
        // The list is created empty here so that level 1 can add to it.
        iveLevel.hazards = new List<Transform>();
        Make("VirtualJoysticks", 0, 0, 0).AddComponent<VirtualJoysticks>();

        // The exit trigger sits one unit above standing height at the layout's exit x, under
        // Level. The two out-path points follow 3 and 6 units beyond it, and the door sound 7
        // units beyond.
        GameObject exit = Make("LevelExit", exitX, y + 1, 0, level.transform);
        TriggerParent exitTrigger = exit.AddComponent<TriggerParent>();
        Box(exit, 2, 3, 8, true);
        Transform outPath = Make("LevelOutPath", 0, 0, 0).transform;
        Make("Out1", exitX + 3, y, 0, outPath);
        Make("Out2", exitX + 6, y, 0, outPath);
        Sound(Make("doorout", exitX + 7, y, 0), "doorOpen");

        // Scenes 2 and 3 walk in through a door along z, the others along x.
        Transform inPath = Make("LevelInPath", 0, 0, 0).transform;
        for (int i = 0; i < 4; i++)
        {
            // In levels 2 and 3 the points lie at x 0 with z -9, -6, -3 and 0; elsewhere they lie
            // on z 0 at startX, +3, +6 and +9.
            if (n == 2 || n == 3) Make("In" + i, 0, y, -9 + i * 3, inPath);
            else Make("In" + i, startX + i * 3, y, 0, inPath);
        }

        // Each level except 2 and 8 gets three coins at 14, 16 and 18 units past the start; their
        // trigger boxes let Coin react when the player touches them.
        if (n != 2 && n != 8)
            for (int i = 0; i < 3; i++)
            {
                GameObject coin = Make("Coin", startX + 14 + i * 2, y, 0, null, "Coin");
                coin.AddComponent<Coin>();
                Box(coin, 1, 1, 1, true);
            }

        switch (n)
        {
            case 1:
                iveLevel.storyParts = new List<string> {
                    "Welcome to the BEL lab. I am your guide robot.",
                    "Move with the stick, jump with the button. Jump again as you land to jump higher.",
                    "Collect the coins and reach the exit door." };
                // The turret's beam hangs under a Hazard child, and that hazard's transform is the
                // one added to the level's hazard list.
                GameObject turret = Make("Turret", 15, 0, 6, level.transform);
                turret.AddComponent<WSP_HRezBeamTurret>();
                GameObject hazard = Make("Hazard", 15, 1, 6, turret.transform);
                GameObject beam = Make("Beam", 15, 1, 6, hazard.transform);
                beam.AddComponent<MeshRenderer>().enabled = false;
                turret.GetComponent<WSP_HRezBeamTurret>().LaserWeapon = beam.AddComponent<WSP_LaserBeam>();
                iveLevel.hazards.Add(hazard.transform);
                iveLevel.hazards.Add(null);
                GameObject robot = Make("Robot", 22, 0.5f, 0, null, "Enemy");
                robot.layer = LayerMask.NameToLayer("Enemy");
                robot.AddComponent<EnemyAI>();
                // The chained assignment sets maxHealth to 3 and then currentHealth to the same 3.
                robot.AddComponent<Health>().currentHealth = robot.GetComponent<Health>().maxHealth = 3;
                Box(robot, 1, 1, 1);
                GameObject button = Make("Abutton", 28, 0.25f, -6, level.transform);
                // This trigger passes 2 to its parent, where the door trigger in level 3 passes 1.
                button.AddComponent<TriggerParent>().valueForParent = 2;
                Box(button, 1.5f, 0.5f, 1.5f, true);
                Sound(button, "button");
                // The ramp's box sits one unit below floor height.
                GameObject ramp = Make("Aramp", 32, -1, -6, level.transform);
                Box(ramp, 3, 1, 4);
                Sound(ramp, "ramp");
                GameObject belt = Make("Conveyor", 34, 0, 4);
                belt.AddComponent<MeshRenderer>();
                belt.AddComponent<UVAnimator>();
                break;
            case 2:
                // The inner Make builds the DoorFrame first, and it becomes the parent of the
                // DoorIn-tagged doorin object.
                Sound(Make("doorin", 0, 1, -1, Make("DoorFrame", 0, 1, -1).transform, "DoorIn"), "doorOpen");
                GameObject infobot = Make("infobot", 4, -0.78f, 9);
                infobot.AddComponent<Animation>();
                Sound(infobot, "robotTalk");
                iveLevel.emoRobot = infobot;
                break;
            case 3:
                Sound(Make("doorin1", 0, 1, -1, Make("DoorFrame", 0, 1, -1).transform, "DoorIn"), "doorSlide");
                TriggerParent doorOpen = Make("Door_Open", 10, 1, 0, level.transform).AddComponent<TriggerParent>();
                doorOpen.valueForParent = 1;
                Box(doorOpen.gameObject, 2, 2, 4, true);
                Sound(Make("Door_1_L", 11.5f, 1, 3), "doorOpen");
                Make("Door_1_R", 12.5f, 1, 3);
                // DOTween alone drives the kinematic platform. It moves x to 28 over 4 seconds at
                // even speed, and -1 loops with Yoyo keep it going back and forth between 20 and
                // 28 for ever.
                GameObject platform = Make("Platform", 20, 0.5f, -6, null, "MovingPlatform");
                platform.AddComponent<Rigidbody>().isKinematic = true;
                Box(platform, 4, 1, 4);
                platform.transform.DOMoveX(28, 4).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                GameObject portal = Make("Portal", 36, 1.5f, 0);
                portal.AddComponent<SpherePortal>();
                Box(portal, 3, 3, 3, true);
                Make("PortalCenter", 36, 2, 0, portal.transform);
                // The sphere is named PortalSphere because Throwing.PickUp finds it by that name;
                // its non-kinematic Rigidbody lets it fall and be thrown.
                GameObject sphere = Make("PortalSphere", 33, y, 0);
                sphere.AddComponent<Rigidbody>();
                Box(sphere, 1, 1, 1);
                break;
            case 4:
                // Level 4 starts at x 400, so the two DoorIn doors stand on either side of the
                // start.
                Make("LeftDoor1", 399, 1, 2, null, "DoorIn");
                Sound(Make("RightDoor1", 401, 1, 2, null, "DoorIn"), "doorOpen");
                Box(Make("RocketStart", 440, 1, 0, level.transform), 2, 3, 8, true).gameObject.AddComponent<TriggerParent>();
                GameObject rocket = Make("Rocket", 455.3f, 8.35f, 3);
                // The rocket's sound starts silent, and its fire child starts inactive.
                Sound(rocket, "rocket").volume = 0;
                Sound(Inactive(Make("RocketFire", 455.3f, 7, 3, rocket.transform)), "fire");
                break;
            case 5:
                Boss(level, player, guiManager, exitTrigger, floorY);
                break;
            case 8:
                Survival survival = level.AddComponent<Survival>();
                // Spawn group A holds points at x 15, 18 and 21 on z 0; group B holds points at x
                // 15 and 19 on z -6.
                Transform groupA = Make("SpawnA", 15, y, 0).transform, groupB = Make("SpawnB", 15, y, -6).transform;
                for (int i = 0; i < 3; i++) Make("A" + i, 15 + i * 3, y, 0, groupA);
                for (int i = 0; i < 2; i++) Make("B" + i, 15 + i * 4, y, -6, groupB);
                Set(survival, "spawnPositions", new[] { groupA, groupB });
                // The enemy templates are inactive objects: a Crawler with 2 health and a Walker
                // with 3.
                Set(survival, "enemyPrefabs", new[] { Enemy("Crawler", 2), Enemy("Walker", 3) });
                Set(survival, "counterStyle", new GUIStyle { fontSize = 35 });
                Set(survival, "gameGUI", gameGUI);
                break;
        }
    }

    private static GameObject Enemy(string name, int health)
    {
        // Like the prefabs, each enemy template is inactive, tagged Enemy and on the Enemy layer.
        GameObject enemy = Inactive(Make(name, 0, 0, 0, null, "Enemy"));
        enemy.layer = LayerMask.NameToLayer("Enemy");
        enemy.AddComponent<EnemyAI>();
        Health h = enemy.AddComponent<Health>();
        h.currentHealth = h.maxHealth = health;
        Box(enemy, 1, 1, 1);
        return enemy;
    }

    private static void Boss(GameObject level, GameObject player, GUIManager gui, TriggerParent exitTrigger, float floorY)
    {
        // The boss stands at x 575, turned to yaw 270. Its 4-unit trigger box is raised by a
        // centre of 2, so it spans floorY + 0.1 to floorY + 4.1 instead of sinking halfway below
        // the boss.
        GameObject boss = Make("TRex", 575, floorY + 0.1f, 10, null, "Enemy");
        boss.layer = LayerMask.NameToLayer("Enemy");
        boss.transform.rotation = Quaternion.Euler(0, 270, 0);
        TRexBot bot = boss.AddComponent<TRexBot>();
        Box(boss, 4, 4, 4, true).center = new Vector3(0, 2, 0);
        bot.health = boss.AddComponent<Health>();
        bot.health.currentHealth = bot.health.maxHealth = 20;
        boss.AddComponent<DealDamage>();
        bot._animation = boss.AddComponent<Animation>();
        bot.sounds = new[] { Resources.Load<AudioClip>("trexStep"), Resources.Load<AudioClip>("trexRoar") };
        bot.vulcanSound = new AudioClip[7];
        // Clips vulcan0 to vulcan6 fill the seven slots.
        for (int i = 0; i < 7; i++) bot.vulcanSound[i] = Resources.Load<AudioClip>("vulcan" + i);
        bot.fireSpry = Inactive(Make("FireSpray", 575, floorY + 3, 8, boss.transform)).transform;
        bot.vulcanMuzzle = Make("VulcanMuzzle", 576, floorY + 4.5f, 13, boss.transform).transform;
        bot.leftPfx = Make("LeftPfx", 576, floorY + 4.5f, 13, boss.transform).AddComponent<ParticleSystem>();
        bot.rightPfx = Make("RightPfx", 574, floorY + 4.5f, 13, boss.transform).AddComponent<ParticleSystem>();
        GameObject bullet = Inactive(Make("VulcanBullet", 0, 0, 0));
        bullet.AddComponent<TriggerParent>();
        Box(bullet, 0.3f, 0.3f, 0.3f, true);
        bot.vulcanProjectile = bullet.transform;
        bot.vulcanImpact = Inactive(Make("VulcanImpact", 0, 0, 0)).transform;
        // BossStart is a trigger at x 545 and a child of the boss, one unit in front of the boss
        // wall at 544.
        GameObject start = Make("BossStart", 545, floorY + 1.5f, 0, boss.transform);
        start.AddComponent<TriggerParent>();
        Box(start, 2, 3, 8, true);

        bot.tPlayer = player.transform;
        bot.gui = gui;
        bot.tBarrier = Make("Barrier", 583, floorY + 2, 0).transform;
        Sound(bot.tBarrier.gameObject, "barrier");
        bot.tLevelExit = exitTrigger.transform;
        // In this level the exit's collider is made solid and its TriggerParent disabled, and the
        // boss holds both the exit and its trigger.
        exitTrigger.GetComponent<Collider>().isTrigger = false;
        exitTrigger.enabled = false;
        bot.LevelExitTrigger = exitTrigger;
        BoxCollider bossWall = Box(Make("BossWall", 544, floorY + 3, 0), 1, 6, 10);
        // The boss wall's collider starts disabled, and the boss is given its transform.
        bossWall.enabled = false;
        bot.tBossWall = bossWall.transform;

        // The wood box wall starts inactive and holds two boxes tagged Trigger, at z -2 and 2. One
        // has a cube mesh and the default explosion; the other has a plain box and the PIECES
        // explosion, spawning two inactive pieces.
        GameObject boxes = Inactive(Make("WoodBoxesWall", 566, floorY + 0.5f, 0));
        bot.tWoodBoxesWall = boxes.transform;
        Mesh cube = Cube();
        GameObject meshBox = Make("WoodBox", 566, floorY + 0.5f, -2, boxes.transform, "Trigger");
        meshBox.AddComponent<MeshFilter>().mesh = cube;
        meshBox.AddComponent<MeshRenderer>();
        meshBox.AddComponent<BoxCollider>();
        Sound(meshBox, "woodBreak");
        meshBox.AddComponent<SplitMeshIntoTriangles>().explosionMaterial = new Material { name = "wood" };
        GameObject piecesBox = Make("WoodBox", 566, floorY + 0.5f, 2, boxes.transform, "Trigger");
        Box(piecesBox, 1, 1, 1);
        piecesBox.AddComponent<MeshRenderer>();
        Sound(piecesBox, "woodBreak");
        SplitMeshIntoTriangles pieces = piecesBox.AddComponent<SplitMeshIntoTriangles>();
        pieces.explosionType = SplitMeshIntoTriangles.ExplosionTypes.PIECES;
        pieces.spawnPieces = new[] { Inactive(Make("Plank", 0, 0, 0)), Inactive(Make("Board", 0, 0, 0)) };
    }

    /// <summary>A unit cube: 8 corners, 12 triangles.</summary>
    private static Mesh Cube()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[8];
        for (int i = 0; i < 8; i++) mesh.vertices[i] = new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f);
        mesh.normals = Array.ConvertAll(mesh.vertices, v => v.normalized);
        mesh.uv = Array.ConvertAll(mesh.vertices, v => new Vector2(v.x + 0.5f, v.y + 0.5f));
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        return mesh;
    }
}
