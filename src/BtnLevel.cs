/*
 * Drives one level-select button. SetButtonInf fills it from a level index, star count and lock
 * state. A click stores that level in US.ins, saves the settings and moves the main menu on to
 * ShowGameType.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class Description Summary : 스테이지 국가 선택 버튼
///
///로케이션 버튼 관리 스크립트
/// </summary>
public class BtnLevel : MonoBehaviour
{
    public Button button;
    public Text txLevel;
    public Image imgStar0;
    public Image imgStar1;
    public Image imgStar2;
    public Image imgStar3;
    public Image imgLock;
    /// <summary>
    /// Zero-based: the label shows iLevel + 1 (index 0 reads "1"), and the raw value is what
    /// BtnClick writes to US.ins.iLevel.
    /// </summary>
    int iLevel;

    /// 
    /// 버튼 정보를 입력
    /// 
    /// 레벨값
    /// 별갯수
    /// 잠김여부
    public void SetButtonInf(
        int iLevel,
        int iStarCount,
        bool bLocked
    )
    {
        this.iLevel = iLevel;

        if (bLocked)
        {
            txLevel.gameObject.SetActive(false);
            imgStar0.gameObject.SetActive(false);
            imgStar1.gameObject.SetActive(false);
            imgStar2.gameObject.SetActive(false);
            imgStar3.gameObject.SetActive(false);
            imgLock.gameObject.SetActive(true);
        }
        else
        {
            txLevel.gameObject.SetActive(true);
            // Exactly one star image matches a count of 0 to 3; a count outside that range shows
            // none.
            imgStar0.gameObject.SetActive(iStarCount == 0);
            imgStar1.gameObject.SetActive(iStarCount == 1);
            imgStar2.gameObject.SetActive(iStarCount == 2);
            imgStar3.gameObject.SetActive(iStarCount == 3);
            imgLock.gameObject.SetActive(false);
        }

        // Disabling the Button component stops clicks, so BtnClick cannot run for a locked level.
        button.enabled = !bLocked;

        txLevel.text = (iLevel + 1).ToString();
    }


    public void BtnClick()
    {
        // The level is stored and saved before the menu switches, so the next screen sees the new
        // selection.
        US.ins.iLevel = iLevel;
        US.ins.SaveSettings();
        MainMenuMngr.ins.ShowGameType();
    }
}
