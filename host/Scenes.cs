// The host program doing Unity's part: the game's seven scenes, as the editor would have made them.
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using static Make;

/// <summary>
/// Builds each scene in code when the Engine asks for it, sharing the parts of one build through
/// static fields.
/// </summary>
public static class Scenes
{
    public static readonly string[] Names = { "Menu", "Opening", "Tutorial", "Temple Dungeon", "Death", "Temple Miniboss", "Temple Finalboss" };

    public static void Register()
    {
        // The actions are paired with Names by position; the loop runs over Names, so a name
        // without a matching action throws.
        Action[] builds = { Menu, Opening, Tutorial, Dungeon, Death, Miniboss, Finalboss };
        for (int i = 0; i < Names.Length; i++) Engine.RegisterScene(Names[i], builds[i]);
    }

    /// <summary>
    /// cam, canvas, walls, grid, corridor, hero and camPos are set by Basics and Level during one
    /// build and read by later helpers such as Hero, Bar and Door; each build overwrites them.
    /// </summary>
    static Camera cam;
    static Transform canvas, walls;
    static Tilemap grid, corridor;
    static GameObject hero, camPos;

    // Menu: main menu with options
    static void Menu()
    {
        // Basics only: the menu has no player, HUD or LevelInfo.
        Basics(0, 0);
        var c = Go("Canvas");
        var nav = c.AddComponent<MenuNav>();
        Txt("Title", c.transform, "Fallen Templar", 0, 200);
        var main = Ui("Main Menu", c.transform, -228, 0, 300, 200);
        var opts = Options(c.transform);
        Btn("Start Button", main.transform, 0, 18, nav.buttonClick, nav.startGame);
        // Built but left inactive, so Ui skips it and "click Tutorial Button" reports no button;
        // the Options button takes its place at y -12.
        Btn("Tutorial Button", main.transform, 0, -12, nav.buttonClick, nav.startTutorial).gameObject.Inactive();
        // The Options menu is built inactive, and this button switches to it while hiding the main
        // panel; Back does the reverse.
        Btn("Options", main.transform, 0, -12, nav.buttonClick, Show(opts, main));
        Btn("Quit Button", main.transform, 0, -42, nav.buttonClick, nav.quitGame);
        Btn("Back", opts.transform, 0, -120, nav.buttonClick, Show(main, opts));
    }

    // Opening: the typed-out opening words
    static void Opening()
    {
        Basics(0, 0);
        var t = Txt("Opening Text", Go("Canvas").transform);
        t.color = Color.white;
        var o = t.gameObject.AddComponent<Opening>();
        o.newTextTime = 1.5f;
        o.letterSpeed = 30;
    }

    // Death: fade in, respawn, main menu, quit
    static void Death()
    {
        Basics(0, 0);
        var c = Go("Canvas");
        var r = c.AddComponent<RespawnNav>();
        Txt("Title", c.transform, "You have fallen", 0, 150);
        Btn("Respawn", c.transform, 0, 30, r.buttonClick, r.respawnGame);
        Btn("Main Menu", c.transform, 0, -10, r.buttonClick, r.mainMenu);
        Btn("Quit", c.transform, 0, -50, r.buttonClick, r.quitGame);
        // A full-screen black image, made last among the canvas children.
        Img("Panel", c.transform, 0, 0, 1920, 1080).color = Color.black;
    }

