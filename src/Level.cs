/*
 * Runs one level's session as a scene singleton. Start seeds coins, lives and experience from
 * WaveMngr and US. Every later screen switch goes through ChangeLevelState, which sets pause,
 * timeScale, music and which menus are visible. Coin and experience gains raise target values, and
 * Update counts the shown numbers toward them frame by frame, refreshing the hover and input menus
 * so their buttons follow the amount. Enemies and turrets register through the spawn and hide
 * calls, which gives other scripts live lists; losing every life switches to GameFailed, and
 * LevelEnd hands the final totals to the end screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Level : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so other scripts can reach it from their Start onward.
	/// </summary>
	public static Level ins = null;

	/// <summary>
	/// Shown coin amount; it trails iCoinTarget while Update counts toward it.
	/// </summary>
	[HideInInspector] public int iCoin;
	[HideInInspector] public int iExp;
	/// <summary>
	/// Lives still left this level; iLife keeps the starting count, and both are passed to the end
	/// screen.
	/// </summary>
	private int iLifeRem;
	/// <summary>
	/// Real coin total after every AddCoin; iCoin only catches up to it in Update.
	/// </summary>
	private int iCoinTarget;
	private int iExpTarget;
	
	[HideInInspector] public int iLife = 10;
	/// <summary>
	/// Play speed, 1 or 2 from the play buttons, used as Time.timeScale while in the Game state;
	/// iSpeedLast holds the speed the pause button goes back to.
	/// </summary>
	private int iSpeed = 1;
	private int iSpeedLast = 1;
	[HideInInspector] public bool bPaused;
	[HideInInspector] public Level.LevelStates levelState;
	
	// Poolers
	public Pooler poolerBulletIce;
	public Pooler poolerRocket;
	public Pooler poolerPlasma;
	public Pooler poolerFlame;
	public Pooler poolerAcid;
	
	//██ UI ██
	public Text txCoin;
	public Text txExp;
	public Text txLife;
	public Image imgPauseUnsel;
	public Image imgPauseSel;
	public Image imgPlayUnsel;
	public Image imgPlaySel;
	public Image imgPlayForwardUnsel;
	public Image imgPlayForwardSel;

	public GameObject goMenuBottom;
	public GameObject goMenuGame;
	public GameObject goMenuBg;
	public GameObject goMenuLoading;
	public GameObject goMenuUpgrade;
	public GameObject goMenuFailed;
	public GameObject goMenuPaused;
	public GameEnd gameEndScr;

	// Enemies
	[HideInInspector] public List<Enemy> listEnemyInGame;
	[HideInInspector] public List<Turret> listTurretInGame;
	public Pooler poolerEnemy;
	public Text txWaveNo;
	[HideInInspector] public Enemy enemyMainTarget;
	public Pooler poolerWayArrow;
	public Text txWaveSec;

	void Awake() {
		ins = this;
		// The lists are created in Awake so they exist before any Start runs and registers into
		// them.
		listEnemyInGame = new List<Enemy>();
		listTurretInGame = new List<Turret>();

		txWaveSec.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start ()
	{
		US.ins.iStartedLevelCount++;
		US.ins.SaveSettings();

		SoundMngr.StartGame();
		
		enemyMainTarget = null;

		// Each target is set equal to its start value, so Update has nothing to count when the
		// level begins.
		iCoin = WaveMngr.ins.iLevelStartCoin;
		iLife = WaveMngr.ins.iLevelStartLife;
		iCoinTarget = iCoin;
		UpdateCoinText();

		iExp = 0;
		iExpTarget = iExp;
		UpdateExpText();

		bPaused = false;
		iSpeed = 1;
		iSpeedLast = iSpeed;

		// Single-life mode overrides the wave's start life; this runs before iLifeRem copies it.
		if (US.ins.gameType == US.GameTypes.SingleLife) {
			iLife = 1;
		}

		iLifeRem = iLife;

		UpdatePlayButtons();
		UpdateLifeText();

		goMenuLoading.SetActive(false);
		goMenuUpgrade.SetActive(false);
		goMenuFailed.SetActive(false);

		TurretPreInfMngr.ins.HideMenu();

		WaveMngr.ins.CalculateTotals();

		// This sets bPaused to false and timeScale to iSpeed, which is why the speed is reset
		// above first.
		ChangeLevelState(LevelStates.Game);

		// When a LevelDesigner exists, the level opens paused right after ChangeLevelState
		// unpaused it; LevelDesigner.StartGame resumes it.
		if (LevelDesigner.ins != null) {
			bPaused = true;
			UpdatePlayButtons();
		}

		HelpMngr.ins.HideAll();
		// The first level (index 0) opens the first help screen.
		if (US.ins.iLevel == 0) {
			HelpMngr.ins.ShowScr(0);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		//██ TEXT ██
		if (iCoin < iCoinTarget) {
			// Counting up eases in at rate 15 per second: with deltaTime 0.02, t is 0.3, so 0
			// toward 100 shows 30, then 51, then 65.
			int iCoinRem = (int)(Mathf.Lerp(iCoin, iCoinTarget, 15.0f * Time.deltaTime));
			
			// Truncation can stall a step, e.g. 99 toward 100 gives 99.3, cast to 99; that equals
			// iCoin, so it snaps to the target and the count always finishes.
			if (iCoinRem >= iCoinTarget || iCoinRem == iCoin) {
				iCoinRem = iCoinTarget;
			}

			iCoin = iCoinRem;
			UpdateCoinText();

			HoverMenuMngr.ins.UpdateMenuButtons();
			InputMngr.ins.UpdateMenuButtons();
		}
		else if (iCoin > iCoinTarget) {
			// Spending counts down more slowly, with a factor of 5 times deltaTime.
			int iCoinRem = (int)(Mathf.Lerp(iCoin, iCoinTarget, 5.0f * Time.deltaTime));
			
			if (iCoinRem <= iCoinTarget || iCoinRem == iCoin) {
				iCoinRem = iCoinTarget;
			}

			iCoin = iCoinRem;
			UpdateCoinText();

			HoverMenuMngr.ins.UpdateMenuButtons();
			InputMngr.ins.UpdateMenuButtons();
		}

		// Experience eases at rate 5 in both directions, and only the input menu's buttons are
		// refreshed.
		if (iExp < iExpTarget) {
			int iExpRem = (int)(Mathf.Lerp(iExp, iExpTarget, 5.0f * Time.deltaTime));

			if (iExpRem >= iExpTarget || iExpRem == iExp) {
				iExpRem = iExpTarget;
			}

			iExp = iExpRem;
			UpdateExpText();

			InputMngr.ins.UpdateMenuButtons();
		}
		else if (iExp > iExpTarget) {
			int iExpRem = (int)(Mathf.Lerp(iExp, iExpTarget, 5.0f * Time.deltaTime));
			
			if (iExpRem <= iExpTarget || iExpRem == iExp) {
				iExpRem = iExpTarget;
			}
			
			iExp = iExpRem;
			UpdateExpText();

			InputMngr.ins.UpdateMenuButtons();
		}
	}

	public void OnEnemySpawn(Enemy enemy) {
		this.listEnemyInGame.Add(enemy);
	}

	/// <summary>
	/// Removal is by reference; an enemy that is not in the list leaves it unchanged.
	/// </summary>
	public void OnEnemyHide(Enemy enemy) {
		this.listEnemyInGame.Remove(enemy);
	}

	public void OnTurretSpawn(Turret turret) {
		this.listTurretInGame.Add(turret);
	}

	public void OnTurretHide(Turret turret) {
		this.listTurretInGame.Remove(turret);
	}

	public void LevelEnd() {
		ChangeLevelState(LevelStates.GameEnd);
	}

	/// <summary>
	/// Every screen switch goes through here: leaving Game pauses play, hides hover and input menus
	/// and resets timeScale to 1 so menu animations run at normal speed; entering Game restores the
	/// chosen speed.
	/// </summary>
	public void ChangeLevelState(LevelStates levelStateNew) {
		// Ads are hidden only while playing, and this step is skipped when no ad manager exists.
		if (AdmobMngr.ins != null) {
			if (levelStateNew == LevelStates.Game) {
				AdmobMngr.ins.HideAds();
			}
			else {
				AdmobMngr.ins.StartShowingAds();
			}
		}

		HelpMngr.ins.HideAll();

		if (levelStateNew == LevelStates.Game) {
			SoundMngr.SetMusicVolume(SoundMngr.fVolumeGame);
		}
		else {
			SoundMngr.SetMusicVolume(SoundMngr.fVolumeMenu);
		}

		if (levelStateNew != LevelStates.Game) {
			HoverMenuMngr.ins.HideMenu(HoverMenuMngr.HoverMenuTypes.All);
			InputMngr.ins.HideAll();
			bPaused = true;
		}
		else {
			bPaused = false;
		}

		if (levelStateNew != LevelStates.Game) {
			Time.timeScale = 1;
		}
		else {
			Time.timeScale = iSpeed;
		}

		goMenuGame.SetActive(levelStateNew == LevelStates.Game);
		goMenuBottom.SetActive(levelStateNew == LevelStates.Game);
		goMenuBg.SetActive(levelStateNew != LevelStates.Game);
		goMenuFailed.SetActive(levelStateNew == LevelStates.GameFailed);
		goMenuPaused.SetActive(levelStateNew == LevelStates.PauseMenu);
		gameEndScr.gameObject.SetActive(levelStateNew == LevelStates.GameEnd);

		// The end screen gets the target values rather than the shown ones, so amounts still
		// counting up are included.
		if (levelStateNew == LevelStates.GameEnd) {
			gameEndScr.gameObject.SetActive(true);
			gameEndScr.StartGame(iLife, iLifeRem, WaveMngr.ins.iTotalExp, iExpTarget, iCoinTarget);
		}
		else {
			gameEndScr.gameObject.SetActive(false);
		}

		UpdatePlayButtons();
		// levelState is assigned last, so during this call it still holds the previous state.
		levelState = levelStateNew;
	}

	/// <summary>
	/// Each selected/unselected pair shows exactly one image: when paused, pause is selected and
	/// both play images are unselected; at speed 2, only fast-forward is selected.
	/// </summary>
	public void UpdatePlayButtons() {
		imgPauseSel.gameObject.SetActive(bPaused);
		imgPauseUnsel.gameObject.SetActive(!bPaused);

		imgPlaySel.gameObject.SetActive(!bPaused && iSpeed == 1);
		imgPlayUnsel.gameObject.SetActive(!imgPlaySel.gameObject.activeSelf);

		imgPlayForwardSel.gameObject.SetActive(!bPaused && iSpeed == 2);
		imgPlayForwardUnsel.gameObject.SetActive(!imgPlayForwardSel.gameObject.activeSelf);
	}

	private void UpdateLifeText() {
		txLife.text = iLifeRem.ToString();
	}

	/// <summary>
	/// Only raises the target and leaves Update to animate iCoin toward it; the text is refreshed
	/// here only when nothing is left to animate, e.g. when adding 0.
	/// </summary>
	public void AddCoin(int iCoinAdd) {
		iCoinTarget += iCoinAdd;

		if (iCoin == iCoinTarget) {
			UpdateCoinText();
		}
	}

	/// <summary>
	/// Sets both the shown and target values at once, skipping the count animation, as LoadState
	/// does.
	/// </summary>
	public void SetExp(int iNewExp) {
		iExp = iNewExp;
		iExpTarget = iExp;
		UpdateExpText();
	}

	public void SetCoin(int iNewCoin) {
		iCoin = iNewCoin;
		iCoinTarget = iCoin;
		UpdateCoinText();
	}

	public void AddExp(int iExpAdd) {
		iExpTarget += iExpAdd;

		if (iExp == iExpTarget) {
			UpdateExpText();
		}
	}

	/// <summary>
	/// Hits outside the Game state are ignored, so nothing is lost after failing, ending or opening
	/// the pause menu. Lives are clamped at 0, and reaching 0 switches to GameFailed.
	/// </summary>
	public void LifeLose(int iLifeLose) {
		if (levelState != LevelStates.Game) {
			return;
		}

		iLifeRem -= iLifeLose;
		if (iLifeRem <= 0) {
			iLifeRem = 0;
			ChangeLevelState(LevelStates.GameFailed);
		}

		UpdateLifeText();
	}
	
	/// <summary>
	/// Toggles the pause flag and restores the speed last chosen with play or fast-forward.
	/// </summary>
	public void BtnPauseClick() {
		bPaused = !bPaused;
		iSpeed = iSpeedLast;
		Time.timeScale = iSpeed;

		UpdatePlayButtons();
	}

	public void BtnPlayClick() {
		// Closes the open help screen when iCurScr is 0 or more, then runs at normal speed.
		if (HelpMngr.ins.iCurScr >= 0) {
			HelpMngr.ins.CloseScr(HelpMngr.ins.iCurScr);
		}
		bPaused = false;
		iSpeed = 1;
		iSpeedLast = iSpeed;
		Time.timeScale = iSpeed;
		
		UpdatePlayButtons();
	}

	public void BtnPlayForwardClick() {
		if (HelpMngr.ins.iCurScr >= 0) {
			HelpMngr.ins.CloseScr(HelpMngr.ins.iCurScr);
		}
		bPaused = false;
		iSpeed = 2;
		iSpeedLast = iSpeed;
		Time.timeScale = iSpeed;
		
		UpdatePlayButtons();
	}

	public void BtnMenuClick() {
		if (HelpMngr.ins.iCurScr >= 0) {
			HelpMngr.ins.HideAll();
		}
		ChangeLevelState(LevelStates.PauseMenu);
	}
	
	private void UpdateExpText() {
		// Shows the saved total plus this level's running gain, e.g. "120+35".
		txExp.text = US.ins.iExp.ToString() + "+" + iExp.ToString();
	}

	private void UpdateCoinText() {
		txCoin.text = iCoin.ToString();
	}

	/// <summary>
	/// Derives depth from position as z = 0.1·y − 0.0001·x, so (2, 3) gives 0.2998; higher rows get
	/// a larger z, and x only separates objects within a row.
	/// </summary>
	public static Vector3 GetFixedPosZ(Vector3 v) {
		Vector3 vRes = v;
		vRes.z = 0.1f * vRes.y - 0.0001f * vRes.x;
		return vRes;
	}
	
	/// <summary>
	/// Snaps x and y to the centre of their unit cell before setting z: 2.7 becomes 2.5, -1.2
	/// becomes -1.5 and -0.3 becomes -0.5, so every result ends in .5.
	/// </summary>
	public static Vector3 GetFixedPosXYZ(Vector3 v) {
		Vector3 vRes = v;

		if (vRes.y < 0.0f) {
			vRes.y = Mathf.Ceil(vRes.y) - 0.5f;
		}
		else {
			vRes.y = Mathf.Floor(vRes.y) + 0.5f;
		}

		if (vRes.x < 0.0f) {
			vRes.x = Mathf.Ceil(vRes.x) - 0.5f;
		}
		else {
			vRes.x = Mathf.Floor(vRes.x) + 0.5f;
		}

		return GetFixedPosZ(vRes);
	}
	
	//██ EVENTS ██
	public void BtnFailedReplayClick() {
		goMenuFailed.SetActive(false);
		goMenuUpgrade.SetActive(true);
		MenuUpgMngr.ins.UpdateScr();
	}

	public void BtnFailedMainMenuClick() {
		goMenuFailed.SetActive(false);
		goMenuLoading.SetActive(true);
		Application.LoadLevel("MainMenu");
	}

	public void UpgradeScrReplay() {
		goMenuUpgrade.SetActive(false);
		goMenuLoading.SetActive(true);
		US.ins.LoadLevel();
	}

	/// <summary>
	/// When an ads manager exists, it is called with true to reach the main menu; otherwise the
	/// MainMenu scene is loaded directly.
	/// </summary>
	public void BtnPausedMainMenuClick() {
		goMenuPaused.SetActive(false);
		goMenuLoading.SetActive(true);
		if (UnityAdsMngr.ins != null) {
			UnityAdsMngr.ins.CheckVideoAndLoadMainScreen(true);
		}
		else {
			Application.LoadLevel("MainMenu");
		}
	}

	/// <summary>
	/// Replay shows the upgrade screen and still lets the ads manager check for a video, passing
	/// false here.
	/// </summary>
	public void BtnPausedReplayClick() {
		goMenuPaused.SetActive(false);
		goMenuUpgrade.SetActive(true);
		MenuUpgMngr.ins.UpdateScr();
		if (UnityAdsMngr.ins != null) {
			UnityAdsMngr.ins.CheckVideoAndLoadMainScreen(false);
		}
	}

	public void BtnPausedPlayClick() {
		ChangeLevelState(LevelStates.Game);
	}

	public void BtnGameEndFinishClick() {
		gameEndScr.gameObject.SetActive(false);
		goMenuLoading.SetActive(true);
		if (UnityAdsMngr.ins != null) {
			UnityAdsMngr.ins.CheckVideoAndLoadMainScreen(true);
		}
		else {
			Application.LoadLevel("MainMenu");
		}
	}

	/// <summary>
	/// Screens the level can be in; ChangeLevelState maps each one to its menu objects.
	/// </summary>
	public enum LevelStates {
		Game, GameEnd, GameFailed, PauseMenu
	};

}
