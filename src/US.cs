/*
 * Holds the player's progress and settings as a singleton detached to the scene root, and persists
 * them in PlayerPrefs with every key prefixed by the slot string. Awake sizes the upgrade and star
 * arrays, publishes the instance and loads. Loading first resets every field to its default and
 * then overwrites it from stored keys, so keys never written fall back to those defaults.
 * SaveSettings writes the same keys back, while each level's stars and lock flag are read and
 * written separately through LevelSaveObj when asked for. LoadLevel turns the current zero-based
 * level index into a scene name and loads that scene.
 */
using UnityEngine;

public class US : MonoBehaviour {

    [HideInInspector]
    public int iExpAdReward = 200;
    [HideInInspector]
    public int iGasSlowExp = 75;
    [HideInInspector]
    public int iGasAcidExp = 125;
    [HideInInspector]
    public int iBombExp = 200;

    public enum GameTypes { Normal, SingleLife, Endless };
    public enum LevelDifficulties { Casual, Normal, Veteran };

    [HideInInspector]
    public LevelDifficulties levelDifficulty;
    [HideInInspector]
    public GameTypes gameType;

    //for singleton
    [HideInInspector]
    public static US ins;

    /// <summary>
    /// Upgrade level for each turret (array length from TurUpgMngr.iTurretCount) and for each of
    /// two gas entries; every element is stored under its own indexed key.
    /// </summary>
    [HideInInspector]
    public int[] iTurretLevelUpg, iGasLevelUpg;
    /// <summary>
    /// iLevel is the zero-based current level; iLevelUserMax is the highest level index saved so
    /// far, and SaveSettings raises it to at least iLevel.
    /// </summary>
    [HideInInspector]
    public int iLevel, iLevelUserMax, iExp;
    [HideInInspector]
    public int[] iTotalStarCount;
    [HideInInspector]
    public static int iLevelCount = 35;

    [HideInInspector]
    public bool bMusic, bSoundEffect;

    /// <summary>
    /// Count of finished rewarded videos; the ad manager compares it with level counts to decide
    /// whether another ad is due.
    /// </summary>
    [HideInInspector]
    public int iVideoWatchCount;

    //review
    [HideInInspector]
    public int iStartedLevelCount;

    /// <summary>
    /// iPurchase defaults to 148 and is saved under the key iUsc0; sSlot prefixes every PlayerPrefs
    /// key this class reads or writes.
    /// </summary>
    int iPurchase; string sSlot = "Slot_98_";

    //functions
    //======================================  functions start ====================================
    void Awake() {
        // Arrays are allocated before LoadSettings because ResetSettings and LoadSettings write
        // into them by index.
        iTurretLevelUpg = new int[TurUpgMngr.iTurretCount];
        iGasLevelUpg = new int[2];
        iTotalStarCount = new int[3];

        // The object is detached to the scene root and then published as the singleton, so the
        // last US to wake replaces any earlier one.
        transform.parent = null;
        ins = this;
        LoadSettings();
    }

    /// <summary>
    /// Writes the defaults over every key SaveSettings uses; per-level star and lock keys are left
    /// as they are.
    /// </summary>
    void ResetAllUserSettings() {
        ResetSettings();
        SaveSettings();
    }

    void ResetSettings() {
        iPurchase = 148;
        iLevel = 0;
        iLevelUserMax = 0;
        iExp = 0;
        iExpAdReward = 200;

        bMusic = true;
        bSoundEffect = true;

        for (int i = 0; i < 3; i++) {
            iTotalStarCount[i] = 0;
        }

        for (int i = 0; i < TurUpgMngr.iTurretCount; i++) {
            iTurretLevelUpg[i] = 0;
        }
        for (int i = 0; i < 2; i++) { 
            iGasLevelUpg[i] = 0;
        }
        iVideoWatchCount = 0;
        iStartedLevelCount = 0;
    }

    void LoadSettings() {
        // Resetting first gives each field a default that stays if its key is absent; iExpAdReward
        // uses the just-reset 200 as its fallback.
        ResetSettings();

        iPurchase = PlayerPrefs.GetInt(sSlot + "iUsc0", 148);
        iLevel = PlayerPrefs.GetInt(sSlot + "iLevel", 0);
        iLevelUserMax = PlayerPrefs.GetInt(sSlot + "iLevelUserMax", 0);
        iExp = PlayerPrefs.GetInt(sSlot + "iExp", 0);
        iExpAdReward = PlayerPrefs.GetInt(sSlot + "iExpAdReward", iExpAdReward);

        for (int i = 0; i < 3; i++) {
            iTotalStarCount[i] = PlayerPrefs.GetInt(sSlot + "iTotalStarCount_" + i.ToString(), 0);
        }
        // Enums are stored as their integer values, and a stored number outside the enum still
        // casts without error.
        levelDifficulty = (LevelDifficulties)PlayerPrefs.GetInt(sSlot + "levelDifficulty", (int)LevelDifficulties.Casual);
        gameType = (GameTypes)PlayerPrefs.GetInt(sSlot + "gameType", (int)GameTypes.Normal);

        for (int i = 0; i < TurUpgMngr.iTurretCount; i++) {
            iTurretLevelUpg[i] = PlayerPrefs.GetInt(sSlot + "iTurretLevelUpg_" + i.ToString(), 0);
        }

        for (int i = 0; i < 2; i++) {
            iGasLevelUpg[i] = PlayerPrefs.GetInt(sSlot + "iGasLevelUpg_" + i.ToString(), 0);
        }

        // Booleans are stored as 1 or 0, and an absent key means on.
        bMusic = PlayerPrefs.GetInt(sSlot + "bMusic", 1) == 1;
        bSoundEffect = PlayerPrefs.GetInt(sSlot + "bSoundEffect", 1) == 1;
        iVideoWatchCount = PlayerPrefs.GetInt(sSlot + "iVideoWatchCount",0);
        iStartedLevelCount = PlayerPrefs.GetInt(sSlot + "iStartedLevelCount",0);        
    }