    // Tutorial: start room, guard room 1, barrel room 2, the wall to teleport through, room 3 (dead end), room 4 with the exit
    static void Tutorial()
    {
        // talks and tutorial are both true, so this scene gets a TextManager and TextBox, the
        // tutorial variants of the player components, and a hidden force bar, weapon UI and
        // ability icons.
        var tm = Level<TutorialManager>(0, 0, true, true);
        // Every opening is at y -1 to 1, and corridor ends meet the ring gaps: the start room's
        // east gap is x 5, the corridor floors x 6 to 7, and Room 1's west gap is x 8.
        Ring(walls, grid, Kit.floor, -5, -3, 5, 3, "E-1,1", "W-1,1");
        Hall(walls, corridor, Kit.floor, 6, -1, 8, 1);
        Ring(walls, grid, Kit.floor, 9, -7, 27, 3, "W-1,1", "E-1,1");
        // A free-standing wall inside Room 1, one cell high at y -3 and running from x 12 to 23.
        Wall(walls, 12, -3, 24, -2);
        // A one-cell corridor at x 28, between Room 1's east gap at x 27 and Room 2's west gap at
        // x 29.
        Hall(walls, corridor, Kit.floor, 28, -1, 29, 1);
        Ring(walls, grid, Kit.floor, 30, -4, 40, 4, "W-1,1");
        // Room 2 has no east opening, so this corridor's west end at x 41 meets a solid wall at x
        // 40; its east end reaches Room 3's west gap at x 72.
        Hall(walls, corridor, Kit.floor, 41, -1, 72, 1);
        Ring(walls, grid, Kit.floor, 73, -4, 83, 4, "W-1,1");
        // The west corridor, x -11 to -7, joins the start room's west gap at x -6 to Room 4's east
        // gap at x -12.
        Hall(walls, corridor, Kit.floor, -11, -1, -6, 1);
        Ring(walls, grid, Kit.floor, -20, -4, -12, 4, "E-1,1");
        // The same cell as exitPos below.
        grid.SetTile(new Vector3Int(-18, 2, 0), Kit.exit);
        // Each door covers the gap cells of one opening, for example Door 0 is centred at (8.5, 0)
        // with a 1 by 2 box; all start closed, with their colliders enabled.
        var doors = new List<GameObject> { Door("Door 0", 8, -1, 9, 1), Door("Door 1", 27, -1, 28, 1), Door("Door 2", 29, -1, 30, 1),
            Door("Door 3", 72, -1, 73, 1), Door("Door 4", -6, -1, -5, 1) };
        // No doors are passed to Room here, so the BattleGround door lists stay empty and the
        // doors reach the manager through tm.doors.
        var rooms = new List<GameObject> { Room("Room 0", -5, -3, 5, 3, false), Room("Room 1", 9, -7, 27, 3, true),
            Room("Room 2", 30, -4, 40, 4, true), Room("Room 3", 73, -4, 83, 4, true), Room("Room 4", -20, -4, -12, 4, false) };
        var mini1 = rooms[1].transform.Find("Minimap").GetComponent<Tilemap>();
        // Clears the minimap cells under the inner wall, the same row and x range as the Wall
        // above.
        for (int x = 12; x < 24; x++) mini1.SetTile(new Vector3Int(x, -3, 0), null);
        // Only the fight rooms 1 to 3 have a BattleGround; Find would return null for rooms 0 and
        // 4.
        Transform fight1 = rooms[1].transform.Find("BattleGround"), fight2 = rooms[2].transform.Find("BattleGround"), fight3 = rooms[3].transform.Find("BattleGround");
        var enemies = new List<GameObject> { Foe<Trooper>("Trooper 0", fight1, 18, -5.5f) };
        // Each row holds a start x and y followed by a target x and y: enemy 1 starts at (39, 2)
        // with targetPos (36.5, 1).
        float[][] walkIn = { new[] { 39f, 2f, 36.5f, 1f }, new[] { 39f, -0.5f, 37f, -0.5f }, new[] { 39f, -3f, 36.5f, -2f } };
        for (int i = 0; i < 3; i++)
        {
            var e = Foe<TutorialEnemy>("TutorialEnemy " + (i + 1), fight2, walkIn[i][0], walkIn[i][1]);
            e.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            e.GetComponent<TutorialEnemy>().Set("targetPos", new Vector2(walkIn[i][2], walkIn[i][3]));
            enemies.Add(e);
        }
        enemies.Add(Foe<Trooper>("Trooper 4", fight3, 79.5f, 1));
        enemies.Add(Foe<Trooper>("Trooper 5", fight3, 80, 0));
        enemies.Add(Foe<Trooper>("Trooper 6", fight3, 79.5f, -1));
        // The barrels hang under the room itself, not under its BattleGround.
        var barrels = new List<GameObject> { Prop<Barrel>("Barrel 0", rooms[2].transform, 31.5f, 2.5f).gameObject,
            Prop<Barrel>("Barrel 1", rooms[2].transform, 32.5f, -2.5f).gameObject, Prop<Barrel>("Barrel 2", rooms[2].transform, 31, -2.5f).gameObject };
        // Set returns the ExplBarrel, so the chain can go on to .gameObject; the barrel is made
        // invincible and frozen in place.
        var expl = Prop<ExplBarrel>("ExplBarrel", rooms[2].transform, 38, 3, SoundManager.Sound.explosion, true).Set("invincible", true).gameObject;
        expl.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        tm.cameraPos = camPos;
        tm.player = hero;
        tm.forceBarUI = canvas.Find("ForceBar").gameObject;
        tm.doors = doors;
        tm.enemies = enemies;
        tm.barrels = barrels;
        tm.rooms = rooms;
        tm.explosiveBarrel = expl;
        // Placed in world coordinates with no parent, and all start inactive.
        tm.unknowns = new List<GameObject> { Vis("Unknown 0", null, 0, 2).Inactive(), Vis("Unknown 1", null, 18, -5).Inactive(),
            Vis("Unknown 2", null, 44, 0).Inactive(), Vis("Unknown 3", null, -8.5f, 0).Inactive() };
        tm.exitPos = new Vector3(-18, 2, 0);
    }

