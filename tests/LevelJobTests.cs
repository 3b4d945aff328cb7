// Pause, dungeon fights and breakables, the boss floors, floor changes, death, the tutorial, sound, sense, god mode and the log console, played through the host's scenes.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts its own scene through Game.Play or Game.Load and then counts frames, so the
/// expected values depend on the frame counts used here.
/// </summary>
public class LevelJobTests
{
    /// <summary>
    /// Uses invariant formatting so fractions are written with a dot, such as "aim 0.5 3", on any
    /// machine culture.
    /// </summary>
    static string Aim(float x, float y) => string.Format(CultureInfo.InvariantCulture, "aim {0} {1}", x, y);
    static string Aim(GameObject g) => Aim(g.transform.position.x, g.transform.position.y);
    static AudioSource Music => GameObject.Find("Music").GetComponent<AudioSource>();
    /// <summary>
    /// A door counts as locked while its BoxCollider2D is enabled.
    /// </summary>
    static bool Locked(string door) => GameObject.Find(door).GetComponent<BoxCollider2D>().enabled;
    /// <summary>
    /// Reads the tutorial manager's phase field through Game.Get.
    /// </summary>
    static int Phase => Game.Get<int>(TutorialManager.TutInstance, "phase");
    static int HeroHealth => LevelInfo.Instance.getPlayerHealth();

    // click through the text that is shown or about to be
    static void Talk()
    {
        // Waits up to 120 frames for text to start, then clicks every two frames while it runs, up
        // to 40 times. With no text at all, it just waits.
        for (int i = 0; i < 120 && !TextManager.Instance.texting; i++) Game.Wait(1);
        for (int i = 0; i < 40 && TextManager.Instance.texting; i++) Game.Run("press Fire1", "wait 2");
        Game.Wait(2);
    }

    /// <summary>
    /// Holds the right mouse button on the object, moves the aim to the target, holds for 60
    /// frames, then releases.
    /// </summary>
    static void Drag(GameObject g, float x, float y) => Game.Run(Aim(g), "down Fire2", "wait 1", Aim(x, y), "wait 60", "up Fire2", "wait 2");

    /// <summary>
    /// Stops early once done returns true. It asserts nothing, so callers check the outcome
    /// themselves.
    /// </summary>
    static void WaitFor(System.Func<bool> done, int frames) { for (int i = 0; i < frames && !done(); i++) Game.Wait(1); }

