/*
 * Shows one stage of level buttons at a time and lets the player page between stages and choose a
 * difficulty. UpdateLevelInf does every refresh. It snaps iLevelStart down to a multiple of the
 * button count, decides whether that stage is reachable from the player's highest level, and fills
 * each button from saved data for the current difficulty. Every click handler changes either
 * iLevelStart or the difficulty, saving settings in the second case, and then calls UpdateLevelInf
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuLevel : MonoBehaviour {
    /// <summary>
    /// -1 means not yet set; the first refresh copies US.ins.iLevel into it.
    /// </summary>
    int iLevelStart = -1;

    public BtnLevel[] listButtons;

    public Image imgCasualSelected;
    public Image imgCasualUnselected;

    public Image imgNormalSelected;
    public Image imgNormalUnselected;

    public Image imgVeteranSelected;
    public Image imgVeteranUnselected;

    public GameObject goBtnStagePrev;
    public GameObject goBtnStageNext;

    public Text txStage;
    public Text txLevelClear;

	// Use this for initialization
	void Start()
    {
        UpdateLevelInf();
	}

    void UpdateLevelInf()
    {
        if (iLevelStart < 0) iLevelStart = US.ins.iLevel;
        if (iLevelStart > US.iLevelCount - 1) iLevelStart = US.iLevelCount - 1;

        // Rounds down to the first level of the stage. With 10 buttons and level 23, iRem is 3, so
        // the stage starts at 20.
        int iRem = iLevelStart % listButtons.Length;
        iLevelStart -= iRem;

        int iCountPerStage = listButtons.Length;
        // A stage is open when it starts before the end of the stage after the one holding
        // iLevelUserMax. With 10 buttons and iLevelUserMax 14, the bound is 14 - 4 + 10 = 20, so
        // stages starting at 0 and 10 are open and 20 is not.
        bool bStageEnable = (US.ins.iLevelUserMax - (US.ins.iLevelUserMax % iCountPerStage) + iCountPerStage) > iLevelStart;
        // Next stays hidden on a locked stage or when the following stage would start past the
        // last level.
        bool bPrev = iLevelStart > 0; bool bNext = bStageEnable && (iLevelStart + iCountPerStage) < US.iLevelCount;

        goBtnStagePrev.gameObject.SetActive(bPrev);
        goBtnStageNext.gameObject.SetActive(bNext);

        txLevelClear.gameObject.SetActive(!bStageEnable);
        txLevelClear.text = "Please clear Level " + iLevelStart.ToString() + " first";

        for (int i = 0; i < listButtons.Length; i++)
        {

            BtnLevel btn = listButtons[i];

            // A locked stage hides every button and leaves only the clear message.
            if (bStageEnable == false)
            {
                btn.gameObject.SetActive(false);
                continue;
            }

            btn.gameObject.SetActive(true);

            int iLevelTag = iLevelStart + i;
            US.LevelDifficulties levelDifficulty = US.ins.levelDifficulty;

            LevelSaveObj levelSaveObj = US.ins.GetLevelSaveObj(iLevelTag, levelDifficulty);

            btn.SetButtonInf(iLevelTag, levelSaveObj.iStarCount, levelSaveObj.bLocked);
        }

        imgCasualSelected.gameObject.SetActive(US.ins.levelDifficulty == US.LevelDifficulties.Casual);
        // Each unselected image mirrors its selected partner, so exactly one image of each pair is
        // shown.
        imgCasualUnselected.gameObject.SetActive(!imgCasualSelected.gameObject.activeSelf);

        imgNormalSelected.gameObject.SetActive(US.ins.levelDifficulty == US.LevelDifficulties.Normal);
        imgNormalUnselected.gameObject.SetActive(!imgNormalSelected.gameObject.activeSelf);

        imgVeteranSelected.gameObject.SetActive(US.ins.levelDifficulty == US.LevelDifficulties.Veteran);
        imgVeteranUnselected.gameObject.SetActive(!imgVeteranSelected.gameObject.activeSelf);

        // The stage number is one-based, so a start of 20 with 10 buttons shows "Stage 3".
        txStage.text = "Stage " + ((iLevelStart / listButtons.Length) + 1).ToString();
    }

    public void BtnStageNextClick()
    {
        // The upper end is clamped by UpdateLevelInf; the Next button is only active when a
        // further stage exists.
        iLevelStart += listButtons.Length;
        UpdateLevelInf();
    }

    public void BtnStagePrevClick()
    {
        iLevelStart -= listButtons.Length;
        UpdateLevelInf();
    }

    public void BtnCasualClick()
    {
        // The difficulty is saved before the refresh, which reads it back to load per-difficulty
        // save data.
        US.ins.levelDifficulty = US.LevelDifficulties.Casual;
        US.ins.SaveSettings();
        UpdateLevelInf();
    }

    public void BtnNormalClick()
    {
        US.ins.levelDifficulty = US.LevelDifficulties.Normal;
        US.ins.SaveSettings();
        UpdateLevelInf();
    }

    public void BtnVeteranClick()
    {
        US.ins.levelDifficulty = US.LevelDifficulties.Veteran;
        US.ins.SaveSettings();
        UpdateLevelInf();
    }
}