    // Dungeon: start room, room 1 (troopers and objects), room 2 (elites, the exit stairs)
    static void Dungeon()
    {
        // Neither talk nor tutorial parts; the camera and hero start at the origin.
        Level<LevelInfo>(0, 0, false, false);
        // The start room spans x -5 to 4, Room 1 x 10 to 21 and Room 2 x 27 to 36, joined by
        // corridors at x 6 to 8 and x 23 to 25 through gaps at y -1 to 1.
        Ring(walls, grid, Kit.floor, -5, -4, 5, 4, "E-1,1");
        Hall(walls, corridor, Kit.floor, 6, -1, 9, 1);
        Ring(walls, grid, Kit.floor, 10, -5, 22, 5, "W-1,1", "E-1,1");
        Hall(walls, corridor, Kit.floor, 23, -1, 26, 1);
        Ring(walls, grid, Kit.floor, 27, -4, 37, 4, "W-1,1");
        grid.SetTile(new Vector3Int(35, 2, 0), Kit.exit);
        Room("Start Room", -5, -4, 5, 4, false);
        // These doors start open, with their colliders disabled, and are handed to that room's
        // BattleGround as its door list.
        var f1 = Room("Room 1", 10, -5, 22, 5, true, Door("Door 1W", 9, -1, 10, 1, true), Door("Door 1E", 22, -1, 23, 1, true)).transform.Find("BattleGround");
        var f2 = Room("Room 2", 27, -4, 37, 4, true, Door("Door 2W", 26, -1, 27, 1, true)).transform.Find("BattleGround");
        Foe<Trooper>("Trooper", f1, 18, 3);
        Foe<AHPTrooper>("AHPTrooper", f1, 19.5f, -3);
        Foe<BatonTrooper>("BatonTrooper", f1, 16, 2.5f);
        Foe<BurstTrooper>("BurstTrooper", f1, 20, 0.5f);
        Foe<ShotgunTrooper>("ShotgunTrooper", f1, 17, -2.5f);
        Prop<Barrel>("Barrel", f1, 13, 3);
        Prop<Crate>("Crate", f1, 13, -3, SoundManager.Sound.defaultBreak2);
        Prop<Case>("Case", f1, 14.5f, 3.5f, SoundManager.Sound.smallBreak);
        Prop<Roomba>("Roomba", f1, 16, -4.2f, SoundManager.Sound.metalBreak, true);
        Prop<ExplBarrel>("ExplBarrel", f1, 14.5f, -2, SoundManager.Sound.explosion, true);
        // two: true gives this enemy the two children FireObject and FireObject 2.
        Foe<DualieTrooper>("DualieTrooper", f2, 33, 2, two: true);
        Foe<StaffTrooper>("StaffTrooper", f2, 33, -2);
        Prop<Barrel>("Barrel", f2, 30, 2.5f);
        Prop<ExplBarrel>("ExplBarrel", f2, 30, -2.5f, SoundManager.Sound.explosion, true);
    }

