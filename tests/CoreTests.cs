using UnityEngine;
using Xunit;

public class UsTests : GameTest
{
    [Fact]
    public void SettingsSurviveARestart()
    {
        Start();
        US.ins.iExp = 321;
        US.ins.iLevel = 4;
        US.ins.iTurretLevelUpg[6] = 2;
        US.ins.iGasLevelUpg[1] = 3;
        US.ins.levelDifficulty = US.LevelDifficulties.Veteran;
        US.ins.gameType = US.GameTypes.Endless;
        US.ins.bMusic = false;
        US.ins.SaveSettings();
        Start();
        Assert.Equal(321, US.ins.iExp);
        Assert.Equal(4, US.ins.iLevelUserMax);
        Assert.Equal(2, US.ins.iTurretLevelUpg[6]);
        Assert.Equal(3, US.ins.iGasLevelUpg[1]);
        Assert.Equal(US.LevelDifficulties.Veteran, US.ins.levelDifficulty);
        Assert.Equal(US.GameTypes.Endless, US.ins.gameType);
        Assert.False(US.ins.bMusic);
    }

    [Fact]
    public void UserMaxLevelOnlyGrows()
    {
        Start();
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
        Start();
        var casual = US.ins.GetLevelSaveObj(3, US.LevelDifficulties.Casual);
        var veteran = US.ins.GetLevelSaveObj(3, US.LevelDifficulties.Veteran);
        Assert.Equal(2, casual.iStarCount);
        Assert.Equal(0, veteran.iStarCount);
        Assert.False(veteran.bLocked);
    }

    [Fact]
    public void LevelSceneNamesAreOneBasedAndPadded()
    {
        Start();
        string loaded = null;
        Engine.scenes["Level_010"] = () => loaded = "Level_010";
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
        var t = TurUpgMngr.ins;
        Assert.Equal(10, t.GetBuyPrice(Turret.TurretTypes.Gun, 0));
        Assert.Equal(250, t.GetBuyPrice(Turret.TurretTypes.Tesla, 2));
        Assert.Equal(5, t.GetDestroyPrice(Turret.TurretTypes.Gun, 0));
        Assert.Equal(10, t.GetDestroyPrice(Turret.TurretTypes.Gun, 1)); // 19 rounds up to 20
        Assert.Equal(14, t.GetDestroyPrice(Turret.TurretTypes.Gun, 2));
    }

    [Fact]
    public void ResearchFormulas()
    {
        Start();
        var t = TurUpgMngr.ins;
        Assert.Equal(450, t.GetGasUpgradeExp(0, 2));
        Assert.Equal(700, t.GetUpgradeExp(Turret.TurretTypes.Slow, 3));
        Assert.Equal(20f, t.GetBaseValuePerSec(Turret.TurretTypes.Gun, 0), 3);
        Assert.Equal(145f, t.GetBaseValuePerSec(Turret.TurretTypes.Rocket, 2), 3);
        Assert.Equal(1.0f, t.GetBaseTime(Turret.TurretTypes.Rocket, 2), 3);
        Assert.Equal(0f, t.GetEffectTime(Turret.TurretTypes.Gun, 1));
        US.ins.iTurretLevelUpg[0] = 10;
        US.ins.iTurretLevelUpg[3] = 10;
        Assert.Equal(32.578f, t.GetBaseValuePerSec(Turret.TurretTypes.Gun, 0), 2);
        Assert.Equal(1.5f * 1.1046f, t.GetRadius(Turret.TurretTypes.Gun, 0), 3);
        Assert.Equal(1.5f, t.GetRadius(Turret.TurretTypes.Flame, 2));
        Assert.Equal(0.2f + 0.2f * Mathf.Pow(0.99f, 9), t.GetBaseTime(Turret.TurretTypes.Gun, 0), 4);
        US.ins.iGasLevelUpg[0] = 5;
        Assert.Equal(5.5f, t.GetGasEffectTime(0), 3);
        Assert.Equal(4f, t.GetGasEffectTime(1));
        Assert.Equal(0f, t.GetGasDamagePerSec(0));
    }
}

public class MenuAnimTests : GameTest, MenuAnimCallBack
{
    int iFinished;
    void MenuAnimCallBack.MenuAnimFinished() { iFinished++; }

    [Fact]
    public void SlideInEndsAtTheCentreAndCallsBack()
    {
        Start();
        var panel = MainMenuMngr.ins.menuAnimGameType;
        panel.StartAnim(MenuAnim.MenuAnimTypes.BottomToCenter, this, 0.5f);
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(-1280f, panel.transform.localPosition.y, 1);
        Do("wait 0.25");
        Assert.Equal(0, iFinished);
        Do("wait 0.3");
        Assert.Equal(1, iFinished);
        Assert.True(panel.gameObject.activeSelf);
        Assert.True(panel.transform.localPosition == Vector3.zero);
    }

    [Fact]
    public void SlideOutEndsDeactivatedOffTheCentre()
    {
        Start();
        var panel = MainMenuMngr.ins.menuAnimWelcome;
        panel.StartAnim(MenuAnim.MenuAnimTypes.CenterToLeft);
        Do("wait 0.5");
        Assert.Equal(-1024f, panel.transform.localPosition.x, 0);
        Do("wait 0.6");
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(-2048f, panel.transform.localPosition.x, 1);
        panel.SetCenterPos();
        Assert.True(panel.transform.localPosition == Vector3.zero);
    }
}
