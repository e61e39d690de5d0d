/*
 * Tests play inside level 1: wave countdown and advance, building by tap or drag, each turret
 * type's effect, upgrading and selling, shoot priority, the main target, the gas and bomb bought
 * with saved experience, and difficulty scaling. Coordinates are world positions. Build taps a
 * cell, picks a type and confirms. 42.75 is a first-wave enemy's starting health in the default
 * difficulty, as the first test asserts, so any lower health means a hit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelJobTests : GameTest
{
    /// <summary>
    /// Shorthand for the enemy conditions passed to WaitFor.
    /// </summary>
    static bool Any(System.Func<Enemy, bool> test) => Enemies.Any(test);

    [Fact]
    public void WavesCountDownPageTheirGroupsAndAdvance()
    {
        Start();
        // Enough experience for the bomb tapped at 7.2, -4 below, which clears wave 1 so that the
        // counter advances to wave 2.
        US.ins.iExp = 1000;
        US.ins.SaveSettings();
        PlayLevel1();
        Assert.Equal("Wave 1 of 2", Text("txWaveNo"));
        // Wave 1 counts down from 5. Two seconds in, the info panel shows the wave's group: 4
        // enemies with 168 total health.
        Assert.Equal("Wave starts in 5", Text("txWaveSec"));
        Do("wait 2");
        Assert.Equal("Count : 4", Text("txCount"));
        Assert.Equal("T.HP:168", Text("txHp"));
        Assert.Contains(Show(), l => l.StartsWith("sprite PoolWayArrow/"));
        Do("wait 4");
        var suv = Assert.Single(Enemies);
        // The first enemy moves at 0.9025 per second, has 42.75 health and has entered from the
        // left at y 2.5.
        Assert.Equal(0.9025f, suv.GetCurrentSpeed(), 4);
        Assert.Equal(42.75f, suv.fHealth, 3);
        Assert.True(suv.transform.position.x > -8.5f && suv.transform.position.y == 2.5f);
        Do("wait 4", "tap 7.2 -4");
        Assert.True(WaitFor(() => Text("txWaveNo") == "Wave 2 of 2", 5));
    }

    [Fact]
    public void TappingAnEmptyCellBuildsForItsPrice()
    {
        Start();
        PlayLevel1();
        // Closing the build menu without choosing a type builds nothing.
        Do("tap -2.5 1.5", "click BtnHvNewCloseClick");
        Assert.False(Shown("button", "BtnHvNewGunClick"));
        // With 30 coins Plasma is disabled, while Slow can be picked and then cancelled at the
        // confirm step.
        Level.ins.SetCoin(30);
        Do("tap -2.5 1.5");
        Assert.Equal("button BtnHvNewPlasmaClick is disabled", Assert.Single(Do("click BtnHvNewPlasmaClick")));
        Do("click BtnHvNewSlowClick", "click BtnHvNewConfCloseClick");
        Assert.DoesNotContain(Show(), l => l.StartsWith("sprite PoolTur"));
        Build("Gun", -2.5f, 1.5f);
        Do("wait 1");
        // A Gun costs 10: 30 − 10 leaves 20 coins.
        Assert.Equal("20", Text("txCoin"));
        Assert.Contains("sprite PoolTurGun/TurGun(Clone) (-2.50, 1.50)", Show());
        Assert.Equal(ParcelMngr.ParcelStates.Turret, ParcelMngr.ins.listParcelRow[6].listParcel[5].state);
    }

    [Fact]
    public void DraggingFromTheBarBuysOneCellAboveTheFinger()
    {
        Start();
        PlayLevel1();
        // Drags ending at -1.5, 1.2 and at 9.5, 0 build nothing and spend nothing.
        Do("drag -7.2 -4 -1.5 1.2", "drag -7.2 -4 9.5 0", "wait 1");
        Assert.Equal("1000", Text("txCoin"));
        Assert.DoesNotContain(Show(), l => l.StartsWith("sprite PoolTur"));
        // Dropping at -2.8, 0.2 builds on the cell above the finger, centred at -2.5, 1.5, for 10
        // coins, and removes the hover preview.
        Do("drag -7.2 -4 -2.8 0.2", "wait 1");
        Assert.Equal("990", Text("txCoin"));
        Assert.Contains("sprite PoolTurGun/TurGun(Clone) (-2.50, 1.50)", Show());
        Assert.False(Shown("sprite", "HoverTurret"));
    }

    [Fact]
    public void GunKillsForCoinsAndExperience()
    {
        Start();
        PlayLevel1();
        Build("Gun", -2.5f, 1.5f);
        Assert.True(WaitFor(() => Any(e => e.fHealth < 42.75f), 20));
        // The first hit takes exactly 4 health: 42.75 down to 38.75.
        Assert.Contains(Enemies, e => System.Math.Abs(e.fHealth - 38.75f) < 0.01f);
        Assert.True(Shown("audio", "SoundMngr/MachGun"));
        // Pausing also silences the gun sound.
        Do("click BtnPauseClick");
        Assert.False(Shown("audio", "SoundMngr/MachGun"));
        Do("click BtnPlayClick", "wait 15");
        Assert.True(int.Parse(Text("txCoin")) > 990);
        Assert.NotEqual("0+0", Text("txExp"));
    }

    [Fact]
    public void GunDoesLessDamageToTanks()
    {
        Start(true);
        // These designer prefs start the level at wave 2 with 1000 coins.
        PlayerPrefs.SetInt("design_wave_no", 2);
        PlayerPrefs.SetInt("design_iCoin", 1000);
        Do("click LoadState", "click CloseScr0");
        Build("Gun", -6.5f, 1.5f);
        Do("click StartGame");
        Assert.True(WaitFor(() => Any(e => e.fHealth < e.enemyInfo.fHealth), 10));
        var tank = Enemies.First();
        Assert.Equal(EnemyInfo.EnemyTypes.TankA, tank.enemyInfo.enemyType);
        // A tank starts at 128.25 health, and a gun hit takes only 2.8 from it, against 4 from a
        // first-wave enemy.
        Assert.Equal(128.25f - 2.8f, tank.fHealth, 2);
    }

    [Fact]
    public void IceSlowsAndTurnsEnemiesBlue()
    {
        Start();
        PlayLevel1();
        Build("Slow", -6.5f, 1.5f);
        Assert.True(WaitFor(() => Any(e => e.fSlowSec > 0), 15));
        var slowed = Enemies.First(e => e.fSlowSec > 0);
        // Ice multiplies speed by 0.7 while fSlowSec is positive and tints the sprite light blue.
        Assert.Equal(0.9025f * 0.7f, slowed.GetCurrentSpeed(), 4);
        Assert.Contains(Show(), l => l.StartsWith("sprite PoolEnemy/") && l.EndsWith("RGBA(0.580, 0.843, 1.000, 1.000)"));
    }

    [Fact]
    public void AcidDissolvesAndTurnsEnemiesGreen()
    {
        Start();
        PlayLevel1();
        Build("Acid", -6.5f, 1.5f);
        // Acid shows its own sprite and tints hit enemies pure green.
        Assert.True(WaitFor(() => Any(e => e.fAcidEffectTime > 0), 15));
        Assert.Contains(Show(), l => l.StartsWith("sprite PoolAcid/"));
        Assert.Contains(Show(), l => l.StartsWith("sprite PoolEnemy/") && l.EndsWith("RGBA(0.000, 1.000, 0.000, 1.000)"));
    }

    [Theory]
    [InlineData("Rocket")]
    [InlineData("Plasma")]
    public void RocketsAndPlasmaExplode(string type)
    {
        Start();
        PlayLevel1();
        Build(type, -6.5f, 1.5f);
        Assert.True(WaitFor(() => Show().Any(l => l.StartsWith("sprite Pool" + type + "/")), 15));
        Assert.True(WaitFor(() => Show().Any(l => l.StartsWith("sprite PoolExplosion/")), 5));
        Assert.True(WaitFor(() => !Show().Any(l => l.StartsWith("sprite PoolExplosion/")), 0.2f)); // 4 sprites at 30 fps
        // Pooled enemies are included, because an enemy killed by the blast may already be back in
        // the pool.
        Assert.Contains(Enemies.Concat(Level.ins.poolerEnemy.list.Select(g => g.GetComponent<Enemy>())), e => e.fHealth < 42.75f);
    }

    [Fact]
    public void FlameBurstsBurnEnemies()
    {
        Start();
        PlayLevel1();
        Build("Flame", -6.5f, 1.5f);
        Assert.True(WaitFor(() => Show().Any(l => l.StartsWith("sprite PoolFlame/")), 15));
        Assert.True(Shown("audio", "SoundMngr/Spray"));
        // Exactly one pooled flame is active now, so this burst can be tracked until it
        // deactivates.
        var burst = Level.ins.poolerFlame.list.Single(g => g.activeSelf);
        Assert.True(WaitFor(() => !burst.activeSelf, 0.2f)); // 5 sprites at 30 fps
        Assert.True(WaitFor(() => Any(e => e.fHealth < 42.75f), 1));
    }

    [Theory]
    [InlineData("FirstContact")]
    [InlineData("Weakest")]
    public void TeslaHitsTwoEnemiesAtOnce(string priority)
    {
        Start();
        PlayLevel1();
        // By 10 s several enemies are near each other; the game stays paused while the Tesla is
        // built and its priority is set.
        Do("wait 10", "click BtnPauseClick");
        Build("Tesla", -5.5f, 1.5f);
        Do("tap -5.5 1.5", "click BtnHvUpdSettingsClick", "wait 1.1", "click BtnTurSet" + priority, "wait 0.5", "click BtnPlayClick");
        Assert.True(WaitFor(() => Shown("sprite", "TeslaBolt0/Bolt") && Shown("sprite", "TeslaBolt1/Bolt"), 1));
        // With either priority, the two bolts leave exactly two enemies below starting health.
        Assert.Equal(2, Enemies.Count(e => e.fHealth < 42.75f));
    }

    [Fact]
    public void UpgradeTwiceThenSellForTheShownRefund()
    {
        Start();
        PlayLevel1();
        Build("Gun", -2.5f, 1.5f);
        Do("tap -2.5 1.5");
        // A new Gun shows an upgrade price of 9 and a refund of 5.
        Assert.Equal("9", Text("txUpdUpgrade"));
        Assert.Equal("-5", Text("txUpdDestroy"));
        // Two upgrades: 1000 − 10 − 9 − 8 = 973, so the second upgrade costs 8.
        Do("click BtnHvUpdUpgradeClick", "tap -2.5 1.5", "click BtnHvUpdUpgradeClick", "wait 1", "tap -2.5 1.5");
        Assert.Equal("973", Text("txCoin"));
        // After two upgrades no further upgrade is offered, and the refund shown is 14.
        Assert.Equal("button BtnHvUpdUpgradeClick is disabled", Assert.Single(Do("click BtnHvUpdUpgradeClick")));
        Assert.Equal("-14", Text("txUpdDestroy"));
        Do("click BtnHvUpdDestroyClick", "wait 1");
        // Selling returns the shown 14: 973 + 14 = 987.
        Assert.Equal("987", Text("txCoin"));
        Assert.DoesNotContain(Show(), l => l.StartsWith("sprite PoolTur"));
        // With 5 coins, less than a Gun's 10, the Gun button shows as disabled.
        Level.ins.SetCoin(5);
        Do("tap -2.5 1.5");
        Assert.True(Shown("button", "BtnHvNewGunClick disabled"));
    }

    [Fact]
    public void SettingsPanelSetsTheShootPriority()
    {
        Start();
        PlayLevel1();
        Build("Gun", -2.5f, 1.5f);
        Do("tap -2.5 1.5", "click BtnHvUpdSettingsClick", "wait 1.1");
        Assert.Equal("Little effect on Tanks", Text("txInf"));
        Assert.True(Shown("image", "BtnTurSetFirstContact/imgRadio"));
        // The radio mark moves to LastContact; the panel closes itself within 1.5 s, and the
        // turret keeps the new priority.
        Do("click BtnTurSetLastContact");
        Assert.True(Shown("image", "BtnTurSetLastContact/imgRadio"));
        Assert.False(Shown("image", "BtnTurSetFirstContact/imgRadio"));
        Do("wait 1.5");
        Assert.False(Shown("button", "BtnTurSetLastContact"));
        Assert.Equal(Turret.ShootPriority.LastContact, Level.ins.listTurretInGame[0].shootPriority);
        Assert.True(WaitFor(() => Enemies.Count > 1, 15));
        var (first, second) = (Enemies[0], Enemies[1]);
        Assert.True(WaitFor(() => second.fHealth < 42.75f, 15));
        Assert.True(first.gameObject.activeSelf, "the newest arrival is shot while the first is still alive");
    }

    [Fact]
    public void MainTargetTurnsRedAndIsShotFirst()
    {
        Start();
        PlayLevel1();
        // Tapping the bar at 2.4, -4 makes the first enemy the main target without building or
        // spending. Tapping it again below clears the target.
        Do("wait 10", "tap 2.4 -4", "wait 0.5");
        Assert.True(Level.ins.enemyMainTarget == Enemies[0]);
        Assert.Equal("1000", Text("txCoin"));
        Assert.DoesNotContain(Show(), l => l.StartsWith("sprite PoolTur"));
        Assert.Equal(Color.red, Enemies[0].GetComponent<SpriteRenderer>().color);
        Assert.True(Shown("sprite", "MainTarget"));
        Do("tap 3.6 -4");
        // Tapping at 3.6, -4 moves the main target to the fourth enemy.
        Assert.True(Level.ins.enemyMainTarget == Enemies[3]);
        Do("tap 2.4 -4");
        Assert.True(Level.ins.enemyMainTarget == null);
        Assert.Equal(Color.white, Enemies[3].GetComponent<SpriteRenderer>().color);
        var second = Enemies[1];
        var p = second.transform.position;
        // Tapping an enemy's own position also selects it as the main target.
        Do($"tap {p.x} {p.y}");
        Assert.True(Level.ins.enemyMainTarget == second);
        Build("Gun", -5.5f, 1.5f);
        Assert.True(WaitFor(() => Any(e => e.fHealth < 42.75f), 3));
        // The gun hits only the main target, even though it is the second enemy.
        Assert.Equal(second, Enemies.Single(e => e.fHealth < 42.75f));
    }

    [Fact]
    public void GasAcidIsPaidFromSavedExperienceAndBombStaysOffWhenShort()
    {
        Start();
        US.ins.iExp = 150;
        US.ins.SaveSettings();
        PlayLevel1();
        // At 150 experience the bomb icon is drawn at half alpha, and tapping it changes nothing.
        Assert.Contains("sprite MenuBottom/Bomb (7.20, -4.00) RGBA(1.000, 1.000, 1.000, 0.500)", Show());
        Do("wait 10", "tap 7.2 -4");
        Assert.Equal(4, Enemies.Count);
        Assert.Equal("150+0", Text("txExp"));
        // Gas acid at 6, -4 costs 125 of saved experience (150 down to 25) and hits every enemy on
        // the field.
        Do("tap 6 -4");
        Assert.All(Enemies, e => Assert.True(e.fAcidEffectTime > 0));
        Assert.Equal(25, US.ins.iExp);
        Assert.True(Shown("sprite", "GasAcidTime"));
    }

    [Fact]
    public void BombKillsEveryEnemyAndCoolsDown()
    {
        Start();
        US.ins.iExp = 500;
        US.ins.SaveSettings();
        PlayLevel1();
        // Tapping at 4.8, -4 halves every enemy's speed.
        Do("wait 10", "tap 4.8 -4");
        Assert.All(Enemies, e => Assert.Equal(0.9025f * 0.5f, e.GetCurrentSpeed(), 4));
        // Together with the bomb this spends 500 down to 225. Every enemy then dies within 3 s,
        // and the cooldown bar grows while the icon returns to half alpha.
        Do("tap 7.2 -4");
        Assert.Equal(225, US.ins.iExp);
        Assert.DoesNotContain(Show(), l => l.StartsWith("sprite PoolTur"));
        Assert.True(WaitFor(() => Enemies.Count == 0, 3));
        var bar = InputMngr.ins.srBombTime.transform;
        float before = bar.localScale.x;
        Do("wait 1");
        Assert.True(bar.localScale.x > before);
        Assert.Contains("sprite MenuBottom/Bomb (7.20, -4.00) RGBA(1.000, 1.000, 1.000, 0.500)", Show());
    }

    [Theory]
    [InlineData(US.LevelDifficulties.Normal, "T.HP:228", 1.1f)]
    [InlineData(US.LevelDifficulties.Veteran, "T.HP:260", 1.15f)]
    public void EnemyStatsScaleWithDifficulty(US.LevelDifficulties difficulty, string totalHp, float speed)
    {
        Start();
        US.ins.levelDifficulty = difficulty;
        US.ins.SaveSettings();
        PlayLevel1();
        Do("wait 2");
        Assert.Equal(totalHp, Text("txHp"));
        Assert.True(WaitFor(() => Enemies.Count > 0, 5));
        Assert.Equal(speed, Enemies[0].GetCurrentSpeed(), 4);
    }

    [Fact]
    public void TapsNearAnOpenMenuAreIgnoredAndOthersCloseIt()
    {
        Start();
        PlayLevel1();
        // While the build menu is open, a tap on a nearby cell is ignored. A tap farther away
        // closes the menu, and the next tap there opens it again.
        Do("tap -2.5 1.5", "tap -4.5 0.5");
        Assert.True(Shown("button", "BtnHvNewGunClick"));
        Do("tap 4.5 3.5");
        Assert.False(Shown("button", "BtnHvNewGunClick"));
        Do("tap 4.5 3.5");
        Assert.True(Shown("button", "BtnHvNewGunClick"));
    }
}
