using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 4-13: what the templar does, in the dungeon's start room and its first fight room
public class PlayerJobTests
{
    static LevelInfo Info => LevelInfo.Instance;
    static PlayerStats Stats => PlayerStats.Instance;
    static GameObject Enemy(string name) => GameObject.Find(name);

    // keeps an enemy standing where it is put, as a drag would
    static void Hold(GameObject enemy)
    {
        enemy.GetComponent<Enemy>().immobilize(3);
        enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    [Fact]
    public void WasdMovesAtTheUpgradedSpeedWhileTheWeaponFaceAndCameraFollowTheMouse()
    {
        Game.Play("Temple Dungeon");
        Game.Run("aim 0 3", "hold D 30");
        Assert.InRange(Game.HeroPos.x, 2.3f, 2.7f);
        Assert.Equal(0, Game.HeroPos.y, 2);
        Assert.True(Game.Sounds("step1") > 0);
        Game.Wait(2);
        float angle = Mathf.Atan2(3, -Game.HeroPos.x) * Mathf.Rad2Deg - 90;
        Assert.Equal(angle, Game.Hero.transform.Find("FireObject").eulerAngles.z, 1);
        Assert.Equal(0.5f, Game.Hero.GetComponent<Animator>().GetFloat("faceDir"));
        Assert.Equal(-1f, Game.Hero.transform.Find("FireObject").localScale.x);
        Assert.Equal((Game.HeroPos + new Vector2(0, 3)) / 2, (Vector2)GameObject.Find("CameraPos").transform.position);

        Stats.PlayerEssence = 10;
        Assert.True(Stats.IncreaseSpeed());
        float x = Game.HeroPos.x;
        Game.Run("aim 3 -3", "hold A 30", "wait 2");
        Assert.InRange(x - Game.HeroPos.x, 2.8f, 2.95f);
        Assert.Equal(2f, Game.Hero.GetComponent<Animator>().GetFloat("faceDir"));
        Assert.Equal(1f, Game.Hero.transform.Find("FireObject").localScale.x);
    }

    [Fact]
    public void Fire1ShootsAtTheFireRateReloadsOnROrAnEmptyClipAndBulletsHurtEnemies()
    {
        Game.Play("Temple Dungeon");
        Game.Run("aim 3 0", "wait 2", "hold Fire1 60");
        Assert.Equal("8/..", Game.Text("Ammo"));
        Game.Run("press R", "wait 1");
        Assert.True(Game.Hero.transform.Find("Reload Bar").gameObject.activeSelf);
        Game.Wait(50);
        Assert.Equal("8/..", Game.Text("Ammo"));
        Game.Wait(15);
        Assert.Equal("12/..", Game.Text("Ammo"));
        Assert.False(Game.Hero.transform.Find("Reload Bar").gameObject.activeSelf);

        Make.Set(Stats, "forceLevels", 3);
        List<GameObject> pool = BulletPool.Instance.poolDict["Bullet"].ToList();
        int spawned = 0;
        Engine.SetInput("Fire1", true);
        for (int i = 0; i < 180; i++)
        {
            bool[] before = pool.Select(b => b.activeSelf).ToArray();
            Game.Wait(1);
            spawned += pool.Where((b, k) => b.activeSelf && !before[k]).Count();
        }
        Engine.SetInput("Fire1", false);
        Assert.Equal("0/..", Game.Text("Ammo"));
        Game.Wait(65);
        Assert.Equal("12/..", Game.Text("Ammo"));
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
        Assert.Equal(120, Info.getForceBar());
        Assert.Equal("5", Game.Text("Weapon Ability/Cooldown"));
        Game.Run("press Q", "wait 1");
        Assert.Equal(120, Info.getForceBar());
        var shake = GameObject.Find("Virtual Camera").GetComponent<Cinemachine.CinemachineBasicMultiChannelPerlin>();
        float strongest = 0;
        for (int i = 0; i < 90; i++, Game.Wait(1)) strongest = Mathf.Max(strongest, shake.m_AmplitudeGain);
        Assert.Equal(6, strongest);
        Assert.Equal(1, Game.Health(Enemy("BurstTrooper")));
        Assert.NotNull(GameObject.Find("Soot1(Clone)") ?? GameObject.Find("Soot2(Clone)"));
        Game.Wait(250);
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
        Game.Run("aim 13 3", "wait 2", "down Fire2", "wait 2", "aim 13 0", "wait 40", "up Fire2", "wait 30");
        Assert.InRange(barrel.transform.position.y, -0.5f, 1f);
        Assert.InRange(barrel.transform.position.x, 12.5f, 13.5f);
        Assert.True(Info.getForceBar() < 150);
        Assert.Equal("abilityUse", GameObject.Find("Hold Ability").GetComponent<Animator>().lastPlayed);

        Game.Run("aim 3 3", "wait 2", "down Fire2", "wait 2", "aim 3 0", "wait 40", "up Fire2");
        Assert.InRange(barrel.transform.position.y, -0.5f, 1f);
    }

    [Fact]
    public void FTeleportsToTheCursorOnTheFloorWithinRangeThenCoolsDownHalfAsLongAtSpeedThree()
    {
        Game.Play("Temple Dungeon");
        Game.Run("aim 3 2", "wait 2", "press F", "wait 2");
        Assert.Equal(135, Info.getForceBar());
        Assert.True(Game.Hero.GetComponent<PlayerController>().isVanished());
        Game.Wait(65);
        Vector2 landed = new Vector2(3, 2) - new Vector2(3, 2).normalized / 3;
        Assert.Equal(landed, Game.HeroPos);
        Game.Run("aim -3 -2", "wait 2", "press F", "wait 70");
        Assert.Equal(landed, Game.HeroPos);
        Game.Wait(240);
        Game.Run("press F", "wait 70");
        Assert.Equal(4 - 1f / 3, (Game.HeroPos - landed).magnitude, 2);
        Assert.Equal(120, Info.getForceBar());

        Make.Set(Stats, "speedLevels", 3);
        Game.Run("wait 300", "aim 1 -9", "wait 2", "press F", "wait 40");
        Assert.InRange(Game.HeroPos.y, -4, -3);
        Vector2 from = Game.HeroPos;
        Game.Run("wait 120", "aim 0 0", "wait 2", "press F", "wait 40");
        Assert.NotEqual(from, Game.HeroPos);
    }

    [Fact]
    public void OneRecallsTheTemplarToTheStartButNotWhileFighting()
    {
        Game.Play("Temple Dungeon");
        Game.Run("hold D,W 40", "press Alpha1", "wait 2");
        Assert.True(Game.Hero.GetComponent<PlayerController>().isVanished());
        Game.Wait(70);
        Assert.Equal(Vector2.zero, Game.HeroPos);
        Game.Wait(120);
        Game.Put(Game.Hero, 12, 0);
        Game.Wait(5);
        Assert.True(Game.Hero.GetComponent<PlayerController>().getIsFighting());
        Game.Run("press Alpha1", "wait 80");
        Assert.NotEqual(Vector2.zero, Game.HeroPos);
    }
}