    public void SaveSettings() {
        PlayerPrefs.SetInt(sSlot + "iUsc0", iPurchase);
        PlayerPrefs.SetInt(sSlot + "iLevel", iLevel);
        // SaveSettings never lowers the stored maximum: with iLevelUserMax 4 and iLevel 6 it
        // becomes 6, and with iLevelUserMax 6 and iLevel 2 it stays 6.
        iLevelUserMax = iLevelUserMax > iLevel ? iLevelUserMax : iLevel;
        PlayerPrefs.SetInt(sSlot + "iLevelUserMax", iLevelUserMax);
        PlayerPrefs.SetInt(sSlot + "iExp", iExp);
        PlayerPrefs.SetInt(sSlot + "iExpAdReward", iExpAdReward);

        for (int i = 0; i < 3; i++) {
            PlayerPrefs.SetInt(sSlot + "iTotalStarCount_" + i.ToString(), iTotalStarCount[i]);
        }
        PlayerPrefs.SetInt(sSlot + "levelDifficulty", (int)levelDifficulty);
        PlayerPrefs.SetInt(sSlot + "gameType", (int)gameType);

        for (int i = 0; i < TurUpgMngr.iTurretCount; i++) {
            PlayerPrefs.SetInt(sSlot + "iTurretLevelUpg_" + i.ToString(), iTurretLevelUpg[i]);
        }
        for (int i = 0; i < 2; i++) {
            PlayerPrefs.SetInt(sSlot + "iGasLevelUpg_" + i.ToString(), iGasLevelUpg[i]);
        }

        PlayerPrefs.SetInt(sSlot + "bMusic", bMusic ? 1 : 0);
        PlayerPrefs.SetInt(sSlot + "bSoundEffect", bSoundEffect ? 1 : 0);

        PlayerPrefs.SetInt(sSlot + "iVideoWatchCount",iVideoWatchCount);
        PlayerPrefs.SetInt(sSlot + "iStartedLevelCount",iStartedLevelCount);

    }

    //============================ LEVEL DATA ==================================

    public LevelSaveObj GetLevelSaveObjCurrentLevel() {
        return GetLevelSaveObj(iLevel, levelDifficulty);
    }

    /// <summary>
    /// Reads one level's record. The parameter iLevel shadows the field, so the requested level is
    /// used, not the current one. Stars are keyed by level and difficulty (e.g. prefix +
    /// l_3_Normal_iStarCount), while the lock flag is keyed by level only and is therefore shared
    /// by all difficulties.
    /// </summary>
    public LevelSaveObj GetLevelSaveObj(int iLevel, LevelDifficulties levelDif) {
        LevelSaveObj lso = new LevelSaveObj();
        lso.iLevel = iLevel;
        lso.levelDifficulty = levelDif;

        string sFilter = sSlot + "l_" + iLevel.ToString() + "_" + levelDif.ToString() + "_";
        string sFilter2 = sSlot + "l_" + iLevel.ToString() + "_";

        lso.iStarCount = PlayerPrefs.GetInt(sFilter + "iStarCount", 0);
        // A level counts as locked unless a 0 was stored.
        lso.bLocked = PlayerPrefs.GetInt(sFilter2 + "bLocked", 1) == 1;

        // The first level is always reported unlocked, whatever is stored.
        if (iLevel == 0)
            lso.bLocked = false;

        return lso;
    }

    /// <summary>
    /// Writes a level record under the same keys GetLevelSaveObj reads. Null input is ignored, and
    /// level 0 is forced unlocked before saving. Saving at any difficulty overwrites the shared
    /// lock flag.
    /// </summary>
    public void SaveLevelSaveObj(LevelSaveObj lso) {
        if (lso == null)
            return;

        if (lso.iLevel == 0)
            lso.bLocked = false;

        string sFilter = sSlot + "l_" + lso.iLevel.ToString() + "_" + lso.levelDifficulty.ToString() + "_";
        string sFilter2 = sSlot + "l_" + lso.iLevel.ToString() + "_";

        PlayerPrefs.SetInt(sFilter + "iStarCount", lso.iStarCount);
        PlayerPrefs.SetInt(sFilter2 + "bLocked", lso.bLocked ? 1 : 0);

    }

    /// <summary>
    /// Builds a three-digit, one-based scene name from the zero-based iLevel: 0 gives Level_001, 9
    /// gives Level_010, 98 gives Level_099 and 99 gives Level_100.
    /// </summary>
    public void LoadLevel() {

        string sLevel = "Level_";
        if (iLevel < 9)
            sLevel += "00";
        else if (iLevel < 99)
            sLevel += "0";

        sLevel += (iLevel + 1).ToString();

        // Loads the scene by name, so a scene with exactly that name has to be in the build.
        Application.LoadLevel(sLevel);

    }
}