    // Miniboss: the boss room, its door north to a corridor and the exit room
    static void Miniboss() => Boss(false);

    // Finalboss: the same rooms with two bosses, the upgrade and the closing words
    static void Finalboss() => Boss(true);

    // Miniboss and Finalboss
    static void Boss(bool final)
    {
        // The hero and camera start at (0, -4); only the final floor talks, so only it gets a
        // TextManager and TextBox.
        var info = Level<LevelInfo>(0, -4, final, false);
        info.floor = final ? 4 : 2;
        info.onMinibossFloor = !final;
        info.onFinalbossFloor = final;
        // The boss room's north gap at y 8 leads into a vertical corridor, y 9 to 12, which meets
        // the exit room's south gap at y 13.
        Ring(walls, grid, Kit.floor, -8, -6, 8, 8, "N-1,1");
        Hall(walls, corridor, Kit.floor, -1, 9, 1, 13, true);
        Ring(walls, grid, Kit.floor, -4, 14, 4, 20, "S-1,1");
        // The same cell as exitPos below.
        grid.SetTile(new Vector3Int(0, 18, 0), Kit.exit);
        var room = Room("Boss Room", -8, -6, 8, 8, false);
        // Holds the stairs sprite and starts inactive.
        var exitRoom = Go("Exit Room");
        Vis("Stairs", exitRoom.transform, 0.5f, 18.5f);
        exitRoom.Inactive();
        var m = final ? Go("BossManager").AddComponent<FinalbossManager>() : Go("BossManager").AddComponent<MinibossManager>();
        m.bossRoom = room;
        // A closed door over the boss room's north gap, x -1 to 1.
        m.door = Door("Boss Door", -1, 8, 1, 9);
        // Placed in the corridor at (0, 11) and inactive.
        m.unknown = Vis("Unknown", null, 0, 11).Inactive();
        m.player = hero;
        m.exitRoom = exitRoom;
        m.exitPos = new Vector3(0, 18, 0);
        // The boss stands alone at (0, 4), or at (-3, 4) in the final version with the second boss
        // at (3, 4).
        m.boss = Rifle<RifleBoss>("RifleBoss", final ? -3 : 0);
        // A full slider with maximum 50 at y 480; the second boss gets maximum 75 at y 440.
        m.bossHealth = Bar("Boss Health", 480, 50);
        m.cameraTarget = camPos;
        // The FireObject child that Foe made for the boss.
        m.bossWeapon = m.boss.transform.Find("FireObject").gameObject;
        m.upgrade = final ? Kit.upgrade : null;
        m.upgradeEffectPrefab = Kit.upgradeEffect;
        m.playerWhite = Vis("PlayerWhite", hero.transform).Inactive();
        if (m is FinalbossManager f)
        {
            f.boss2 = Rifle<RifleBoss2>("RifleBoss2", 3);
            f.bossHealth2 = Bar("Boss Health 2", 440, 75);
            f.bossWeapon2 = f.boss2.transform.Find("FireObject").gameObject;
        }
    }

    static void Basics(float x, float y)
    {
        // Loaded first because every later step uses these assets, and each build makes them
        // afresh.
        Kit.Load();
        var sm = Go("SoundManager").AddComponent<SoundManager>();
        // One clip for each Sound and Music value, named after that value; music clips last 60
        // seconds and all individual volumes are 1.
        sm.soundArray = Enum.GetValues<SoundManager.Sound>().Select(s => new SoundManager.SoundAudioClip { sound = s, clip = Clip(s.ToString()), indVolume = 1 }).ToArray();
        sm.musicArray = Enum.GetValues<SoundManager.Music>().Select(s => new SoundManager.MusicAudioClip { music = s, clip = Clip(s.ToString(), 60), indVolume = 1 }).ToArray();
        sm.volume = 1;
        Go("Cursor").AddComponent<CursorScript>().Set("cursorTexture", Tex("cursor"));
        var c = Go("Main Camera", null, x, y, "MainCamera");
        // Go placed the camera at z 0; it is then moved to z -10, behind the 2D scene.
        c.transform.position = new Vector3(x, y, -10);
        cam = c.AddComponent<Camera>();
    }

