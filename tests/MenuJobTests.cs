/*
 * Tests the menu scenes: welcome and level list, stage paging with stars and locks, the game type
 * choice, turret research paid with experience, the loading slide, rewarded videos, the banner,
 * and progress and sound switches that survive a restart. Each panel change waits 1.1 s for its
 * transition before the next click.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MenuJobTests : GameTest
{
    [Fact]
    public void WelcomeThenLevelListAndLaterLoadsOpenOnTheList()
    {
        Start();
        Assert.True(Shown("button", "Welcome/BtnWelcomePlayClick"));
        Do("click BtnWelcomePlayClick", "wait 1.1");
        Assert.False(Shown("button", "Welcome/BtnWelcomePlayClick"));
        Assert.True(Shown("button", "Level/BtnClick0"));
        Do("click BtnLevelBackClick", "wait 1.1");
        Assert.True(Shown("button", "Welcome/BtnWelcomePlayClick"));
        Assert.False(Shown("button", "Level/BtnClick0"));
        // Loading MainMenu again in the same run opens directly on the level list, without the
        // welcome panel.
        Application.LoadLevel("MainMenu");
        Do("wait 0.1");
        Assert.True(Shown("button", "Level/BtnClick0"));
        Assert.False(Shown("button", "Welcome/BtnWelcomePlayClick"));
    }

    [Fact]
    public void LevelSelectPagesStagesShowsStarsAndLocks()
    {
        Start();
        // The stars are saved under Normal, so the default difficulty shows zero stars until
        // Normal is selected.
        US.ins.SaveLevelSaveObj(new LevelSaveObj { iLevel = 0, levelDifficulty = US.LevelDifficulties.Normal, iStarCount = 2 });
        ToLevelPanel();
        Assert.Equal("1", Text("txLevel"));
        Assert.True(Shown("image", "BtnClick0/imgStar0"));
        Assert.True(Shown("image", "BtnClick1/imgLock"));
        // A locked level's button is disabled, and Do reports the click as one line.
        Assert.Equal("button BtnClick1 is disabled", Assert.Single(Do("click BtnClick1")));
        Do("click BtnNormalClick");
        Assert.True(Shown("image", "BtnClick0/imgStar2"));
        Assert.True(Shown("image", "imgNormalSelected"));
        // Stage 2 stays locked until level 5 is cleared, so its level buttons and the next arrow
        // are hidden.
        Do("click BtnStageNextClick");
        Assert.Equal("Stage 2", Text("txStage"));
        Assert.Equal("Please clear Level 5 first", Text("txLevelClear"));
        Assert.False(Shown("button", "BtnClick0"));
        Assert.False(Shown("button", "BtnStageNextClick"));
        Do("click BtnStagePrevClick");
        Assert.Equal("Stage 1", Text("txStage"));
        // The selected difficulty is saved and survives the restart.
        Start();
        Assert.Equal(US.LevelDifficulties.Normal, US.ins.levelDifficulty);
    }

    [Fact]
    public void GameTypeIsChosenForTheLevelAndSaved()
    {
        Start();
        ToLevelPanel();
        Do("click BtnClick0", "wait 1.1");
        Assert.Equal("Level 1", Text("txGameTypeLevel"));
        Do("click BtnGameTypeBackClick", "wait 1.1");
        Assert.True(Shown("button", "Level/BtnClick0"));
        Assert.Null(Text("txGameTypeLevel"));
        // Choosing SingleLife moves on to the upgrade panel and is persisted.
        Do("click BtnClick0", "wait 1.1", "click BtnGameTypeSingleLifeClick", "wait 1.1");
        Assert.True(Shown("button", "Upgrade/BtnUpgPlayClick"));
        Start();
        Assert.Equal(US.GameTypes.SingleLife, US.ins.gameType);
    }

    [Fact]
    public void ResearchSpendsExperienceOnlyWhenThereIsEnough()
    {
        Start();
        ToUpgradePanel();
        // Research item 3 costs 225 at level 1, more than the starting experience, so the upgrade
        // is refused.
        Do("click BtnTurrectClick3");
        Assert.Equal("225", Text("txUpgradeCost"));
        Assert.Equal("Upgrade Cost", Text("txUpgrade"));
        Assert.Equal("button BtnUpgUpgradeClick is disabled", Assert.Single(Do("click BtnUpgUpgradeClick")));
        US.ins.iExp = 300;
        // With 300 experience: 300 − 225 leaves 75, the item reaches level 2 with a next cost of
        // 450, and iTurretLevelUpg[3] becomes 1.
        Do("click BtnTurrectClick3", "click BtnUpgUpgradeClick");
        Assert.Equal("2", Text("txLevelCur"));
        Assert.Equal("450", Text("txUpgradeCost"));
        Assert.Equal("75", Text("txUserExp"));
        Assert.Equal(1, US.ins.iTurretLevelUpg[3]);
        // Gas item 0 shows its effect line, and with 75 left its upgrade button shows as disabled.
        Do("click BtnGasClick0");
        Assert.Equal("Effect Time +0.1 sec", Text("txInfLine0"));
        Assert.True(Shown("button", "BtnUpgUpgradeClick disabled"));
    }

    [Fact]
    public void PlaySlidesInLoadingThenLoadsTheLevel()
    {
        Start();
        ToUpgradePanel();
        // Half a second after Play the loading slide shows and no level is loaded yet; the level
        // has loaded by 1.1 s.
        Do("click BtnUpgPlayClick", "wait 0.5");
        Assert.Equal("Loading...", Text("txLoading"));
        Assert.True(Level.ins == null);
        Do("wait 0.6");
        Assert.True(Level.ins != null);
        Assert.Equal("Wave 1 of 2", Text("txWaveNo"));
    }

    [Fact]
    public void RewardedVideoAddsTheRewardOrShowsTheFailure()
    {
        Start();
        ToUpgradePanel();
        // A successful video adds 200 experience. Its button then hides and returns only after the
        // 90 s wait.
        Do("click BtnShowUnityAdsClick", "wait 1.1");
        Assert.Equal("200", Text("txReward"));
        Assert.Equal(200, US.ins.iExp);
        Do("click BtnFinishedCloseClick", "wait 1.1");
        Assert.Null(Text("txReward"));
        Assert.Equal("200", Text("txUserExp"));
        Assert.False(Shown("button", "BtnShowUnityAdsClick"));
        Do("wait 90");
        Assert.True(Shown("button", "BtnShowUnityAdsClick"));
        // A forced failure shows the failure dialog and adds no experience.
        Advertisement.nextResult = ShowResult.Failed;
        Do("click BtnShowUnityAdsClick", "wait 1.1");
        Assert.True(Shown("button", "AdsFailed/BtnFailedCloseClick"));
        Assert.Equal(200, US.ins.iExp);
        Do("click BtnFailedCloseClick", "wait 1.1");
        Assert.False(Shown("button", "BtnFailedCloseClick"));
        Assert.True(Shown("button", "Upgrade/BtnUpgPlayClick"));
    }

    [Fact]
    public void BannerShowsInMenusAndHidesInPlay()
    {
        Start();
        // The banner shows in menus, hides during play and shows again when the pause menu opens.
        Assert.Contains("banner shown", Show());
        PlayLevel1();
        Assert.Contains("banner hidden", Show());
        Do("click BtnMenuClick");
        Assert.Contains("banner shown", Show());
    }

    [Fact]
    public void ProgressSurvivesARestart()
    {
        Start();
        Do("click StopSoundEffects");
        ToUpgradePanel("Endless");
        // The 200 video reward minus one research upgrade leaves 50, and that, the level 2
        // research and the sound-effects switch must all survive the restart.
        Do("click BtnShowUnityAdsClick", "wait 1.1", "click BtnFinishedCloseClick", "wait 1.1", "click BtnUpgUpgradeClick");
        Start();
        ToUpgradePanel();
        Assert.Equal("50", Text("txUserExp"));
        Assert.Equal("2", Text("txLevelCur"));
        Assert.False(US.ins.bSoundEffect);
    }

    [Fact]
    public void MusicRotatesAndItsSwitchIsSaved()
    {
        Start();
        Assert.True(Shown("audio", "SoundMngr/Music0"));
        // Music moves from track 0 to track 1 within 12 s.
        Do("wait 12");
        Assert.True(Shown("audio", "SoundMngr/Music1"));
        Do("click StopMusic");
        // Stopping music is saved, so no music plays after the restart.
        Assert.False(Shown("audio", "SoundMngr/Music"));
        Start();
        Do("wait 1");
        Assert.False(Shown("audio", "SoundMngr/Music"));
        Do("click StartMusic");
        Assert.True(Shown("audio", "SoundMngr/Music0"));
        Do("click StopSoundEffects");
        PlayLevel1();
        Build("Gun", -2.5f, 1.5f);
        Assert.True(WaitFor(() => Enemies.Exists(e => e.fHealth < 42.75f), 20));
        Do("wait 0.5");
        // With sound effects off the gun stays silent while it fires; StartSoundEffects makes it
        // audible within 0.1 s.
        Assert.False(Shown("audio", "SoundMngr/MachGun"));
        SoundMngr.StartSoundEffects();
        Do("wait 0.1");
        Assert.True(Shown("audio", "SoundMngr/MachGun"));
    }
}