    [Fact]
    public void PauseFreezesTheFloorAndItsMenuResumesShowsOptionsRestartsAndQuits()
    {
        Game.Play("Temple Dungeon");
        var trooper = GameObject.Find("Trooper");
        Game.Run("press P");
        // The position is taken after the pause key, so it must not change during the 30 paused
        // frames.
        Vector2 at = trooper.transform.position;
        Game.Wait(30);
        Assert.True(LevelInfo.Instance.getPaused());
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Music.isPlaying);
        Assert.Equal(at, (Vector2)trooper.transform.position);
        Assert.NotNull(Game.Ui<Button>("PauseMenu/Menu/Resume"));
        Game.Run("click Options");
        Assert.NotNull(Game.Ui<Slider>("PauseMenu/Options Menu/Volume"));
        Assert.Null(Game.Ui<Button>("Resume"));
        // Commands.Run returns "" when a command prints nothing, so a non-empty result here means
        // a command reported something.
        Assert.Equal("", Game.Run("click Back", "click Resume", "wait 30"));
        Assert.False(LevelInfo.Instance.getPaused());
        Assert.True(Music.isPlaying);
        Assert.Null(Game.Ui<Button>("Resume"));
        Assert.NotEqual(at, (Vector2)trooper.transform.position);
        // Moves the hero off the spawn point so that a restart putting it back at the origin is
        // visible.
        Game.Put(Game.Hero, 3, 2);
        Assert.Equal("", Game.Run("press Escape", "click Restart", "wait 2"));
        Assert.Equal("Temple Dungeon", Engine.ActiveScene);
        Assert.Equal(Vector2.zero, Game.HeroPos);
        // Waits 160 frames for the opening fade before pausing again.
        Assert.Equal("", Game.Run("wait 160", "press P", "click Quit", "wait 2"));
        Assert.Equal("Menu", Engine.ActiveScene);
        Assert.False(Music.isPlaying);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TroopersPatrolSpotChaseAndAttackLockTheRoomLoseAggroAndDieForEssenceAndForce()
    {
        Game.Play("Temple Dungeon");
        var troopers = new[] { "Trooper", "AHPTrooper", "BatonTrooper", "BurstTrooper", "ShotgunTrooper" }.Select(GameObject.Find).ToArray();
        GameObject trooper = troopers[0], baton = troopers[2];
        Assert.All(troopers, t => Assert.Equal("PATROL", Game.State(t)));
        Assert.False(Locked("Door 1W"));
        // Walking right for 140 frames enters the room, which locks both doors and starts the
        // fight.
        Game.Run("hold D 140");
        float far = Vector2.Distance(baton.transform.position, Game.HeroPos);
        Assert.True(Locked("Door 1W") && Locked("Door 1E"));
        Game.Wait(100);
        Assert.NotEqual(new Vector2(18, 3), (Vector2)trooper.transform.position);
        Assert.Equal("CHASE", Game.State(baton));
        Assert.NotEmpty(Game.Get<List<Vector2>>(baton.GetComponent<Enemy>(), "path"));
        Assert.True(Vector2.Distance(baton.transform.position, Game.HeroPos) < far - 2);
        Assert.True(HeroHealth < 6);
        // After the F press, every trooper is back in PATROL.
        Game.Run("aim 14 0", "press F");
        Assert.All(troopers, t => Assert.Equal("PATROL", Game.State(t)));
        // A kill adds 10 force, so 135 becomes 145. Five kills at 5 essence each give 25.
        Assert.Equal(135f, LevelInfo.Instance.getForceBar());
        trooper.GetComponent<Enemy>().getHit(3);
        Assert.Equal(145f, LevelInfo.Instance.getForceBar());
        foreach (var t in troopers.Skip(1)) t.GetComponent<Enemy>().getHit(10);
        Game.Wait(60);
        Assert.All(troopers, t => Assert.True(t == null));
        Assert.Equal(25, PlayerStats.Instance.PlayerEssence);
        Assert.False(Locked("Door 1W") || Locked("Door 1E"));
        Assert.False(Game.Hero.GetComponent<PlayerController>().getIsFighting());
    }

    [Fact]
    public void DualieDashesAndSpinsStaffTrooperDeflectsAndThrowsItsStaff()
    {
        Game.Play("Temple Dungeon");
        GameObject dualie = GameObject.Find("DualieTrooper"), staff = GameObject.Find("StaffTrooper");
        Game.Put(Game.Hero, 31, 0);
        var seen = new HashSet<string>();
        float dash = 0, staffReach = 0;
        int spinShots = 0;
        Vector2 spinStart = Vector2.zero;
        // Over 310 frames, records the states seen, the farthest the dualie moves from where its
        // SPIN began, the most enemy projectiles during SPIN, and how far the staff's FireObject
        // gets from its owner.
        for (int i = 0; i < 310; i++)
        {
            string was = Game.State(dualie);
            Game.Wait(1);
            string now = Game.State(dualie);
            seen.Add(now);
            if (now == "SPIN" && was != "SPIN") spinStart = dualie.transform.position;
            if (now == "SPIN") dash = Mathf.Max(dash, Vector2.Distance(spinStart, dualie.transform.position));
            if (now == "SPIN") spinShots = Mathf.Max(spinShots, GameObject.FindGameObjectsWithTag("EnemyProjectile").Length);
            staffReach = Mathf.Max(staffReach, ((Vector2)staff.transform.Find("FireObject").localPosition).magnitude);
        }
        // Except leaves nothing only if both SPIN and ATTACK were seen.
        Assert.Empty(new[] { "SPIN", "ATTACK" }.Except(seen));
        Assert.True(dash > 1.5f, "dash " + dash);
        Assert.True(spinShots >= 8, "spin shots " + spinShots);
        Assert.True(staffReach > 1f, "staff thrown " + staffReach);
        Assert.True(HeroHealth < 6);
        dualie.GetComponent<Enemy>().getHit(11);
        Assert.Equal(20, PlayerStats.Instance.PlayerEssence);
        Assert.Equal("DEFLECT", Game.State(staff));
        // In DEFLECT the shot is blocked: health stays at 13 and blockedNum counts one block.
        Game.Run(Aim(staff), "wait 1", "press Fire1", "wait 20");
        Assert.Equal(13, Game.Health(staff));
        Assert.Equal(1, Game.Get<int>(staff.GetComponent<StaffTrooper>(), "blockedNum"));
        // byPlayer false skips the path replan. Killing both troopers reopens Door 2W.
        staff.GetComponent<Enemy>().getHit(13, false);
        Assert.Equal(40, PlayerStats.Instance.PlayerEssence);
        Assert.False(Locked("Door 2W"));
    }

