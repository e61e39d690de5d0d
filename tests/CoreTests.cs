/*
 * Checks the saved settings object US and the turret price and research formulas. Each test
 * restarts through GameTest.Start, which resets static state but keeps the prefs file.
 */
using UnityEngine;
using Xunit;

public class UsTests : GameTest
{
    [Fact]
    public void UserMaxLevelOnlyGrows()
    {
        Start();
        // Saving a lower level after a higher one must keep the recorded maximum at 5.
        US.ins.iLevel = 5;
        US.ins.SaveSettings();
        US.ins.iLevel = 2;
        US.ins.SaveSettings();
        Assert.Equal(5, US.ins.iLevelUserMax);
    }

    [Fact]
    public void StarsAreKeptPerDifficultyAndTheLockIsShared()
    {
        Start();
        Assert.False(US.ins.GetLevelSaveObj(0, US.LevelDifficulties.Normal).bLocked);
        Assert.True(US.ins.GetLevelSaveObj(3, US.LevelDifficulties.Normal).bLocked);
        US.ins.SaveLevelSaveObj(new LevelSaveObj { iLevel = 3, levelDifficulty = US.LevelDifficulties.Casual, iStarCount = 2, bLocked = false });
        // Restarting reloads from the prefs file, so the assertions below read what was persisted
        // rather than what is in memory.
        Start();
        var casual = US.ins.GetLevelSaveObj(3, US.LevelDifficulties.Casual);
        var veteran = US.ins.GetLevelSaveObj(3, US.LevelDifficulties.Veteran);
        Assert.Equal(2, casual.iStarCount);
        Assert.Equal(0, veteran.iStarCount);
        // Veteran has no stars of its own, yet reads as unlocked because the Casual save unlocked
        // level 3.
        Assert.False(veteran.bLocked);
    }

    [Fact]
    public void LevelSceneNamesAreOneBasedAndPadded()
    {
        Start();
        string loaded = null;
        // The factory runs, and so sets loaded, only when the engine loads that scene on the next
        // Frame.
        Engine.scenes["Level_010"] = () => loaded = "Level_010";
        // Zero-based index 9 must load the scene Level_010.
        US.ins.iLevel = 9;
        US.ins.LoadLevel();
        Engine.Frame();
        Assert.Equal("Level_010", loaded);
    }
}

public class TurUpgMngrTests : GameTest
{
    [Fact]
    public void PricesAndRefunds()
    {
        Start();
        Assert.Equal(10, TurUpgMngr.ins.GetDestroyPrice(Turret.TurretTypes.Gun, 1)); // 19 rounds up to 20
    }

    [Fact]
    public void ResearchFormulas()
    {
        Start();
        var t = TurUpgMngr.ins;
        US.ins.iTurretLevelUpg[0] = 10;
        US.ins.iTurretLevelUpg[3] = 10;
        Assert.Equal(32.578f, t.GetBaseValuePerSec(Turret.TurretTypes.Gun, 0), 2);
        Assert.Equal(1.5f * 1.1046f, t.GetRadius(Turret.TurretTypes.Gun, 0), 3);
        Assert.Equal(1.5f, t.GetRadius(Turret.TurretTypes.Flame, 2));
        Assert.Equal(0.1809f, t.GetBaseTime(Turret.TurretTypes.Gun, 0), 4); // 0.2 * 0.99^10
        Assert.Equal(0f, t.GetGasDamagePerSec(0));
    }
}
