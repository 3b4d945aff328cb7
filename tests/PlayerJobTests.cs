/*
 * Plays the first rooms of "Temple Dungeon" with scripted keys and mouse aims, and checks what the
 * templar does. Covered are movement, shooting and reloading, the Q laser, the Fire2 drag, the F
 * teleport, the 1 recall, the X ultimate, the force bar, damage and upgrades. The tests mostly
 * read state through the LevelInfo and PlayerStats singletons. They often set private upgrade
 * levels directly through Make.Set instead of buying them, which changes stats without spending
 * essence or touching current health. Enemies are moved and held in place beside the templar so
 * that shots and blasts land predictably.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// What the templar does, in the dungeon's start room and its first fight room
public class PlayerJobTests
{
    /// <summary>
    /// Short handles on the two singletons that every test reads and writes.
    /// </summary>
    static LevelInfo Info => LevelInfo.Instance;
    static PlayerStats Stats => PlayerStats.Instance;
    static GameObject Enemy(string name) => GameObject.Find(name);

    // keeps an enemy standing where it is put, as a drag would
    static void Hold(GameObject enemy)
    {
        // The enemy is immobilized and its velocity zeroed in the same step, so it neither walks
        // off nor drifts on leftover momentum.
        enemy.GetComponent<Enemy>().immobilize(3);
        enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    [Fact]
    public void WasdMovesAtTheUpgradedSpeedWhileTheWeaponFaceAndCameraFollowTheMouse()
    {
        Game.Play("Temple Dungeon");
        Game.Run("aim 0 3", "hold D 30");
        // 30 waits of D at the base speed of 300 carry the templar about 2.5 units right, with no
        // vertical drift.
        Assert.InRange(Game.HeroPos.x, 2.3f, 2.7f);
        Assert.Equal(0, Game.HeroPos.y, 2);
        Assert.True(Game.Sounds("step1") > 0);
        Game.Wait(2);
        // The expected weapon angle points local up from the templar toward the cursor at (0, 3).
        // For example, at x = 2.5, Atan2(3, -2.5) is about 129.8°, and minus 90 gives about 39.8°.
        float angle = Mathf.Atan2(3, -Game.HeroPos.x) * Mathf.Rad2Deg - 90;
        Assert.Equal(angle, Game.Hero.transform.Find("FireObject").eulerAngles.z, 1);
        Assert.Equal(0.5f, Game.Hero.GetComponent<Animator>().GetFloat("faceDir"));
        Assert.Equal(-1f, Game.Hero.transform.Find("FireObject").localScale.x);
        // The camera target sits halfway between the templar and the cursor.
        Assert.Equal((Game.HeroPos + new Vector2(0, 3)) / 2, (Vector2)GameObject.Find("CameraPos").transform.position);

        Stats.PlayerEssence = 10;
        // 10 essence buys speed level 1, raising the speed from 300 to 345.
        Assert.True(Stats.IncreaseSpeed());
        float x = Game.HeroPos.x;
        Game.Run("aim 3 -3", "hold A 30", "wait 2");
        // The same 30 waits now cover about 2.5 × 345 / 300 ≈ 2.875 units, which falls within 2.8
        // to 2.95.
        Assert.InRange(x - Game.HeroPos.x, 2.8f, 2.95f);
        Assert.Equal(2f, Game.Hero.GetComponent<Animator>().GetFloat("faceDir"));
        Assert.Equal(1f, Game.Hero.transform.Find("FireObject").localScale.x);
    }

    [Fact]
    public void Fire1ShootsAtTheFireRateReloadsOnROrAnEmptyClipAndBulletsHurtEnemies()
    {
        Game.Play("Temple Dungeon");
        Game.Run("aim 3 0", "wait 2", "hold Fire1 60");
        // 60 waits of held fire use 4 of the 12 rounds.
        Assert.Equal("8/..", Game.Text("Ammo"));
        Game.Run("press R", "wait 1");
        Assert.True(Game.Hero.transform.Find("Reload Bar").gameObject.activeSelf);
        Game.Wait(50);
        // Reloading takes between about 51 and 66 waits after R. At 50 the clip is unchanged, and
        // at 65 it is full and the bar hidden.
        Assert.Equal("8/..", Game.Text("Ammo"));
        Game.Wait(15);
        Assert.Equal("12/..", Game.Text("Ammo"));
        Assert.False(Game.Hero.transform.Find("Reload Bar").gameObject.activeSelf);

        // Force level 3 gives a 0.2 double-shot chance (see the stats table in RuleTests).
        Make.Set(Stats, "forceLevels", 3);
        List<GameObject> pool = BulletPool.Instance.poolDict["Bullet"].ToList();
        int spawned = 0;
        Engine.SetInput("Fire1", true);
        for (int i = 0; i < 180; i++)
        {
            bool[] before = pool.Select(b => b.activeSelf).ToArray();
            Game.Wait(1);
            // A bullet counts as spawned when it is active now but was not before the wait, so
            // each pool activation is counted once.
            spawned += pool.Where((b, k) => b.activeSelf && !before[k]).Count();
        }
        Engine.SetInput("Fire1", false);
        Assert.Equal("0/..", Game.Text("Ammo"));
        Game.Wait(65);
        Assert.Equal("12/..", Game.Text("Ammo"));
        // At 4 rounds per 60 waits, 180 waits use up just the 12-round clip. So more than 12 new
        // bullets means some rounds put out two.
        Assert.True(spawned > 12);

        Game.Put(Game.Hero, 14, 0.5f);
        Game.Put(Enemy("BurstTrooper"), 18, 0.5f);
        Hold(Enemy("BurstTrooper"));
        Game.Run("aim 20 0.5", "wait 2", "hold Fire1 40", "wait 40");
        Assert.True(Game.Health(Enemy("BurstTrooper")) < 6);
    }

    [Fact]
    public void QFiresThePistolsExplodingLaserForForceThenWaitsOutItsCooldown()
    {
        Game.Play("Temple Dungeon");
        Game.Put(Game.Hero, 14, 0.5f);
        Game.Put(Enemy("BurstTrooper"), 18, 0.5f);
        Hold(Enemy("BurstTrooper"));
        Game.Run("aim 20 0.5", "wait 2", "press Q", "wait 1");
        // Q spends 30 of the 150 force, and the cooldown display starts at 5.
        Assert.Equal(120, Info.getForceBar());
        Assert.Equal("5", Game.Text("Weapon Ability/Cooldown"));
        Game.Run("press Q", "wait 1");
        // A second Q during the cooldown spends nothing.
        Assert.Equal(120, Info.getForceBar());
        var shake = GameObject.Find("Virtual Camera").GetComponent<Cinemachine.CinemachineBasicMultiChannelPerlin>();
        float strongest = 0;
        // The peak camera shake is tracked over 90 waits, because the explosion's gain rises and
        // falls within that time.
        for (int i = 0; i < 90; i++, Game.Wait(1)) strongest = Mathf.Max(strongest, shake.m_AmplitudeGain);
        Assert.Equal(6, strongest);
        // The laser and its explosion take the held trooper down to 1 health.
        Assert.Equal(1, Game.Health(Enemy("BurstTrooper")));
        Assert.NotNull(GameObject.Find("Soot1(Clone)") ?? GameObject.Find("Soot2(Clone)"));
        Game.Wait(250);
        // After 250 more waits the cooldown text is gone, and the next Q spends force again.
        Assert.Null(Game.Ui<Text>("Weapon Ability/Cooldown"));
        Game.Run("press Q", "wait 1");
        Assert.True(Info.getForceBar() < 130);
    }

    [Fact]
    public void HoldingFire2OnAnObjectDragsItTowardTheCursorForForce()
    {
        Game.Play("Temple Dungeon");
        Game.Put(Game.Hero, 11, 0);
        GameObject barrel = GameObject.Find("Barrel");
        // The aim grabs the barrel near (13, 3) while Fire2 is down, then drags it down toward
        // (13, 0) before release.
        Game.Run("aim 13 3", "wait 2", "down Fire2", "wait 2", "aim 13 0", "wait 40", "up Fire2", "wait 30");
        Assert.InRange(barrel.transform.position.y, -0.5f, 1f);
        Assert.InRange(barrel.transform.position.x, 12.5f, 13.5f);
        // Holding the drag costs between 15 and 25 force out of 150.
        Assert.InRange(Info.getForceBar(), 125, 135);
        Assert.Equal("abilityUse", GameObject.Find("Hold Ability").GetComponent<Animator>().lastPlayed);

        // At (3, 3) there is no object under the cursor, so the same drag leaves the barrel where
        // it is.
        Game.Run("aim 3 3", "wait 2", "down Fire2", "wait 2", "aim 3 0", "wait 40", "up Fire2");
        Assert.InRange(barrel.transform.position.y, -0.5f, 1f);
    }

    [Fact]
    public void FTeleportsToTheCursorOnTheFloorWithinRangeThenCoolsDownHalfAsLongAtSpeedThree()
    {
        Game.Play("Temple Dungeon");
        Game.Run("aim 3 2", "wait 2", "press F", "wait 2");
        // F costs 15 force, and the templar vanishes before reappearing.
        Assert.Equal(135, Info.getForceBar());
        Assert.True(Game.Hero.GetComponent<PlayerController>().isVanished());
        Game.Wait(65);
        Vector2 landed = new Vector2(3, 2);
        Assert.Equal(landed, Game.HeroPos);
        Game.Run("aim -3 -2", "wait 2", "press F", "wait 70");
        // A second F within the cooldown does nothing, so the templar stays where it landed.
        Assert.Equal(landed, Game.HeroPos);
        Game.Wait(240);
        Game.Run("press F", "wait 70");
        // The cursor at (-3, -2) is about 7.2 units from (3, 2). The templar moves exactly 4
        // toward it, and the force drops by another 15 to 120.
        Assert.Equal(4, (Game.HeroPos - landed).magnitude, 2);
        Assert.Equal(120, Info.getForceBar());

        // Speed level 3 sets BlinkSpeed to 0.5, so the waits between teleports below are shorter
        // than the 240 needed above.
        Make.Set(Stats, "speedLevels", 3);
        Game.Run("wait 300", "aim 1 -9", "wait 2", "press F", "wait 40");
        // Aiming at y = -9 still lands the templar between -4 and -3, not at the cursor.
        Assert.InRange(Game.HeroPos.y, -4, -3);
        Vector2 from = Game.HeroPos;
        Game.Run("wait 120", "aim 0 0", "wait 2", "press F", "wait 40");
        Assert.NotEqual(from, Game.HeroPos);

        Game.Put(Game.Hero, 20.5f, 0);
        Game.Run("wait 200", "aim 24.5 0", "wait 2", "press F", "wait 70");
        // A teleport into the first fight room lands between x = 18 and 22 and starts the fight.
        Assert.True(Game.Hero.GetComponent<PlayerController>().getIsFighting());
        Assert.InRange(Game.HeroPos.x, 18, 22);
    }

    [Fact]
    public void OneRecallsTheTemplarToTheStartButNotWhileFighting()
    {
        Game.Play("Temple Dungeon");
        Game.Run("hold D,W 40", "press Alpha1", "wait 2");
        Assert.True(Game.Hero.GetComponent<PlayerController>().isVanished());
        Game.Wait(70);
        // After the vanish, the recall puts the templar exactly at the origin.
        Assert.Equal(Vector2.zero, Game.HeroPos);
        Game.Wait(120);
        Game.Put(Game.Hero, 12, 0);
        Game.Wait(5);
        Assert.True(Game.Hero.GetComponent<PlayerController>().getIsFighting());
        // While fighting, the recall key is ignored.
        Game.Run("press Alpha1", "wait 80");
        Assert.NotEqual(Vector2.zero, Game.HeroPos);
    }

    [Fact]
    public void XAtForceLevelFiveReleasesShockwavesAndRingsOfShotsWhileInvincible()
    {
        Game.Play("Temple Dungeon");
        Stats.PlayerEssence = 9999;
        // Five force upgrades reach level 5, which unlocks the ult and shows its icon.
        for (int i = 0; i < 5; i++) Stats.IncreaseForce();
        Game.Wait(1);
        Assert.NotNull(GameObject.Find("Ult Ability"));
        Game.Put(Game.Hero, 14, 0.5f);
        Game.Put(Enemy("BurstTrooper"), 15, 0.5f);
        Hold(Enemy("BurstTrooper"));
        Game.Run("press X", "wait 1");
        // X spends 120 of the 150 force.
        Assert.Equal(30, Info.getForceBar());
        // Invincibility is extended about 2.1 to 2.2 seconds past the current time, so the damage
        // below is ignored.
        Assert.InRange(Info.nextInvincTime - Time.time, 2.1f, 2.2f);
        Assert.NotNull(GameObject.Find("Shockwave(Clone)"));
        Assert.True(BulletPool.Instance.poolDict["Bullet"].Count(b => b.activeSelf) >= 15);
        Info.takeDamage();
        Assert.Equal(6, Info.getPlayerHealth());
        Assert.True(Game.Health(Enemy("BurstTrooper")) < 6);
        Game.Run("wait 60", "press X", "wait 1");
        // A second X with only 30 force left spends nothing.
        Assert.Equal(30, Info.getForceBar());
    }

    [Fact]
    public void TheForceBarShowsSpendingFlashesWhenShortRegainsOnKillsWithItsMultiplierAndMarksTheUltCost()
    {
        Game.Play("Temple Dungeon");
        RectTransform fill = GameObject.Find("Fill").GetComponent<RectTransform>();
        Game.Run("aim 2 0", "wait 2", "press F", "wait 1");
        // Spending 15 force moves the fill's right edge 30 left, which is 2 per force point.
        Assert.Equal(-30, fill.offsetMax.x, 2);
        Make.Set(Info, "forceBar", 5f);
        Game.Run("wait 80", "press Q");
        // With 5 force, Q's cost of 30 is refused and the fill turns this dark red.
        Assert.Equal(5, Info.getForceBar());
        Assert.Equal(new Color(124 / 255f, 0, 30 / 255f, 1), GameObject.Find("Fill").GetComponent<Image>().color);
        Enemy("Trooper").GetComponent<Enemy>().getHit(9);
        // A kill adds 10 at multiplier 1 (5 to 15). After force level 1, the next kill adds 10 ×
        // 1.5 = 15 (15 to 30).
        Assert.Equal(15, Info.getForceBar());
        Stats.PlayerEssence = 9999;
        Stats.IncreaseForce();
        Enemy("AHPTrooper").GetComponent<Enemy>().getHit(9);
        Assert.Equal(30, Info.getForceBar());

        Make.Set(Stats, "healthLevels", 4);
        Make.Set(Info, "forceBar", 150f);
        Make.Set(Info, "playerHealth", 3);
        Enemy("ShotgunTrooper").GetComponent<Enemy>().getHit(9);
        // Health level 4 unlocks lifesteal. With a full bar, each kill here heals one point: 3 to
        // 4, then 4 to 5.
        Assert.Equal(4, Info.getPlayerHealth());
        Enemy("BatonTrooper").GetComponent<Enemy>().getHit(9);
        Assert.Equal(5, Info.getPlayerHealth());

        for (int i = 0; i < 4; i++) Stats.IncreaseForce();
        Game.Wait(2);
        RectTransform mark = GameObject.Find("Ult Cost Indicator").GetComponent<RectTransform>();
        // Once the ult is unlocked at force level 5, its cost marker sits at anchored x = 90.
        Assert.Equal(90, mark.anchoredPosition.x, 2);
    }

    [Fact]
    public void EnemyShotsHurtThenBlinkInvincibleRetaliateDodgeAndTheLastHeartEndsInDeath()
    {
        Game.Play("Temple Dungeon");
        GameObject shot = Shoot();
        Game.Wait(20);
        // One enemy shot takes 6 to 5 health, and the shot is deactivated on hit.
        Assert.Equal(5, Info.getPlayerHealth());
        Assert.False(shot.activeSelf);
        Assert.True(Info.isInvinc);
        // 5 health leaves exactly one half-heart icon in the health bar.
        Assert.Single(GameObject.Find("HealthBar").GetComponentsInChildren<Image>(), h => h.name == "HalfHeart(Clone)");
        // Over 12 waits the sprite's alpha reaches both 0 and 1, which shows the blink during
        // invincibility.
        float[] alphas = Enumerable.Range(0, 12).Select(i => { Game.Wait(1); return Game.Hero.GetComponent<SpriteRenderer>().color.a; }).ToArray();
        Assert.Contains(0f, alphas);
        Assert.Contains(1f, alphas);
        Shoot();
        Game.Wait(20);
        // A second shot during invincibility does no damage.
        Assert.Equal(5, Info.getPlayerHealth());
        Game.Wait(90);

        // Health level 2 turns on retaliation without changing current health, which stays at 5.
        Make.Set(Stats, "healthLevels", 2);
        Shoot();
        Game.Wait(20);
        Assert.Equal(4, Info.getPlayerHealth());
        // The hit (5 to 4) releases at least 15 of the templar's own bullets.
        Assert.True(BulletPool.Instance.poolDict["Bullet"].Count(b => b.activeSelf) >= 15);
        Game.Wait(110);

        Make.Set(Stats, "speedLevels", 5);
        shot = Shoot();
        Game.Wait(1);
        // Speed level 5 gives a 0.5 dodge chance. With the shot's roll set to 0.1, the hit is
        // dodged: health stays 4 and the dodge text appears.
        Make.Set(shot.GetComponent<Bomb>(), "roll", 0.1f);
        Game.Wait(20);
        Assert.Equal(4, Info.getPlayerHealth());
        Assert.NotNull(GameObject.Find("DodgeText(Clone)"));

        Make.Set(Info, "playerHealth", 1);
        Make.Set(Stats, "speedLevels", 0);
        Shoot();
        Game.Wait(150);
        // With speed reset to 0 there is no dodge, so a hit on the last point of health ends in
        // the Death scene.
        Assert.Equal("Death", Engine.ActiveScene);
    }

    // an enemy's shot from below the templar
    static GameObject Shoot() => BulletPool.Instance.spawnFromPool("EnemyBullet", Game.HeroPos + new Vector2(0, -1.5f), 6, Quaternion.identity);

    [Fact]
    public void BOpensTheUpgradesWhilePausedToBuyWithEssenceUpToMaxAndUnlocksTheUlt()
    {
        Game.Play("Temple Dungeon");
        Stats.PlayerEssence = 30;
        Game.Run("press B", "wait 1");
        Assert.True(Info.getPaused());
        // Opening the upgrades both pauses the level and sets the time scale to 0.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("Essence: 30", Game.Text("Essence"));
        Assert.Equal("20", Game.Text("Health Option/Buy Button/Cost"));
        Assert.Equal("LVL 0", Game.Text("Health Option/Level"));
        var upgrades = GameObject.Find("Achievements").GetComponent<Achievements>();
        Game.Run("hover Force Option");
        // Hovering an option previews its next level and description in green, and for force it
        // also shows the ult popup.
        Assert.Equal("LVL <color=green>1</color>", Game.Text("Force Option/Level"));
        Assert.StartsWith("<color=green>Increase mana gain by 50%.</color>", Game.Text("Force Option/Description"));
        Assert.NotNull(Game.Ui<Text>("Ult Popup"));
        Game.Run("hover");
        Assert.Equal("LVL 0", Game.Text("Force Option/Level"));
        Assert.Null(Game.Ui<Text>("Ult Popup"));
        Game.Run("click Health Option/Buy Button");
        Assert.Equal(10, Stats.PlayerEssence);
        // Buying health level 1 costs 20 (30 to 10) and raises health from 6 to 8.
        Assert.Equal(8, Info.getPlayerHealth());
        Assert.Equal("LVL 1", Game.Text("Health Option/Level"));
        Assert.False(Game.Ui<Button>("Force Option/Buy Button").interactable);
        // With 10 essence left, the force upgrade at 20 is greyed out and cannot be clicked.
        Assert.Equal("<color=grey>20</color>", Game.Text("Force Option/Buy Button/Cost"));

        Stats.PlayerEssence = 9999;
        // Essence is set directly here, so the screen is refreshed by hand before the next clicks
        // read it.
        upgrades.updateUI();
        for (int i = 0; i < 4; i++) Game.Run("click Health Option/Buy Button");
        // Four more buys reach health level 5, where the cost shows a grey MAX and the button is
        // disabled.
        Assert.Equal("<color=grey>MAX</color>", Game.Text("Health Option/Buy Button/Cost"));
        Assert.False(Game.Ui<Button>("Health Option/Buy Button").interactable);
        for (int i = 0; i < 5; i++) Game.Run("click Force Option/Buy Button");
        Assert.NotNull(GameObject.Find("Ult Ability"));

        Game.Run("press B", "wait 1");
        Assert.Null(GameObject.Find("Achievements"));
        Assert.False(Info.getPaused());
        // B again closes the upgrades, unpauses, and restores the time scale to 1.
        Assert.Equal(1, Time.timeScale);
    }
}