    [Fact]
    public void BreakablesShowDamageBreakIntoDebrisAndTheExplosiveBarrelBlastsAround()
    {
        Game.Play("Temple Dungeon");
        GameObject barrel = GameObject.Find("Barrel"), crate = GameObject.Find("Crate"), box = GameObject.Find("Case"),
            roomba = GameObject.Find("Roomba"), expl = GameObject.Find("ExplBarrel"), trooper = GameObject.Find("Trooper");
        Game.Put(Game.Hero, 0, -3);
        Game.Put(barrel, -1, 3.6f);
        Game.Put(crate, 1, 3.6f);
        // Two hits each turn the barrel and the crate into their damaged sprites.
        for (int i = 0; i < 2; i++) Game.Run(Aim(barrel), "wait 1", "press Fire1", "wait 30", Aim(crate), "wait 1", "press Fire1", "wait 30");
        Assert.Equal("box1", barrel.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("crateBreak", crate.GetComponent<SpriteRenderer>().sprite.name);
        // Packs the breakables and a trooper around the explosive barrel, then shoots the barrel
        // at the origin.
        Game.Put(expl, 0, 0);
        Game.Put(barrel, -1.2f, 0.8f);
        Game.Put(crate, 1.2f, 0.8f);
        Game.Put(box, 0, 1.4f);
        Game.Put(trooper, -1, -0.6f);
        Game.Run("aim 0 0", "wait 1", "press Fire1");
        // The roomba is placed only after the barrel has deactivated, yet it still breaks within
        // 20 frames.
        WaitFor(() => !expl.activeSelf, 30);
        Game.Put(roomba, 0, -0.9f);
        Game.Wait(20);
        Assert.True(expl == null);
        Assert.True(barrel == null && crate == null && box == null && roomba == null);
        Assert.True(Game.Health(trooper) <= 0);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Debris"));
        Assert.Contains(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name.StartsWith("Soot"));
        Assert.Equal(1, Game.Sounds("explosion"));
        // The hero stands at (0,-3), outside the blast, and keeps all 6 health.
        Assert.Equal(6, HeroHealth);
    }

    [Fact]
    public void MinibossIntroFillsTheBarFightsIsDefeatedHealsAndTheExitLeadsToTheNextFloor()
    {
        // Load rather than Play, so the intro is watched from its first frame.
        Game.Load("Temple Miniboss");
        GameObject boss = GameObject.Find("RifleBoss");
        var bar = Game.Ui<Slider>("Boss Health");
        // At 150 frames the intro keeps the game paused, the bar is only partly filled, and the
        // camera sits above the boss.
        Game.Wait(150);
        Assert.True(LevelInfo.Instance.getPaused());
        Assert.InRange(bar.value, 1, 49);
        Assert.Equal(new Vector2(0, 4), (Vector2)GameObject.Find("CameraPos").transform.position);
        Game.Wait(220);
        Assert.False(LevelInfo.Instance.getPaused());
        Assert.Equal(50, bar.value);
        Assert.Equal("boss", Music.clip.name);
        // Waits for the first damage to the hero, then makes it invincible so the long state
        // sampling cannot kill it.
        WaitFor(() => HeroHealth < 6, 600);
        LevelInfo.Instance.updateInvincTime(1000);
        var seen = new HashSet<string>();
        for (int i = 0; i < 2400 && seen.Count < 4; i++) { Game.Wait(1); seen.Add(Game.State(boss)); }
        Assert.Empty(new[] { "SHOOT", "RELOAD", "SPRAY", "SPIN" }.Except(seen));
        Game.Run(Aim(boss), "hold Fire1 20", Aim(boss), "hold Fire1 20");
        Assert.InRange(bar.value, 1, 49);
        // The bar mirrors the boss's health, so getHit with the bar value finishes the boss.
        Assert.Equal(bar.value, Game.Health(boss));
        boss.GetComponent<Boss>().getHit((int)bar.value);
        Assert.False(bar.gameObject.activeInHierarchy);
        Assert.True(LevelInfo.Instance.getPaused());
        Assert.False(Locked("Boss Door"));
        // About 200 frames after the defeat, play resumes with the hero healed to 6 and 100
        // essence.
        Game.Wait(200);
        Assert.False(LevelInfo.Instance.getPaused());
        Assert.Equal(6, HeroHealth);
        Assert.Equal(100, PlayerStats.Instance.PlayerEssence);
        // Near y 14 the exit room appears. Walking north from y 16 loads the next floor, which is
        // 3.
        Game.Put(Game.Hero, 0, 14);
        Game.Wait(2);
        Assert.NotNull(GameObject.Find("Exit Room"));
        Game.Put(Game.Hero, 0.5f, 16);
        Game.Run("hold W 25", "wait 60");
        Assert.Equal("Temple Dungeon", Engine.ActiveScene);
        Assert.Equal(3, LevelInfo.Instance.floor);
    }

    [Fact]
    public void FinalFloorTwoBossesAndBarsBothDownUpgradeTheWeaponAndTheClosingWordsPlayNearTheExit()
    {
        Game.Load("Temple Finalboss");
        GameObject boss = GameObject.Find("RifleBoss"), boss2 = GameObject.Find("RifleBoss2");
        Slider bar = Game.Ui<Slider>("Boss Health"), bar2 = Game.Ui<Slider>("Boss Health 2");
        // Past the intro, both bars are full, at 50 and 75, and neither boss is still in ALERT.
        Game.Wait(450);
        Assert.Equal(50, bar.value);
        Assert.Equal(75, bar2.value);
        Assert.NotEqual("ALERT", Game.State(boss));
        Assert.NotEqual("ALERT", Game.State(boss2));
        // Killing one boss only hides its bar. The pause comes after the second one is killed.
        boss.GetComponent<Boss>().getHit(50);
        Assert.False(bar.gameObject.activeInHierarchy);
        Assert.True(bar2.gameObject.activeInHierarchy);
        Assert.False(LevelInfo.Instance.getPaused());
        boss2.GetComponent<Boss>().getHit(75);
        Assert.False(bar2.gameObject.activeInHierarchy);
        Assert.True(LevelInfo.Instance.getPaused());
        Game.Wait(200);
        Assert.Equal("Upgraded Pistol(Clone)", Game.Hero.transform.Find("FireObject").GetChild(0).name);
        Assert.Equal("Upgraded Pistol", Game.Ui<Image>("WeaponUI/Weapon").sprite.name);
        Assert.Equal("Upgraded Pistol Ability", Game.Ui<Image>("Weapon Ability/Icon").sprite.name);
        Assert.Equal(200, PlayerStats.Instance.PlayerEssence);
        Assert.False(LevelInfo.Instance.getPaused());
        Game.Put(Game.Hero, 0.5f, 14);
        Game.Wait(2);
        // No text at y 14. Walking north at y 16 shows the closing words and holds the hero at y
        // 16 until they are clicked through.
        Assert.Null(Game.Ui<Text>("TextBox/Text"));
        Game.Put(Game.Hero, 0.5f, 16);
        Game.Run("wait 60", "hold W 20");
        Assert.StartsWith("Congrats!", Game.Text("TextBox/Text"));
        Assert.Equal(16f, Game.HeroPos.y, 2);
        Talk();
        Assert.Null(Game.Ui<Text>("TextBox/Text"));
        Game.Run("hold W 25", "wait 60");
        Assert.Equal("Temple Dungeon", Engine.ActiveScene);
        Assert.Equal(5, LevelInfo.Instance.floor);
    }

    [Fact]
    public void ExitsFadeToTheNextDungeonTheMinibossAtHalfwayTheFinalAtTheTopAndFloorsGetHarder()
    {
        Game.Play("Temple Dungeon");
        var info = LevelInfo.Instance;
        // maxRooms must grow on each new Temple Dungeon floor.
        int rooms = info.maxRooms;
        Assert.Equal("Floor: 1\n\nEssence: 0", Game.Text("StatusBar"));
        string timer = Game.Text("Timer");
        Assert.Matches(@"^00:00:\d\d$", timer);
        string[] scenes = { "Temple Dungeon", "Temple Miniboss", "Temple Dungeon", "Temple Dungeon", "Temple Finalboss", "Temple Dungeon" };
        for (int i = 0; i < scenes.Length; i++)
        {
            // A boss scene keeps the floor number of the dungeon before it. The following
            // nextFloor then moves on, so 2 is followed by 2, and 4 by 4.
            int floor = new[] { 2, 2, 3, 4, 4, 5 }[i];
            info.nextFloor();
            Game.Wait(30);
            // Thirty frames in, the game is paused and the fade screen has alpha above 0.2. The
            // new scene is checked after 450 more frames.
            Assert.True(info.getPaused());
            Assert.True(Game.Ui<Image>("FadeScreen").color.a > 0.2f);
            Game.Wait(450);
            Assert.Equal(scenes[i], Engine.ActiveScene);
            // The same LevelInfo instance must carry over each scene load.
            Assert.Same(info, LevelInfo.Instance);
            Assert.Equal(floor, info.floor);
            Assert.StartsWith("Floor: " + floor, Game.Text("StatusBar"));
            Assert.True(info.maxRooms > rooms || scenes[i] != "Temple Dungeon");
            rooms = info.maxRooms;
        }
        Assert.Equal(1f, info.enemySpawnFactor);
        // The timer text is fixed-width, so an ordinal comparison shows it has advanced.
        Assert.True(string.CompareOrdinal(Game.Text("Timer"), timer) > 0);
    }

    [Fact]
    public void DeathScreenFadesInAndRespawnsOrGoesToTheMenuOrQuits()
    {
        Game.Play("Temple Dungeon");
        // Six hits, 100 frames apart, take the hero's six health and lead to the Death scene.
        for (int i = 0; i < 6; i++) { Game.Hero.GetComponent<PlayerController>().getHit(); Game.Wait(100); }
        WaitFor(() => Engine.ActiveScene == "Death", 100);
        Assert.Equal("Death", Engine.ActiveScene);
        // The panel is mid-fade, then gone 60 frames later.
        Assert.InRange(Game.Ui<Image>("Panel").color.a, 0.5f, 1f);
        Game.Wait(60);
        Assert.Null(Game.Ui<Image>("Panel"));
        Assert.Equal("", Game.Run("click Respawn", "wait 2"));
        Assert.Equal("Temple Dungeon", Engine.ActiveScene);
        Assert.Equal(1, LevelInfo.Instance.floor);
        Assert.Equal(6, HeroHealth);
        // Each button is tried on a fresh Death scene.
        Game.Load("Death");
        Game.Run("click Main Menu", "wait 1");
        Assert.Equal("Menu", Engine.ActiveScene);
        Game.Load("Death");
        Game.Run("click Quit", "wait 1");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TutorialWalksEveryPhaseFromTheFirstWordsToTheExit()
    {
        Game.Play("Tutorial");
        var tm = TutorialManager.TutInstance;
        Assert.StartsWith("Hello", Game.Text("TextBox/Text"));
        Talk();
        Assert.Equal(1, Phase);
        // In phase 1, B is swallowed by TutorialController because upgrades are not yet allowed,
        // so nothing pauses.
        Game.Run("press B", "wait 1");
        Assert.False(LevelInfo.Instance.getPaused());
        Game.Run("hold D 140");
        Assert.Equal(2, Phase);
        Assert.True(Locked("Door 0") && tm.enemies[0].activeSelf);
        float x = Game.HeroPos.x;
        Game.Run("hold D 20");
        // While the tutorial keeps the player immobile, holding D leaves x unchanged.
        Assert.Equal(x, Game.HeroPos.x);
        Talk();
        Game.Run("hold D 185");
        Assert.Equal(5, Phase);
        Talk();
        Assert.Equal(6, Phase);
        // Shoots up to 30 times until the first enemy's death moves phase 6 to 7.
        for (int i = 0; i < 30 && Phase == 6; i++) Game.Run(Aim(tm.enemies[0]), "wait 1", "press Fire1", "wait 14");
        Assert.Equal(7, Phase);
        Talk();
        Assert.False(Locked("Door 0"));
        Game.Run("hold D 75");
        Talk();
        Assert.Equal(10, Phase);
        // Dragging the three barrels to x 35 brings the tutorial to phase 12.
        Drag(tm.barrels[0], 35, 0.5f);
        Drag(tm.barrels[1], 35, -0.5f);
        Drag(tm.barrels[2], 35, -1.5f);
        Assert.Equal(12, Phase);
        Talk();
        // Waits up to 300 frames for phase 13 to pass on its own.
        WaitFor(() => Phase != 13, 300);
        Talk();
        Assert.Equal(15, Phase);
        Drag(tm.explosiveBarrel, 38, 0);
        Assert.Equal(16, Phase);
        Assert.Equal(50, PlayerStats.Instance.PlayerEssence);
        Talk();
        Game.Run("aim 35 -2", "press F", "wait 80");
        Assert.True(Vector2.Distance(new Vector2(32, 0), Game.HeroPos) < 0.01f);
        Game.Run("hold S 25", "hold D 70");
        Talk();
        Assert.Equal(20, Phase);
        Game.Run("hold W 25", "hold D 25", "aim 43 0", "press F", "wait 80");
        Assert.True(Game.HeroPos.x > 41);
        // Jumps the hero ahead to x 70 instead of walking there.
        Game.Put(Game.Hero, 70, 0);
        Game.Run("wait 2", "hold D 65");
        Assert.Equal(21, Phase);
        Talk();
        Assert.Equal(22, Phase);
        // Q clears every enemy from index 4 on, which brings the tutorial to phase 24.
        Game.Run("aim 80 0", "wait 2", "press Q", "wait 120");
        Assert.True(tm.enemies.Skip(4).All(e => e == null));
        Assert.Equal(24, Phase);
        float force = LevelInfo.Instance.getForceBar();
        // At this point F neither vanishes the hero nor spends force.
        Game.Run("wait 300", "aim 76 0", "press F", "wait 2");
        Assert.False(Game.Hero.GetComponent<PlayerController>().isVanished());
        Assert.Equal(force, LevelInfo.Instance.getForceBar());
        Talk();
        Assert.Equal(25, Phase);
        // Opens the upgrade screen, buys one health level, closes it and walks on. No command may
        // print anything.
        Assert.Equal("", Game.Run("press B", "wait 2", "click Health Option/Buy Button", "press B", "wait 2", "hold D 70"));
        Assert.Equal(1, PlayerStats.Instance.HealthLevels);
        Talk();
        Assert.Equal(27, Phase);
        // Alpha1 returns the hero to the origin within 190 frames.
        Game.Run("press Alpha1", "wait 190");
        Assert.True(Game.HeroPos.magnitude < 0.01f);
        Game.Run("hold A 10");
        Talk();
        Assert.Equal(29, Phase);
        Game.Run("hold A 150");
        Talk();
        Assert.Equal(31, Phase);
        Game.Run("hold A 70", "hold W 30", "wait 60");
        Assert.Equal("Temple Dungeon", Engine.ActiveScene);
        // Leaving the tutorial must not leave a second LevelInfo behind.
        Assert.Single(GameObject.FindGameObjectsWithTag("LevelInfo"));
    }

    [Fact]
    public void SoundsAreThrottledAndMusicFollowsTheFloorPauseVolumeAndPitch()
    {
        Game.Play("Temple Dungeon");
        Assert.Equal("dungeon2", Music.clip.name);
        Assert.True(Music.isPlaying && Music.loop);
        Game.Run("hold D 60");
        // After 60 frames of walking, only one to three step sounds are alive at once.
        Assert.InRange(Game.Sounds("step1"), 1, 3);
        Game.Put(GameObject.Find("Barrel"), 4, 2);
        Game.Run("aim 4 2", "down Fire2", "wait 1", "aim 1 2", "wait 30", "up Fire2");
        Assert.InRange(Game.Sounds("hold"), 1, 2);
        // Sets the volume slider to 0.5 while paused. The music stays stopped until Resume.
        Game.Run("press P", "click Options", "set Volume 0.5");
        Assert.False(Music.isPlaying);
        Assert.Equal(0.5f, Music.volume);
        Game.Run("click Back", "click Resume");
        Assert.True(Music.isPlaying);
        // Sense makes new sounds and the music play at half volume and half pitch. The music pitch
        // is back to 1 after 200 frames.
        LevelInfo.Instance.activateSense(2, 3);
        Game.Run("hold A 40");
        var steps = GameObject.FindGameObjectsWithTag("Untagged").Where(g => g.name == "Sound").Select(g => g.GetComponent<AudioSource>()).ToList();
        Assert.NotEmpty(steps);
        Assert.All(steps, s => Assert.True(s.volume == 0.5f && s.pitch == 0.5f));
        Assert.Equal(0.5f, Music.pitch);
        Game.Wait(200);
        Assert.Equal(1f, Music.pitch);
        Game.Play("Temple Miniboss");
        Assert.Equal("boss", Music.clip.name);
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void SenseSlowsEnemiesAndTheirBulletsThenRestoresGradually()
    {
        Game.Play("Temple Dungeon");
        var info = LevelInfo.Instance;
        var trooper = GameObject.Find("Trooper").GetComponent<Rigidbody2D>();
        // Spawns an enemy bullet by hand at the normal speed of 6.
        var bullet = BulletPool.Instance.spawnFromPool("EnemyBullet", new Vector2(-4, -3.5f), info.getEnemyBulletSpeed(), Quaternion.identity).GetComponent<Rigidbody2D>();
        Game.Wait(2);
        // A velocity of 2 matches an enemy speed of 120 at a 1/60 s step. Sense at 2 halves it to
        // 1 and halves the bullet speed to 3.
        Assert.Equal(2f, trooper.velocity.magnitude, 3);
        info.activateSense(2, 3);
        Assert.Equal(3f, bullet.velocity.magnitude, 3);
        Assert.Equal(3f, info.getEnemyBulletSpeed());
        Assert.Equal(0.5f, info.getEnemyFireRate());
        Game.Wait(2);
        Assert.Equal(1f, trooper.velocity.magnitude, 3);
        Game.Wait(150);
        // Partway through, speeds are between the slowed and the normal values. After 60 more
        // frames they are back to 120, 6 and 1.
        Assert.InRange(info.getEnemySpeed(), 61, 119);
        Assert.InRange(bullet.velocity.magnitude, 3.1f, 5.9f);
        Game.Wait(60);
        Assert.Equal(120f, info.getEnemySpeed());
        Assert.Equal(6f, info.getEnemyBulletSpeed());
        Assert.Equal(1f, info.getEnemyFireRate());

        // Sense started just before a floor change is gone on the new floor, and the music pitch
        // is back to 1.
        info.activateSense(2, 3);
        info.nextFloor();
        Game.Wait(480);
        Assert.Equal(2, info.floor);
        Assert.Equal(120f, info.getEnemySpeed());
        Assert.Equal(300f, info.getPlayerSpeed());
        Assert.Equal(1f, Music.pitch);
    }

    [Fact]
    public void GodModeKeyWorksOnlyWhenUnlocked()
    {
        Game.Play("Temple Dungeon");
        Game.Run("press I", "wait 1");
        Assert.Equal(6, HeroHealth);
        PlayerStats.Instance.GodEnabled = true;
        Game.Run("press I", "wait 1");
        Assert.Equal(9999, HeroHealth);
        Assert.Equal(9999f, LevelInfo.Instance.getForceBar());
        Assert.Equal("Floor: 1\n\nEssence: 9999", Game.Text("StatusBar"));
        Assert.Equal("x4999.5", Game.Text("NumHearts"));
    }

    [Fact]
    public void CtrlBackquoteTogglesTheLogConsole()
    {
        Game.Play("Temple Dungeon");
        // After a restart, BackQuote alone opens nothing. Ctrl+BackQuote shows the log, and
        // pausing adds a "first time" line at its top.
        Game.Run("press P", "click Restart", "wait 160", "press BackQuote", "wait 1");
        Assert.DoesNotContain(Engine.GuiDrawn, g => g.StartsWith("TextArea"));
        Game.Run("press LeftControl,BackQuote");
        string log = Engine.GuiDrawn.Single(g => g.StartsWith("TextArea:")).Substring(9);
        Game.Run("press P", "wait 2");
        Assert.Contains("TextArea:first time\n" + log, Engine.GuiDrawn);
        Game.Run("press LeftControl,BackQuote", "wait 1");
        Assert.DoesNotContain(Engine.GuiDrawn, g => g.StartsWith("TextArea"));
    }
}
