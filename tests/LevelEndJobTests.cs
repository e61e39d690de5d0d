/*
 * Tests the end of a level: pause and fast-forward, the pause, failed and finished menus, star
 * scoring and saving, the rate button, help pages and the designer's saved level state. Each test
 * drives the game with GameTest commands, then checks the shown lines and the Level and US
 * singletons. A second Start inside a test keeps the prefs file, so the checks after it test saved
 * data.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelEndJobTests : GameTest
{
    /// <summary>
    /// Six Gun turrets near the level 1 path, enough to win it with all 10 lives, as the scoring
    /// test asserts.
    /// </summary>
    void BuildGuns()
    {
        foreach (var (x, y) in new[] { (-2.5f, 1.5f), (-0.5f, 1.5f), (1.5f, 0.5f), (1.5f, -0.5f), (3.5f, -0.5f), (-4.5f, 1.5f) })
            Build("Gun", x, y);
    }

    [Fact]
    public void PauseFastForwardAndThePauseMenu()
    {
        Start();
        PlayLevel1();
        // By 7 s an enemy is on the field; while paused, neither its position nor the enemy count
        // may change.
        Do("wait 7", "click BtnPauseClick");
        var suv = Enemies[0];
        float x = suv.transform.position.x;
        int count = Enemies.Count;
        Do("wait 2");
        Assert.Equal(x, suv.transform.position.x);
        Assert.Equal(count, Enemies.Count);
        Assert.True(Shown("image", "imgPauseSel"));
        Do("click BtnPlayForwardClick", "wait 1");
        // Fast-forward doubles movement: one second covers 2 × 0.9025, the normal speed, checked
        // to one decimal.
        Assert.Equal(x + 2 * 0.9025f, suv.transform.position.x, 1);
        Assert.True(Shown("image", "imgPlayForwardSel"));
        x = suv.transform.position.x;
        Do("click BtnPlayClick", "wait 1");
        Assert.Equal(x + 0.9025f, suv.transform.position.x, 1);
        Do("click BtnMenuClick");
        Assert.True(Shown("button", "MenuPaused/BtnPausedPlayClick"));
        Assert.True(Level.ins.bPaused);
        Do("click BtnPausedPlayClick");
        Assert.False(Level.ins.bPaused);
        // Replay returns to the upgrade panel; playing again must give an empty field and 10
        // lives.
        Do("click BtnMenuClick", "click BtnPausedReplayClick", "click BtnUpgPlayClick", "wait 0.1");
        Assert.Empty(Enemies);
        Assert.Equal("10", Text("txLife"));
        Do("click BtnMenuClick", "click BtnPausedMainMenuClick", "wait 0.1");
        Assert.True(Shown("button", "Level/BtnClick0"));
    }

    [Fact]
    public void PauseMenuGoesToTheMainMenuThroughAVideoWhenOneIsDue()
    {
        Start();
        // A recorded maximum of 2 makes the main-menu exit go through the reward video. Level
        // stays loaded until the finished dialog closes, and the 200 reward is kept.
        US.ins.iLevelUserMax = 2;
        US.ins.SaveSettings();
        PlayLevel1();
        Do("click BtnMenuClick", "click BtnPausedMainMenuClick");
        Assert.Equal("200", Text("txReward"));
        Assert.True(Level.ins != null);
        Do("click BtnFinishedCloseClick", "wait 1.1");
        Assert.True(Level.ins == null);
        Assert.True(Shown("button", "Level/BtnClick0"));
        Assert.Equal(200, US.ins.iExp);
    }

    [Fact]
    public void LivesRunOutAndTheFailedMenuOpens()
    {
        Start();
        PlayLevel1();
        Assert.True(WaitFor(() => Text("txLife") == "9", 40));
        Start();
        PlayLevel1("SingleLife");
        Assert.Equal("1", Text("txLife"));
        Assert.True(WaitFor(() => Shown("button", "MenuFailed/BtnFailedReplayClick"), 40));
        Assert.Equal("0", Text("txLife"));
        Do("click BtnFailedReplayClick");
        Assert.True(Shown("button", "Upgrade/BtnUpgPlayClick"));
        // Sets the failed state again directly, so the failed menu's main-menu button is exercised
        // too.
        Level.ins.ChangeLevelState(Level.LevelStates.GameFailed);
        Do("click BtnFailedMainMenuClick", "wait 0.1");
        Assert.True(Shown("button", "Level/BtnClick0"));
    }

    [Fact]
    public void WinningScoresSavesAndUnlocksTheNextLevel()
    {
        Start();
        PlayLevel1();
        BuildGuns();
        Assert.True(WaitFor(() => Level.ins.levelState == Level.LevelStates.GameEnd, 80));
        // Experience from kills is already credited by the time the state turns GameEnd.
        Assert.Equal(34, US.ins.iExp);
        Do("wait 0.6");
        // The end panel reveals its lines in steps: the life line by 0.6 s, and the three-star
        // point only after another 0.7 s.
        Assert.Equal("10x250 = 2500", Text("EndPanel0/txLife"));
        Assert.Null(Text("txStarPointThree"));
        Do("wait 0.7");
        Assert.Equal("2653", Text("txStarPointThree"));
        Do("wait 1.5");
        Assert.True(Shown("image", "imgThreeStar"));
        // Level 1 has no rate button; it appears from level four on.
        Assert.False(Shown("button", "BtnRateClick"));
        Do("click BtnGameEndFinishClick", "wait 0.1");
        Assert.True(Shown("image", "BtnClick0/imgStar3"));
        Assert.True(Shown("button", "BtnClick1"));
        Assert.False(Shown("button", "BtnClick1 disabled"));
        Start();
        ToLevelPanel();
        Assert.True(Shown("image", "BtnClick0/imgStar3"));
        Assert.Equal(3, US.ins.iTotalStarCount[0]);
    }

    [Fact]
    public void ReplayKeepsTheBestStarsAndSingleLifeGivesThree()
    {
        Start();
        // levelDifficulty keeps its default here, and the later read under Casual finds the
        // record.
        US.ins.SaveLevelSaveObj(new LevelSaveObj { iLevel = 0, iStarCount = 3 });
        US.ins.iTotalStarCount[0] = 3;
        US.ins.SaveSettings();
        PlayLevel1();
        // Losing 5 lives gives two stars for this run, but the saved record and the total keep the
        // earlier three.
        Level.ins.LifeLose(5);
        Level.ins.LevelEnd();
        Do("wait 2");
        Assert.True(Shown("image", "imgTwoStar"));
        Assert.False(Shown("image", "imgThreeStar"));
        Assert.Equal(3, US.ins.GetLevelSaveObj(0, US.LevelDifficulties.Casual).iStarCount);
        Assert.Equal(3, US.ins.iTotalStarCount[0]);
        Start();
        // In SingleLife a win gives three stars, and the three-star point text is empty.
        PlayLevel1("SingleLife");
        Level.ins.LevelEnd();
        Do("wait 2");
        Assert.True(Shown("image", "imgThreeStar"));
        Assert.Equal("", Text("txStarPointThree"));
    }

    [Fact]
    public void RateButtonFromLevelFourOpensTheStore()
    {
        Start();
        // Index 3 is level four; LoadLevel goes straight to the level scene and skips the menus.
        US.ins.iLevel = 3;
        US.ins.SaveSettings();
        US.ins.LoadLevel();
        Do("wait 0.1");
        Level.ins.LevelEnd();
        Do("wait 3");
        var output = new StringWriter();
        // Opening the store is written to the console rather than returned by Do, which must
        // return nothing.
        var console = Console.Out;
        Console.SetOut(output);
        try { Assert.Empty(Do("click BtnRateClick")); }
        finally { Console.SetOut(console); }
        Assert.StartsWith("open URL https://", output.ToString());
    }

    [Fact]
    public void HelpPagesPauseAndResume()
    {
        Start();
        ToUpgradePanel();
        // Starting level 1 opens the help pages and pauses the game until they close.
        Do("click BtnUpgPlayClick", "wait 1.2");
        Assert.Equal("Help 1", Text("txHelp"));
        Assert.True(Level.ins.bPaused);
        // ShowScrN and PrevScrClickN both show the page at zero-based index N, after a 1.1 s
        // transition.
        Do("click ShowScr1", "wait 1.1", "click ShowScr2", "wait 1.1");
        Assert.Equal("Help 3", Text("txHelp"));
        Do("click PrevScrClick1", "wait 1.1");
        Assert.Equal("Help 2", Text("txHelp"));
        Do("click PrevScrClick0", "wait 1.1", "click CloseScr0", "wait 1.1");
        Assert.Null(Text("txHelp"));
        Assert.False(Level.ins.bPaused);
        Do("click BtnHelpClick", "wait 1.1");
        Assert.Equal("Help 1", Text("txHelp"));
        Assert.True(Level.ins.bPaused);
        Do("click BtnHelpClick", "wait 1.1");
        Assert.Null(Text("txHelp"));
        Assert.False(Level.ins.bPaused);
    }

    [Fact]
    public void DesignerSavesAndLoadsALevelState()
    {
        Start(true);
        Do("click LoadState");
        Assert.Equal("Wave 1 of 2", Text("txWaveNo"));
        Start(true);
        Do("click CloseScr0");
        Assert.True(Level.ins.bPaused);
        Build("Gun", -2.5f, 1.5f);
        Build("Slow", -0.5f, 1.5f);
        // Gun at cell 5 and Slow at cell 7 of row 6; the Slow is upgraded once before the wave
        // starts.
        Do("tap -0.5 1.5", "click BtnHvUpdUpgradeClick", "click StartGame");
        Assert.True(WaitFor(() => Enemies.Any(e => e.enemyInfo.enemyType == EnemyInfo.EnemyTypes.TankA), 60));
        // Saved once a TankA is out, so the state restored below is in wave 2.
        Do("click SaveState");
        int coins = Level.ins.iCoin;
        Start(true);
        Do("click LoadState");
        Assert.Equal(coins.ToString(), Text("txCoin"));
        Assert.Equal("Wave 2 of 2", Text("txWaveNo"));
        var row = ParcelMngr.ins.listParcelRow[6].listParcel;
        Assert.Equal((Turret.TurretTypes.Gun, 0), (row[5].turret.turretType, row[5].turret.iLevel));
        Assert.Equal((Turret.TurretTypes.Slow, 1), (row[7].turret.turretType, row[7].turret.iLevel));
        Do("click CloseScr0", "click StartGame");
        Assert.True(WaitFor(() => Enemies.Any(e => e.enemyInfo.enemyType == EnemyInfo.EnemyTypes.TankA), 5));
        // After loading, wave 2 plays out; with every wave and enemy gone, the designer level
        // stays in Game rather than ending.
        Assert.True(WaitFor(() => WaveMngr.ins.listWave.Count == 0 && Enemies.Count == 0, 60));
        Do("wait 1");
        Assert.Equal(Level.LevelStates.Game, Level.ins.levelState);
    }
}