    /// <summary>
    /// The order matters: Hud before Hero, which needs WeaponUI; Hero before CameraTarget; and the
    /// TextBox exists only when talks is set, which is also the only case in which the TextManager
    /// looks for it.
    /// </summary>
    static T Level<T>(float x, float y, bool talks, bool tutorial) where T : LevelInfo
    {
        Basics(x, y);
        // The int literals are converted to each field's primitive type by Set.
        Go("PlayerStats").AddComponent<PlayerStats>().Set("maxLevels", 5).Set("baseEssenceCost", 20).Set("baseSpeed", 300)
            .Set("baseHealth", 6).Set("baseForce", 150);
        Go("Debugger").AddComponent<DebugStuff.Debugger>();
        var info = Go("LevelInfo", null, 0, 0, "LevelInfo").AddComponent<T>();
        info.font = Kit.font;
        info.floorTile = Kit.floor;
        info.wallTile = Kit.wall;
        info.minimapTile = Kit.minimap;
        info.exitMinimapTile = Kit.exitMinimap;
        info.exitTile = Kit.exit;
        info.enemyPrefabs = new GameObject[0];
        info.barrelPrefabs = new GameObject[0];
        info.currWeapon = Kit.pistol;
        info.spawnEffectPrefab = Kit.spawn;
        info.dodgeEffectPrefab = Kit.dodge;
        info.barrelSpawnFactor = 0.3f;
        info.explBarrelSpawnFactor = 0.1f;
        info.enemySpawnFactor = 0.5f;
        info.enemySpread = 0.5f;
        info.enemyFireRate = 1;
        info.bulletSpeed = 12;
        info.enemyBulletSpeed = 6;
        info.enemySight = 6;
        info.maxForceBar = 150;
        info.enemySpeed = 120;
        info.playerSpeed = 300;
        info.playerFireRate = 4;
        info.playerReloadSpeed = 1;
        info.maxRooms = 5;
        info.bossFloor = 4;
        Go("BulletPool").AddComponent<BulletPool>().pools = new List<BulletPool.Pool> {
            new BulletPool.Pool { tag = "Bullet", prefab = Kit.bullet, size = 30 },
            new BulletPool.Pool { tag = "EnemyBullet", prefab = Kit.enemyBullet, size = 30 },
            new BulletPool.Pool { tag = "EnemyShotgunBullet", prefab = Kit.shotgunBullet, size = 30 } };
        Go("Pathfinding").AddComponent<Pathfinding>();
        var vcam = Go("Virtual Camera", null, x, y);
        vcam.AddComponent<CinemachineVirtualCamera>();
        vcam.AddComponent<CinemachineBasicMultiChannelPerlin>();
        vcam.AddComponent<ScreenShake>();
        // Floor and Walls are both tilemaps under Grid, with Corridor under Walls, so Hall also
        // fills Walls; the separate root object Walls at 744 holds the wall colliders.
        grid = Map("Floor", Go("Grid").transform);
        corridor = Map("Corridor", Map("Walls", grid.transform.parent).transform);
        corridor.tag = "Corridor";
        walls = Go("Walls").transform;
        canvas = Hud(talks, tutorial);
        // Hero comes after Hud, because it reads WeaponUI from canvas.
        hero = Hero(x, y, tutorial);
        camPos = Go("CameraPos", null, x, y);
        var ct = camPos.AddComponent<CameraTarget>();
        ct.cam = cam;
        ct.player = hero.transform;
        ct.threshold = 2;
        if (talks)
        {
            var tm = Go("TextManager").AddComponent<TextManager>();
            tm.newTextTime = 1.5f;
            tm.letterSpeed = 40;
            tm.textBox = canvas.Find("TextBox").gameObject;
        }
        return info;
    }

