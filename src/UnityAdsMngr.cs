/*
 * Runs rewarded video ads, and the screens around them, from a single object that survives scene
 * loads. A caller asks CheckVideoAndLoadMainScreen whether an ad is due, ShowAds plays it, and
 * HandleShowResult sends the outcome to a reward, a failure screen or a return to the main menu. A
 * reward adds experience through US, starts a 90-second cooldown that Update counts down, and
 * notifies the upgrade menu and the level when they exist. The bLoadMainScrAfterVideo flag, set
 * for each request, decides whether closing the result screens goes back to the main menu instead
 * of the upgrade screen.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsMngr : MonoBehaviour, MenuAnimCallBack {
    public static UnityAdsMngr ins;

    public MenuAnim menuAnimFailed; //scr to show a failure in advertisement
    public MenuAnim menuAnimFinished; //scr to show reward

    public UnityEngine.UI.Text txReward;

    [HideInInspector]
    public float fTimeToNextAds; //time to give a reward again to a player

    /// <summary>
    /// True while the current ad was requested together with a return to the main menu; LoadMainScr
    /// clears it.
    /// </summary>
    bool bLoadMainScrAfterVideo = false;
    //==============================  functions start  ===========================
    void Awake() {
        // A later instance, e.g. from reloading the scene that holds this object, destroys itself
        // at once so the first one stays the singleton.
        if (ins != null) {
            DestroyImmediate(gameObject);
            return;
        }

        ins = this; 
        DontDestroyOnLoad(transform.gameObject);

        // Both result screens start hidden and are activated only when shown.
        menuAnimFailed.gameObject.SetActive(false);
        menuAnimFinished.gameObject.SetActive(false);

        bLoadMainScrAfterVideo = false;
    }

    void Start() {
        fTimeToNextAds = 0;

        // Android and any platform not listed use the first game ID, iPhone uses the second, and
        // ads start outside test mode.
        if (Application.platform == RuntimePlatform.Android) {
            Advertisement.Initialize("ADS_GAME_ID_PRIMARY", false);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            Advertisement.Initialize("ADS_GAME_ID_SECONDARY", false);
        }
        else {
            Advertisement.Initialize("ADS_GAME_ID_PRIMARY", false);
        }
    }

    void Update() {
        //update fTimeToNextAds
        if (fTimeToNextAds > 0) {
            fTimeToNextAds -= Time.deltaTime;
            if (fTimeToNextAds <= 0 && MenuUpgMngr.ins!=null) {
                MenuUpgMngr.ins.UpdateScr();
            }
        }
    }

    //======================  Ads functions  =====================

    public void ShowAds() {

        // When no ad is ready the failure path runs at once, and if bLoadMainScrAfterVideo is set
        // that path goes straight to the main menu.
        if (Advertisement.IsReady()) {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(null, options);
        }

        else {
            ShowFailedScr();
        }

    }

    void HandleShowResult(ShowResult result) {

        // Any outcome other than finished or failed, such as a skip, gives no reward and returns
        // to the main menu only if that was requested.
        switch (result) {
            case ShowResult.Finished:
                RewardUser();
                break;
            case ShowResult.Failed:
                ShowFailedScr();
                break;
            default:
                if(bLoadMainScrAfterVideo){
                    LoadMainScr();
                }
               
                break;
        }
    }

    void RewardUser() {
        // Example: iExp 300 with a reward of 200 becomes 500; the progress is saved at once and
        // the 90-second cooldown starts.
        US.ins.iExp += US.ins.iExpAdReward;
        US.ins.iVideoWatchCount++;
        US.ins.SaveSettings();
        fTimeToNextAds = 90;

        if (MenuUpgMngr.ins != null) {
            MenuUpgMngr.ins.UserRewarded();
        }

        if (Level.ins != null) {
            Level.ins.SetExp(US.ins.iExp);
        }
        ShowFinishedScr();
    }

    //======================  Show/Hide screens =====================

    void HideUpgradeScr(){
        // Slides whichever upgrade screen exists out to the top: the main menu's, or the level's,
        // which is activated first so its animation can run.
        if (MainMenuMngr.ins != null) {
            MainMenuMngr.ins.menuAnimGameUpgrade.StartAnim(MenuAnim.MenuAnimTypes.CenterToTop);
        }

        if (Level.ins != null) {
            Level.ins.goMenuUpgrade.SetActive(true);
            MenuAnim menuAnim = Level.ins.goMenuUpgrade.GetComponent<MenuAnim>();
            menuAnim.StartAnim(MenuAnim.MenuAnimTypes.CenterToTop);
        }
    }

    void ShowUpgradeScr(){
        if (MainMenuMngr.ins != null) {
            MainMenuMngr.ins.menuAnimGameUpgrade.StartAnim(MenuAnim.MenuAnimTypes.BottomToCenter);
        }

        if (Level.ins != null) {
            Level.ins.goMenuUpgrade.SetActive(true);
            MenuAnim menuAnim = Level.ins.goMenuUpgrade.GetComponent<MenuAnim>();
            menuAnim.StartAnim(MenuAnim.MenuAnimTypes.BottomToCenter);
		}
	}

    /// <summary>
    /// When the ad was meant to lead to the main menu, no failure screen is shown and the menu
    /// loads directly.
    /// </summary>
    void ShowFailedScr() {
        if(bLoadMainScrAfterVideo){
            LoadMainScr();
            return;
        }

        HideUpgradeScr();
        menuAnimFailed.gameObject.SetActive(true);
        menuAnimFailed.StartAnim(MenuAnim.MenuAnimTypes.BottomToCenter);
    }

    void ShowFinishedScr() {
        // After a main-menu request the upgrade screen is left alone, because closing the reward
        // screen leads to the menu.
        if(bLoadMainScrAfterVideo == false)
            HideUpgradeScr();
        
        menuAnimFinished.gameObject.SetActive(true);
        txReward.text = US.ins.iExpAdReward.ToString();
        menuAnimFinished.StartAnim(MenuAnim.MenuAnimTypes.BottomToCenter);
    }


    //=================  Btn Events   ===================
    public void BtnFailedCloseClick() {
        ShowUpgradeScr();
        menuAnimFailed.StartAnim(MenuAnim.MenuAnimTypes.CenterToTop);
    }

    /// <summary>
    /// With a main-menu request, this object is passed as the callback so that MenuAnimFinished
    /// loads the menu only after the screen has animated away.
    /// </summary>
    public void BtnFinishedCloseClick() {

        if (bLoadMainScrAfterVideo == false) {
            ShowUpgradeScr();
            menuAnimFinished.StartAnim(MenuAnim.MenuAnimTypes.CenterToTop);
        }
        else {

            menuAnimFinished.StartAnim(MenuAnim.MenuAnimTypes.CenterToTop, this);
            
        }
    }
    

    /// <summary>
    /// Decides from progress and the number of videos already watched whether an ad is due. With
    /// iLevelUserMax 3, 7 started levels and 2 videos, 7 &gt; 6 shows an ad; with iLevelUserMax 2
    /// and no videos, 2 &gt; 0 shows one. Otherwise the main menu loads directly, or nothing
    /// happens when no return to the menu was requested.
    /// </summary>
    public void CheckVideoAndLoadMainScreen(bool bLoadMainScrAfterAds) {


        if ((US.ins.iLevelUserMax>2 && US.ins.iStartedLevelCount > US.ins.iVideoWatchCount*3) ||
            (US.ins.iLevelUserMax>1 && US.ins.iLevelUserMax > US.ins.iVideoWatchCount*2)
            ) 
        {
            bLoadMainScrAfterVideo = bLoadMainScrAfterAds;
            ShowAds();
        }
        else {
            if (bLoadMainScrAfterAds == false)
                return;
            LoadMainScr();
        }
        
       
    }

    void LoadMainScr() {

        // The flag is cleared before loading so that later ad results or animation callbacks do
        // not start another load.
        bLoadMainScrAfterVideo = false;
        Application.LoadLevel("MainMenu");

    }

    /// <summary>
    /// Invoked through MenuAnimCallBack by the reward screen's animation; it acts only after a
    /// main-menu request.
    /// </summary>
    public void MenuAnimFinished() {

        if (bLoadMainScrAfterVideo) {
            LoadMainScr();
        }

    }
}
