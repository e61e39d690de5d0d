/*
 * Drives the main menu as panels that slide in pairs. Each button starts an outgoing animation on
 * the current panel and an incoming one on the next, moving from welcome to level, game type,
 * upgrade and loading. Choosing a game type stores it in US and saves settings before the upgrade
 * screen appears. The loading panel's animation reports back through MenuAnimFinished, which loads
 * the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuMngr : MonoBehaviour, MenuAnimCallBack {
	[HideInInspector]
	public static MainMenuMngr ins;
	public MenuAnim menuAnimWelcome;
	public MenuAnim menuAnimLevel;
	public MenuAnim menuAnimGameType;
	public MenuAnim menuAnimGameUpgrade;
	public MenuAnim menuAnimGameLoading;
	public Text txGameTypeLevel;
	/// <summary>
	/// Static, so it outlasts scene reloads: only the first opening of the main menu shows the
	/// welcome panel, and later ones go straight to level selection.
	/// </summary>
	private static bool bFirstInit = true;

	void Awake() {
		ins = this;
	}
	
	void Start() {
		AdmobMngr.ins.StartShowingAds();

		menuAnimWelcome.gameObject.SetActive(bFirstInit);
		menuAnimLevel.gameObject.SetActive(!bFirstInit);
		menuAnimGameType.gameObject.SetActive(false);
		menuAnimGameUpgrade.gameObject.SetActive(false);
		menuAnimGameLoading.gameObject.SetActive(false);

		MenuAnim maSet = null;

		if (bFirstInit) {
			maSet = menuAnimWelcome; 
		}
		else {
			maSet = menuAnimLevel;
		}

		bFirstInit = false;
		maSet.SetCenterPos();
	}

	//██ WELCOME ██
	public void BtnWelcomePlayClick() {
		menuAnimLevel.StartAnim(MenuAnim.MenuAnimTypes.RightToCenter, null);
		menuAnimWelcome.StartAnim(MenuAnim.MenuAnimTypes.CenterToLeft, null);
	}

	//██ LEVEL ██
	public void BtnLevelBackClick() {
		menuAnimLevel.StartAnim(MenuAnim.MenuAnimTypes.CenterToRight, null);
		menuAnimWelcome.StartAnim(MenuAnim.MenuAnimTypes.LeftToCenter, null);
	}

	//██ GAME TYPE ██
	public void BtnGameTypeBackClick() {
		menuAnimGameType.StartAnim(MenuAnim.MenuAnimTypes.CenterToRight, null);
		menuAnimLevel.StartAnim(MenuAnim.MenuAnimTypes.LeftToCenter, null);
	}
	
	public void ShowGameType() {
		// Shows the level number 1-based, so index 0 reads "Level 1".
		txGameTypeLevel.text = "Level " + (US.ins.iLevel+1).ToString();
		
		menuAnimLevel.StartAnim(MenuAnim.MenuAnimTypes.CenterToLeft, null);
		menuAnimGameType.StartAnim(MenuAnim.MenuAnimTypes.RightToCenter, null);
	}

	//██ UPGRADE ██
	private void ShowUpgrade() {
		MenuUpgMngr.ins.UpdateScr();

		menuAnimGameType.StartAnim(MenuAnim.MenuAnimTypes.CenterToLeft, null);
		menuAnimGameUpgrade.StartAnim(MenuAnim.MenuAnimTypes.RightToCenter, null);
	}

	//██ GAME TYPE MENU ██
	public void BtnGameTypeNormalClick () {
		US.ins.gameType = US.GameTypes.Normal;
		US.ins.SaveSettings();
		ShowUpgrade();
	}

	public void BtnGameTypeEndlessClick () {
		US.ins.gameType = US.GameTypes.Endless;
		US.ins.SaveSettings();
		ShowUpgrade();
	}

	public void BtnGameTypeSingleLifeClick () {
		US.ins.gameType = US.GameTypes.SingleLife;
		US.ins.SaveSettings();
		ShowUpgrade();
	}
	
	//██ UPGRADE ██
	public void UpgradeScrPlay() {
		MenuUpgMngr.ins.UpdateScr();

		menuAnimGameUpgrade.StartAnim(MenuAnim.MenuAnimTypes.CenterToLeft, null);
		// Only this animation passes a callback, so the level loads after the loading panel has
		// slid in.
		menuAnimGameLoading.StartAnim(MenuAnim.MenuAnimTypes.RightToCenter, this);
	}

	//██ LOADING ██
	public void MenuAnimFinished () {
		US.ins.LoadLevel();
	}

}