    static GameObject Hero(float x, float y, bool tutorial)
    {
        var h = Vis("hero1", null, x, y, "Player");
        var rb = Body(h);
        Circle(h, 0.3f);
        // The tutorial hero gets the tutorial variants of the controller, abilities and shooting.
        var pc = tutorial ? h.AddComponent<TutorialController>() : h.AddComponent<PlayerController>();
        pc.player = rb;
        pc.cam = cam;
        var ab = tutorial ? h.AddComponent<TutorialAbilities>() : h.AddComponent<Abilities>();
        ab.cam = cam;
        ab.forceStrength = 150;
        ab.Set("blinkEffectPrefab", Kit.blink).Set("echoEffectPrefab", Kit.echo).Set("reEchoEffectPrefab", Kit.reEcho)
            .Set("reverseBlinkEffectPrefab", Kit.reverseBlink).Set("shockwavePrefab", Kit.shockwave);
        var sh = tutorial ? h.AddComponent<TutorialShooting>() : h.AddComponent<Shooting>();
        sh.Set("weaponUIObject", canvas.Find("WeaponUI").gameObject);
        sh.maxAmmo = 12;
        // A copy of the pistol hangs under FireObject, 0.35 above the hero.
        Copy(Kit.pistol, Go("FireObject", h.transform, 0, 0.35f).transform);
        var bar = Go("Reload Bar", h.transform, 0, 0.7f);
        bar.AddComponent<SpriteRenderer>().sprite = Spr("reloadBar");
        Go("Bar", bar.transform).AddComponent<SpriteRenderer>().sprite = Spr("reloadFill");
        // The reload bar and its fill start hidden.
        bar.Inactive();
        return h;
    }

    static Transform Hud(bool talks, bool tutorial)
    {
        var c = Go("Canvas").transform;
        // The first child of the canvas: a full-screen black image with FadeScreen.
        var fade = Img("FadeScreen", c, 0, 0, 1920, 1080);
        fade.color = Color.black;
        fade.gameObject.AddComponent<FadeScreen>();
        var pause = Ui("PauseMenu", c, 0, 0, 400, 300);
        var nav = pause.AddComponent<MenuNav>();
        var menu = Ui("Menu", pause.transform);
        var opts = Options(pause.transform);
        Btn("Resume", menu.transform, 0, 60, nav.buttonClick, nav.resumeGame);
        Btn("Options", menu.transform, 0, 20, nav.buttonClick, Show(opts, menu));
        Btn("Restart", menu.transform, 0, -20, nav.buttonClick, nav.restartGame);
        Btn("Quit", menu.transform, 0, -60, nav.buttonClick, nav.quitToMenu);
        // Back calls switchBack here, not Show as in the main menu.
        Btn("Back", opts.transform, 0, -120, nav.buttonClick, nav.switchBack);
        pause.Inactive();
        var up = Ui("Achievements", c, 0, 0, 600, 400);
        // Both colours are stored as plain strings.
        var a = up.AddComponent<Achievements>().Set("upgradeColor", "green").Set("greyColor", "grey");
        Upgrade(up.transform, "Health Option", -200, a.onClickHealth, a.onHoverHealthUpgrade, a.onLeaveHealthUpgrade);
        Upgrade(up.transform, "Force Option", 0, a.onClickForce, a.onHoverForceUpgrade, a.onLeaveForceUpgrade);
        Upgrade(up.transform, "Speed Option", 200, a.onClickSpeed, a.onHoverSpeedUpgrade, a.onLeaveSpeedUpgrade);
        Txt("Ult Popup", up.transform, "Force level 5 unlocks the ultimate (X).", 0, -170);
        Txt("Essence", up.transform, "", 0, 170);
        var force = Ui("ForceBar", c, 0, -500, 300, 24);
        force.AddComponent<ForceBar>();
        Img("Fill", force.transform, 0, 0, 300, 24);
        Img("Bar", force.transform, 0, 0, 300, 24);
        // The ult cost indicator starts hidden, and the tutorial also hides the whole force bar.
        Img("Ult Cost Indicator", force.transform, 0, 0, 4, 24).gameObject.Inactive();
        if (tutorial) force.Inactive();
        var hearts = Ui("HealthBar", c, -900, 500).AddComponent<HealthBar>();
        hearts.fullHeart = Kit.fullHeart;
        hearts.halfHeart = Kit.halfHeart;
        hearts.emptyHeart = Kit.emptyHeart;
        Txt("StatusBar", c, "", 850, 500).gameObject.AddComponent<StatusBar>();
        Txt("Timer", c, "", 850, 440).gameObject.AddComponent<Timer>();
        var weapon = Ui("WeaponUI", c, 850, -480, 200, 60);
        weapon.AddComponent<WeaponUI>();
        Txt("Ammo", weapon.transform, "", 60, 0);
        Img("Weapon", weapon.transform, 0, 0, 48, 48);
        if (tutorial) weapon.Inactive();
        var icons = Ui("Ability Icons", c, 0, -440, 400, 60);
        string[] names = { "Recall Ability", "Blink Ability", "Hold Ability", "Weapon Ability", "Ult Ability" };
        for (int i = 0; i < names.Length; i++)
        {
            // Icons sit at x -120, -60, 0, 60 and 120.
            var icon = Ui(names[i], icons.transform, -120 + 60 * i, 0, 48, 48);
            icon.AddComponent<Animator>();
            Img("Icon", icon.transform, 0, 0, 48, 48);
            Img("CooldownFill", icon.transform, 0, 0, 48, 48).gameObject.Inactive();
            Txt("Cooldown", icon.transform).gameObject.Inactive();
            // The Ult icon always starts inactive; in the tutorial every icon does.
            if (i == 4 || tutorial) icon.Inactive();
        }
        if (talks)
        {
            var box = Img("TextBox", c, 0, -350, 1200, 150).gameObject;
            Txt("Text", box.transform);
            box.Inactive();
        }
        return c;
    }

