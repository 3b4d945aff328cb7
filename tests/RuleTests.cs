// Rules the jobs rest on: upgrade costs and stats, force and health, texts, options, fades, pools, paths, rooms.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Short handles on the two singletons these rule tests read and write.
    /// </summary>
    static LevelInfo Info => LevelInfo.Instance;
    static PlayerStats Stats => PlayerStats.Instance;

    [Fact]
    public void UpgradeCostsClimbPerLevelAndStopAtMax()
    {
        Game.Play("Temple Dungeon");
        Stats.PlayerEssence = 1000;
        var costs = new List<(int, int, int)>();
        for (int i = 0; i < 6; i++)
        {
            costs.Add((Stats.HealthEssenceCost, Stats.SpeedEssenceCost, Stats.ForceEssenceCost));
            int before = Stats.PlayerEssence, paid = costs[i].Item1 + costs[i].Item2 + costs[i].Item3;
            // The non-short-circuit & attempts all three upgrades each round, even when one of
            // them is refused.
            bool bought = Stats.IncreaseHealth() & Stats.IncreaseSpeed() & Stats.IncreaseForce();
            Assert.Equal(i < 5, bought);
            // The bought rounds cost 50, 80, 110, 160 and 240, which adds up to 640. So 1000
            // essence never runs short, and the round at max leaves essence unchanged.
            Assert.Equal(i < 5 ? before - paid : before, Stats.PlayerEssence);
        }
        // Once an upgrade is at max, its cost reads -1.
        Assert.Equal(new[] { (20, 10, 20), (30, 20, 30), (40, 30, 40), (50, 40, 70), (60, 100, 80), (-1, -1, -1) }, costs);
        Assert.Equal((5, 5, 5), (Stats.HealthLevels, Stats.SpeedLevels, Stats.ForceLevels));
    }

    [Fact]
    public void UpgradesAreRefusedWhenEssenceIsShort()
    {
        Game.Play("Temple Dungeon");
        Stats.PlayerEssence = 9;
        // Speed costs 10 and health and force cost 20 at level 0, so one essence short refuses the
        // upgrade. Nothing is spent and no level changes.
        Assert.False(Stats.IncreaseSpeed());
        Stats.PlayerEssence = 19;
        Assert.False(Stats.IncreaseHealth());
        Assert.False(Stats.IncreaseForce());
        Assert.Equal(19, Stats.PlayerEssence);
        Assert.Equal((0, 0, 0), (Stats.HealthLevels, Stats.SpeedLevels, Stats.ForceLevels));
        Assert.Equal(6, Info.getPlayerHealth());
        Stats.PlayerEssence = 20;
        Assert.True(Stats.IncreaseForce());
        // Exactly enough essence is accepted and leaves 0.
        Assert.Equal(0, Stats.PlayerEssence);
    }

    [Fact]
    public void UpgradeLevelsGiveTheirStats()
    {
        Game.Play("Temple Dungeon");
        var speed = new List<(float, float, float)>();
        var force = new List<(float, float, float, bool)>();
        var health = new List<(int, bool, bool, bool)>();
        for (int lvl = 0; lvl <= 5; lvl++)
        {
            // Only the private levels are set, so these rows show the derived stats without any
            // purchase.
            Make.Set(Stats, "speedLevels", lvl).Set("forceLevels", lvl).Set("healthLevels", lvl);
            speed.Add((Stats.PlayerSpeed, Stats.DodgeChance, Stats.BlinkSpeed));
            force.Add((Stats.ForceGainMultiplier, Stats.DoubleDamageChance, Stats.DoubleShotChance, Stats.UltEnabled));
            health.Add((Stats.PlayerHealth, Stats.RetaliateEnabled, Stats.LifestealEnabled, Stats.GroundSlamEnabled));
        }
        // Speed table, per level 0 to 5: move speed, dodge chance, and blink speed. 1 means the
        // full teleport cooldown and 0.5 means half.
        Assert.Equal(new[] { (300f, 0f, 1f), (345f, 0f, 1f), (375f, 0f, 0.5f), (405f, 0f, 0.5f), (450f, 0.33f, 0.5f), (525f, 0.5f, 0.33f) }, speed);
        Assert.Equal(new[] { (1f, 0f, 0f, false), (1.5f, 0f, 0f, false), (2f, 0.1f, 0f, false), (2.5f, 0.1f, 0.2f, false),
            (3f, 0.2f, 0.2f, false), (3f, 0.2f, 0.2f, true) }, force);
        // Health table: max health, retaliation, lifesteal and ground slam. Retaliation comes at
        // level 2, lifesteal at 4, and ground slam at 5.
        Assert.Equal(new[] { (6, false, false, false), (8, false, false, false), (8, true, false, false), (10, true, false, false),
            (12, true, true, false), (16, true, true, true) }, health);
    }

    [Fact]
    public void HealthUpgradeHealsTheHeartsItAdds()
    {
        Game.Play("Temple Dungeon");
        Stats.PlayerEssence = 1000;
        Make.Set(Info, "playerHealth", 3);
        Assert.True(Stats.IncreaseHealth());
        // Level 1 raises max health from 6 to 8 and heals those 2: 3 to 5. Level 2 keeps max at 8,
        // so no heal. Level 3 adds 2 more: 5 to 7.
        Assert.Equal(5, Info.getPlayerHealth());
        Assert.True(Stats.IncreaseHealth());
        Assert.Equal(5, Info.getPlayerHealth());
        Assert.True(Stats.IncreaseHealth());
        Assert.Equal(7, Info.getPlayerHealth());
    }

    [Fact]
    public void ForceUpgradeKeepsTheBarAndUnlocksTheUltAtFive()
    {
        Game.Play("Temple Dungeon");
        Stats.PlayerEssence = 1000;
        Info.useForce(100);
        for (int i = 0; i < 4; i++) Assert.True(Stats.IncreaseForce());
        Assert.Null(Game.Ui<Animator>("Ult Ability"));
        Assert.True(Stats.IncreaseForce());
        Assert.NotNull(Game.Ui<Animator>("Ult Ability"));
        // 150 − 100 = 50 force, and it stays 50 through all five force upgrades.
        Assert.Equal(50f, Info.getForceBar());
    }

    [Fact]
    public void ForceIsSpentOnlyWhenThereIsEnoughElseTheBarFlashes()
    {
        Game.Play("Temple Dungeon");
        var fill = Game.Ui<Image>("ForceBar/Fill");
        Assert.False(Info.useForce(151));
        Assert.Equal(150f, Info.getForceBar());
        // A refused spend leaves the bar at 150 and flashes the fill red (124/255). After 30 waits
        // it is back to white.
        Assert.Equal(124 / 255f, fill.color.r, 3);
        Game.Wait(30);
        Assert.Equal(Color.white.ToString(), fill.color.ToString());
        // An exact spend of the whole bar succeeds, leaves 0, and does not flash.
        Assert.True(Info.useForce(150));
        Assert.Equal(0f, Info.getForceBar());
        Assert.Equal(Color.white.ToString(), fill.color.ToString());
    }

    [Fact]
    public void ForceIsRegainedWithTheMultiplierUpToTheMax()
    {
        Game.Play("Temple Dungeon");
        Info.useForce(100);
        Info.restoreForce(10);
        Assert.Equal(60f, Info.getForceBar());
        Make.Set(Stats, "forceLevels", 3);
        Info.restoreForce(10);
        // 50 + 10 × 1 = 60. Force level 3 has multiplier 2.5, so 60 + 25 = 85. Then 30 × 2.5 = 75
        // would give 160, which is capped at 150.
        Assert.Equal(85f, Info.getForceBar());
        Info.restoreForce(30);
        Assert.Equal(150f, Info.getForceBar());
    }

    [Fact]
    public void LifestealHealsOnlyWhenTheBarIsFullAndItIsUnlocked()
    {
        Game.Play("Temple Dungeon");
        Make.Set(Info, "playerHealth", 3);
        Info.restoreForce(10);
        // The bar starts full but lifesteal is still locked, so health stays 3.
        Assert.Equal(3, Info.getPlayerHealth());
        Make.Set(Stats, "healthLevels", 4);
        Info.restoreForce(0);
        // Even with lifesteal unlocked, restoring 0 heals nothing.
        Assert.Equal(3, Info.getPlayerHealth());
        Info.restoreForce(10);
        Assert.Equal(4, Info.getPlayerHealth());
        Info.useForce(1);
        Info.restoreForce(10);
        // At 149, the restore only refills the bar to its cap and heals nothing. The next restore,
        // made with the bar already full, heals 4 to 5.
        Assert.Equal(4, Info.getPlayerHealth());
        Info.restoreForce(10);
        Assert.Equal(5, Info.getPlayerHealth());
    }

    [Fact]
    public void DamageIsFollowedByInvincibilityThatEnds()
    {
        Game.Play("Temple Dungeon");
        Info.takeDamage();
        Assert.Equal(5, Info.getPlayerHealth());
        Assert.Equal(1, Game.Sounds("playerHit"));
        Info.takeDamage();
        // The second hit lands inside invincibility and is ignored. After 85 more waits the
        // templar is still protected.
        Game.Wait(85);
        Info.takeDamage();
        Assert.Equal(5, Info.getPlayerHealth());
        Game.Wait(10);
        Assert.False(Info.isInvinc);
        // After 10 more waits invincibility has ended and the sprite is fully opaque again.
        Assert.Equal(1f, Game.Hero.GetComponent<SpriteRenderer>().color.a);
        Info.takeDamage();
        Assert.Equal(4, Info.getPlayerHealth());
    }

    [Fact]
    public void InvincibilityIsOnlyEverLengthened()
    {
        Game.Play("Temple Dungeon");
        Info.updateInvincTime(Time.time + 1);
        // A shorter deadline does not replace the later one, so the hit after 55 waits is still
        // blocked.
        Info.updateInvincTime(Time.time + 0.5f);
        Game.Wait(55);
        Info.takeDamage();
        Assert.Equal(6, Info.getPlayerHealth());
        Game.Wait(10);
        Assert.False(Info.isInvinc);
        Info.takeDamage();
        Assert.Equal(5, Info.getPlayerHealth());
    }

    [Fact]
    public void HealingStopsAtMaxHealth()
    {
        Game.Play("Temple Dungeon");
        Make.Set(Info, "playerHealth", 2);
        Info.getHealed(3);
        Assert.Equal(5, Info.getPlayerHealth());
        Info.getHealed(3);
        // 2 + 3 = 5. Then 5 + 3 is capped at the max of 6.
        Assert.Equal(6, Info.getPlayerHealth());
    }

    /// <summary>
    /// One Fire1 press and a short wait, which is enough for the text to react.
    /// </summary>
    static void Click() => Game.Run("press Fire1", "wait 2");

    [Fact]
    public void DialogueTypesAtLetterSpeedAndClicksCompleteThenAdvance()
    {
        Game.Load("Tutorial");
        // Waits up to 300 times for the tutorial dialogue to begin, and stops as soon as it does.
        for (int i = 0; i < 300 && !TextManager.Instance.texting; i++) Game.Wait(1);
        string[] lines = TextRepository.TutorialText[0];
        Game.Wait(30);
        Assert.StartsWith(Game.Text("TextBox/Text"), lines[0]);
        // After 30 waits the first line is partly typed, from 10 to 21 characters.
        Assert.InRange(Game.Text("TextBox/Text").Length, 10, 21);
        Click();
        Assert.Equal(lines[0], Game.Text("TextBox/Text"));
        Game.Wait(120);
        // A completed dialogue line does not advance by itself; only a click moves on.
        Assert.Equal(lines[0], Game.Text("TextBox/Text"));
        Click();
        // The click starts the next line from its first letter.
        Assert.Equal(lines[1].Substring(0, 1), Game.Text("TextBox/Text"));
        // For each later line, the first click completes the line and the second advances to the
        // next one.
        for (int i = 1; i < lines.Length; i++) { Click(); Assert.Equal(lines[i], Game.Text("TextBox/Text")); Click(); }
        Assert.False(TextManager.Instance.texting);
        Assert.Null(Game.Ui<Image>("TextBox"));
        // The end of the dialogue closes the text box and moves the level's phase to 1.
        Assert.Equal(1, Game.Get<int>(Info, "phase"));
    }

    [Fact]
    public void OpeningTypesAdvancesByItselfOrOnClickAndEndsAfterTheLastLine()
    {
        Game.Load("Opening");
        var opening = Game.Ui<Opening>("Opening Text");
        Game.Wait(30);
        string[] lines = Game.Get<string[]>(opening, "openingScrawl");
        Assert.StartsWith(Game.Text("Opening Text"), lines[0]);
        Assert.InRange(Game.Text("Opening Text").Length, 5, 16);
        Click();
        Assert.Equal(lines[0], Game.Text("Opening Text"));
        Game.Wait(80);
        Assert.Equal(lines[0], Game.Text("Opening Text"));
        Game.Wait(15);
        // Unlike the dialogue, a completed opening line moves on without a click after about 95
        // waits.
        Assert.StartsWith(Game.Text("Opening Text"), lines[1]);
        for (int i = 1; i < lines.Length; i++) { Click(); Assert.Equal(lines[i], Game.Text("Opening Text")); Click(); }
        Assert.True(Game.Get<bool>(opening, "finished"));
        Game.Wait(60);
        Assert.Equal("", Game.Text("Opening Text"));
        // Once finished, the text is cleared and the text's alpha is partway through a fade.
        Assert.InRange(opening.GetComponent<Text>().color.a, 0.2f, 0.95f);
    }

    [Fact]
    public void ResolutionsShowTheirAspectRatioWhenItIsSmall()
    {
        Game.Load("Menu");
        Game.Run("click Options", "wait 1");
        var options = Game.Ui<Dropdown>("Resolution").options.Select(o => o.text);
        // Only two ratios appear: 1280 × 720 and 1920 × 1080 reduce to 16:9, and 1280 × 1024 to
        // 5:4. 1366 × 768 reduces to 683:384 and 2560 × 1080 to 64:27; those two show none and
        // keep a trailing space.
        Assert.Equal(new[] { "1280 x 720 (16:9)", "1280 x 1024 (5:4)", "1366 x 768 ", "1920 x 1080 (16:9)", "2560 x 1080 " }, options);
    }

    static FadeScreen Fade(string type, float alpha = 1)
    {
        Game.Play("Temple Dungeon");
        // The level is paused before the fade, so the actions below can be seen to unpause it or
        // leave it paused.
        Info.setPaused(true);
        var fade = Game.Ui<FadeScreen>("FadeScreen");
        fade.fadeScreen(alpha, 0.5f, type);
        // Each fade runs on a newly started dungeon, so every type is checked from the same
        // starting state.
        Game.Wait(60);
        return fade;
    }

    [Fact]
    public void EachFadeTypeEndsInItsLevelAction()
    {
        // NEXT reloads the scene, which destroys the fade screen. Unity's overloaded == then
        // reports it as null, while Assert.Null would not, because it checks the reference.
        Assert.True(Fade("NEXT") == null);
        Assert.Equal((2, "Temple Dungeon"), (Info.floor, Engine.ActiveScene));
        Fade("DEATH");
        Assert.Equal("Death", Engine.ActiveScene);
        Fade("MINIBOSS");
        Assert.Equal(("Temple Miniboss", true), (Engine.ActiveScene, Info.onMinibossFloor));
        Fade("FINALBOSS");
        Assert.Equal(("Temple Finalboss", true), (Engine.ActiveScene, Info.onFinalbossFloor));
        var load = Fade("LOAD", 0.5f);
        // LOAD stops at alpha 0.5, unpauses, and sets maxRooms to 9.
        Assert.Equal((0.5f, false, 9), (load.GetComponent<Image>().color.a, Info.getPaused(), Info.maxRooms));
        var none = Fade("DEFAULT", 0.7f);
        // DEFAULT only fades to 0.7. It stays paused with the starting floor 1 and maxRooms 7.
        Assert.Equal((0.7f, true, 1, 7), (none.GetComponent<Image>().color.a, Info.getPaused(), Info.floor, Info.maxRooms));
    }

    [Fact]
    public void BulletPoolReusesItsBulletsInTurn()
    {
        Game.Play("Temple Dungeon");
        var pool = BulletPool.Instance;
        var first = pool.spawnFromPool("Bullet", new Vector2(1, 2), 10, Quaternion.Euler(0, 0, 90));
        // The velocity follows the rotated up direction. Up (0, 1) turned 90° becomes (-1, 0), and
        // times speed 10 that gives (-10, 0).
        Assert.Equal((new Vector3(1, 2), new Vector2(-10, 0)), (first.transform.position, first.GetComponent<Rigidbody2D>().velocity));
        var spawned = Enumerable.Range(0, 29).Select(i => pool.spawnFromPool("Bullet", Vector2.zero, Quaternion.identity)).ToList();
        // 30 spawns give 30 different bullets, all left active.
        Assert.Equal(30, spawned.Append(first).Distinct().Count());
        Assert.All(spawned, b => Assert.True(b.activeSelf));
        first.SetActive(false);
        // The 31st spawn reuses first, and it is placed and rotated anew.
        Assert.Same(first, pool.spawnFromPool("Bullet", new Vector2(3, 0), Quaternion.Euler(0, 0, 45)));
        Assert.True(first.activeSelf);
        Assert.Equal((new Vector3(3, 0), 45f), (first.transform.position, first.transform.eulerAngles.z));
        // The 32nd spawn returns spawned[0] even though it is still active. The pool hands out
        // bullets in rotation rather than looking for inactive ones.
        Assert.Same(spawned[0], pool.spawnFromPool("Bullet", Vector2.zero, 5, Quaternion.identity));
        pool.despawnAll("Bullet");
        Assert.All(spawned.Append(first), b => Assert.False(b.activeSelf));
        // Each pool key keeps its own prefab; enemy bullets carry the "EnemyProjectile" tag.
        Assert.Equal("EnemyProjectile", pool.spawnFromPool("EnemyBullet", Vector2.zero, Quaternion.identity).tag);
    }

    // a 5x5 floor with a wall at x = 2 open only at the top (2, 4), and cell (4, 0) closed in by (3, 0), (3, 1), (4, 1)
    static Pathfinding Grid(bool withMap = true)
    {
        // Every call resets the engine and builds a new Pathfinding. Without the map it returns
        // before generateArray, so there is no grid to search.
        Engine.Reset();
        var pf = new GameObject("Pathfinding").AddComponent<Pathfinding>();
        if (!withMap) return pf;
        var map = Make.Map("Minimap", null, Make.Tile("floor"), 0, 0, 5, 5);
        // Clearing these tiles removes floor, leaving the wall at x = 2 and the box around (4, 0).
        foreach (var (x, y) in new[] { (2, 0), (2, 1), (2, 2), (2, 3), (3, 0), (3, 1), (4, 1) }) map.SetTile(new Vector3Int(x, y, 0), null);
        pf.generateArray(map);
        return pf;
    }

    [Fact]
    public void PathsGoAroundWallsAndEndAtTheEnd()
    {
        var path = Grid().findVectorPath(new Vector3(0.5f, 0.5f), new Vector2(4.2f, 2.7f), true);
        var cells = path.Select(p => (Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y))).ToList();
        Assert.Contains((2, 4), cells);
        // The only way across the wall is through its gap at (2, 4).
        Assert.DoesNotContain(cells, c => c.Item1 == 2 && c.Item2 < 4);
        // Each step moves to a neighbouring cell, straight at 1 or diagonal at about 1.41.
        Assert.All(path.Zip(path.Skip(1)), s => Assert.InRange(Vector2.Distance(s.First, s.Second), 0.9f, 1.5f));
        Assert.Equal(new Vector2(4.2f, 2.7f), path[^1]);
        // With true, the last point is the exact target. With false, it is the target cell's
        // centre, (4.5, 2.5).
        Assert.Equal(new Vector2(4.5f, 2.5f), Grid().findVectorPath(new Vector3(0.5f, 0.5f), new Vector2(4.2f, 2.7f), false)[^1]);
        Assert.Equal(8, path.Count);
    }

    [Fact]
    public void NoPathIntoAClosedCellOrWithoutAGrid()
    {
        // In order: a walled-in target cell, a target on a wall tile, a start off the grid, and no
        // grid at all. Each gives an empty path.
        Assert.Empty(Grid().findVectorPath(new Vector3(0.5f, 0.5f), new Vector2(4.5f, 0.5f), true));
        Assert.Empty(Grid().findVectorPath(new Vector3(0.5f, 0.5f), new Vector2(2.5f, 0.5f), true));
        Assert.Empty(Grid().findVectorPath(new Vector3(-3f, 0.5f), new Vector2(1.5f, 0.5f), true));
        Assert.Empty(Grid(false).findVectorPath(new Vector3(0.5f, 0.5f), new Vector2(1.5f, 0.5f), true));
    }

    /// <summary>
    /// A door counts as closed while its collider is enabled and blocks the way.
    /// </summary>
    static bool Closed(string door) => GameObject.Find(door).GetComponent<BoxCollider2D>().enabled;

    [Fact]
    public void ARoomFightsTheEnemiesInItAndKeepsItsDoorsOpenOnceCleared()
    {
        Game.Play("Temple Dungeon");
        var outside = GameObject.Find("AHPTrooper");
        Game.Put(outside, 24.5f, 0);
        Game.Put(Game.Hero, 16, 0);
        Game.Wait(2);
        // Entering the room with enemies in it closes both doors.
        Assert.True(Closed("Door 1W") && Closed("Door 1E"));
        foreach (var e in GameObject.Find("Room 1").GetComponentsInChildren<Enemy>()) if (e.gameObject != outside) e.getHit(99);
        // Every Room 1 child except the moved trooper is killed, and the doors open. So the
        // trooper standing outside no longer counts toward the fight.
        Assert.False(Closed("Door 1W") || Closed("Door 1E"));
        Game.Wait(60);
        Game.Put(Game.Hero, 7.5f, 0);
        Game.Wait(2);
        Game.Put(Game.Hero, 16, 0);
        Game.Wait(2);
        // Going back into a cleared room leaves the doors open, plays no close sound, and starts
        // no fight.
        Assert.False(Closed("Door 1W") || Closed("Door 1E"));
        Assert.Equal(0, Game.Sounds("doorClose"));
        Assert.False(Game.Hero.GetComponent<PlayerController>().getIsFighting());
    }

    [Fact]
    public void DoorsCloseWithASoundAndOpenWithOrWithoutOne()
    {
        Game.Play("Temple Dungeon");
        var door = GameObject.Find("Door 2W").GetComponent<Door>();
        door.changeState("ACTIVE");
        Assert.True(Closed("Door 2W"));
        // ACTIVE shuts the door with its close animation and one close sound.
        Assert.Equal(("door_close", 1), (door.GetComponent<Animator>().lastPlayed, Game.Sounds("doorClose")));
        door.changeState("NEVER");
        Assert.False(Closed("Door 2W"));
        // NEVER opens the door with the idle animation and no open sound.
        Assert.Equal(("door_idle", 0), (door.GetComponent<Animator>().lastPlayed, Game.Sounds("doorOpen")));
        door.changeState("ACTIVE");
        door.changeState("IDLE");
        Assert.False(Closed("Door 2W"));
        // IDLE after ACTIVE opens the door with its open animation and one open sound.
        Assert.Equal(("door_open", 1), (door.GetComponent<Animator>().lastPlayed, Game.Sounds("doorOpen")));
    }
}