    static void Upgrade(Transform parent, string name, float x, UnityAction buy, UnityAction hover, UnityAction leave)
    {
        // Hover and leave are wired through PointerEvents, which Commands.Hover invokes; the Buy
        // button's path is "Achievements/Health Option/Buy Button".
        var o = Ui(name, parent, x, 0, 180, 300);
        var pointer = o.AddComponent<PointerEvents>();
        pointer.enter.AddListener(hover);
        pointer.exit.AddListener(leave);
        Txt("Level", o.transform, "", 0, 120);
        Txt("Description", o.transform, "", 0, 40);
        var b = Btn("Buy Button", o.transform, 25, -120, buy);
        Txt("Cost", b.transform, "", -30, 0);
        Txt("Icon", b.transform, "+", 30, 0);
    }

    static GameObject Options(Transform parent)
    {
        var go = Ui("Options Menu", parent, 0, 0, 400, 300);
        var om = go.AddComponent<OptionsMenu>();
        om.dropdown = Ui("Resolution", go.transform, 0, 90).AddComponent<Dropdown>();
        om.toggle = Ui("Fullscreen", go.transform, 0, 50).AddComponent<Toggle>();
        om.slider = Ui("Volume", go.transform, 0, 10).AddComponent<Slider>();
        // The initial values are set before any listener is attached.
        om.toggle.isOn = true;
        om.slider.value = 1;
        om.dropdown.captionText = Txt("Label", om.dropdown.transform);
        om.dropdown.onValueChanged.AddListener(om.setResolution);
        om.toggle.onValueChanged.AddListener(om.setFullScreen);
        om.slider.onValueChanged.AddListener(om.setVolume);
        for (int i = 1; i <= 3; i++)
        {
            // Cursor buttons sit at x -70, 0 and 70, with no click action until the CursorOption
            // listener below.
            var b = Btn("Cursor " + i, go.transform, -140 + 70 * i, -50);
            var co = b.gameObject.AddComponent<CursorOption>();
            co.cursorTexture = Tex("cursor" + i);
            b.onClick.AddListener(co.setCursor);
        }
        return go.Inactive();
    }

    static Slider Bar(string name, float y, float max)
    {
        // Uses the static canvas, so it has to run after Level has built the HUD.
        var s = Ui(name, canvas, 0, y, 600, 20).AddComponent<Slider>();
        s.maxValue = max;
        s.value = max;
        return s;
    }

    static GameObject Room(string name, int x0, int y0, int x1, int y1, bool fight, params GameObject[] doors)
    {
        var r = Go(name);
        // The minimap is filled with exactly the room's floor cells.
        Map("Minimap", r.transform, Kit.minimap, x0, y0, x1, y1);
        Go("Filter", r.transform, (x0 + x1) / 2f, (y0 + y1) / 2f).AddComponent<SpriteRenderer>().sprite = Spr("filter");
        if (fight)
        {
            var bg = Go("BattleGround", r.transform);
            bg.layer = 2;
            // The trigger is one cell smaller than the floor on every side and is offset to the
            // room centre, because BattleGround sits at the origin: Tutorial Room 1 (9 to 27, -7
            // to 3) gets a 16 by 8 box centred at (18, -2).
            Box(bg, x1 - x0 - 2, y1 - y0 - 2, true).offset = new Vector2((x0 + x1) / 2f, (y0 + y1) / 2f);
            bg.AddComponent<BattleGround>().Set("doors", doors.ToList());
        }
        return r;
    }

    static GameObject Door(string name, float x0, float y0, float x1, float y1, bool open = false)
    {
        var d = Vis(name, walls, (x0 + x1) / 2, (y0 + y1) / 2, "Map");
        // Open doors are built with their collider disabled; every door is tagged Map and parented
        // to walls.
        Box(d, x1 - x0, y1 - y0).enabled = !open;
        d.AddComponent<Door>();
        return d;
    }

    static GameObject Foe<T>(string name, Transform parent, float x, float y, string tag = "Enemy", bool two = false) where T : Enemy
    {
        var e = Vis(name, parent, x, y, tag);
        Body(e);
        Circle(e, 0.35f);
        foreach (var f in two ? new[] { "FireObject", "FireObject 2" } : new[] { "FireObject" })
            Vis("Weapon", Go(f, e.transform, 0, 0.55f).transform);
        e.AddComponent<T>().Set("alertEffectPrefab", Kit.alert).Set("blasterEffectPrefab", Kit.blaster);
        return e;
    }

    static GameObject Rifle<T>(string name, float x) where T : RifleBoss
    {
        // Bosses always stand at y 4, tagged Boss.
        var b = Foe<T>(name, null, x, 4, "Boss");
        b.GetComponent<T>().Set("reloadTime", 1f).Set("maxSprays", 3).Set("sprayReloadTime", 0.5f).Set("sprayShootRate", 15f)
            .Set("sprayBullets", 20).Set("spinShootRate", 20f).Set("maxSpins", 2);
        return b;
    }

    static T Prop<T>(string name, Transform parent, float x, float y, SoundManager.Sound sound = SoundManager.Sound.defaultBreak, bool round = false)
        where T : global::Object
    {
        var o = Vis(name, parent, x, y, "Object");
        Body(o, 3);
        // Round props get a 0.35 circle, the rest a 0.7 by 0.7 box; every prop has a body with
        // drag 3.
        if (round) Circle(o, 0.35f); else Box(o, 0.7f, 0.7f);
        var p = o.AddComponent<T>();
        p.brokenPrefabs = Kit.debris;
        p.breakSounds = new[] { sound };
        if (p is Barrel) p.Set("box0", Spr("box0")).Set("box1", Spr("box1")).Set("box2", Spr("box2")).Set("box3", Spr("box3")).Set("box4", Spr("box4"));
        if (p is Crate) p.Set("crateBreak", Spr("crateBreak"));
        // Set returns the ExplBarrel, so sootPrefabs can be assigned at the end of the chain.
        if (p is ExplBarrel eb) eb.Set("explosionPrefab", Kit.explosion).sootPrefabs = Kit.soot;
        return p;
    }
}
