/*
 * Drives the upgrade screen. The player selects either a turret type or one of two gases, sees the
 * current level, the experience cost from TurUpgMngr and a text describing the effect, and spends
 * experience to raise the level stored in US. iGasNo picks the mode: a negative value means the
 * turret typeSel, while 0 or 1 means a gas. UpdateScr redraws everything from US state and runs
 * after every selection, upgrade or ad reward. It also shows the rewarded-ad button and its
 * experience reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuUpgMngr : MonoBehaviour {

    [HideInInspector]
    public static MenuUpgMngr ins;

    public Image[] listImgTurret;
    public Image[] listImgGas;

    public Text txLevelCur;
    public Text txInfLine0;
    public Text txInfLine1;
    public Text txUpgradeCost;
    public Text txUserExp;

    public Image imgUpgrade;
    public Button btnUpgrade;
    public Text txUpgrade;

    public Text txExpReward;
    public Button btnUnityAds;

    /// <summary>
    /// -1 means a turret is selected; 0 and 1 index iGasLevelUpg and listImgGas.
    /// </summary>
    int iGasNo = -1;
    /// <summary>
    /// Starts as the enum's zero value until a turret button is clicked.
    /// </summary>
    Turret.TurretTypes typeSel;

    /// <summary>
    /// Half-transparent grey tint for icons that are not selected.
    /// </summary>
    Color colorUnselected = new Color(0.63f, 0.63f, 0.63f, 0.5f);
    /// <summary>
    /// Alpha zero makes the upgrade image invisible while the upgrade is unaffordable.
    /// </summary>
    Color colorDisabled = new Color(0.5f, 0.5f, 0.5f, 0.0f);

	// Use this for initialization
	void Awake ()
    {
        ins = this;
	}
	
	void Start ()
    {
	    
	}

    public void UpdateScr()
    {
        // The ad button shows only when the ads manager exists and its cooldown has reached zero.
        if (UnityAdsMngr.ins != null)
            btnUnityAds.gameObject.SetActive((UnityAdsMngr.ins.fTimeToNextAds <= 0.0f));
        else
            btnUnityAds.gameObject.SetActive(false);

        int iTurretType = 0; int iLevelCur = 0;
        int iReqCount = 0;

        // Level and cost come from the turret arrays or the gas arrays depending on the mode;
        // BtnUpgUpgradeClick repeats this choice.
        if (iGasNo < 0)
        {
            iTurretType = (int)typeSel;
            iLevelCur = US.ins.iTurretLevelUpg[iTurretType];
            iReqCount = TurUpgMngr.ins.GetUpgradeExp(iTurretType, iLevelCur);
        }
        else
        {
            iTurretType = iGasNo;
            iLevelCur = US.ins.iGasLevelUpg[iTurretType];
            iReqCount = TurUpgMngr.ins.GetGasUpgradeExp(iTurretType, iLevelCur);
        }

        


        txUserExp.text = US.ins.iExp.ToString();
        // Stored levels are zero-based, so a stored 0 displays as "1".
        txLevelCur.text = (iLevelCur + 1).ToString();
        txUpgradeCost.text = iReqCount.ToString();
        // Disabling the Button component blocks clicks while experience is below the cost. For
        // example, 90 experience against a cost of 100 disables it and shows "Upgrade Cost".
        btnUpgrade.enabled = US.ins.iExp >= iReqCount;
        imgUpgrade.color = btnUpgrade.enabled ? Color.white : colorDisabled;
        txUpgrade.text = btnUpgrade.enabled ? "Upgrade" : "Upgrade Cost";

        txExpReward.text = US.ins.iExpAdReward.ToString();

        // Both lines are cleared first, so a turret type with no case in the switch shows empty
        // lines.
        txInfLine0.text = string.Empty;
        txInfLine1.text = string.Empty;

        if (iGasNo < 0)
        {
            switch (typeSel)
            {
                case Turret.TurretTypes.Gun:
                    txInfLine0.text = "Damage +5%";
                    txInfLine1.text = "Radius +1%";
                    break;

                case Turret.TurretTypes.Slow:
                    txInfLine0.text = "Effect Time +1%";
                    txInfLine1.text = "Damage +%5,Radius +1%";
                    break;

                case Turret.TurretTypes.Plasma:
                    txInfLine0.text = "Damage +5%";
                    txInfLine1.text = "Radius +1%";
                    break;

                case Turret.TurretTypes.Flame:
                    txInfLine0.text = "Damage +5%";
                    txInfLine1.text = string.Empty;
                    break;

                case Turret.TurretTypes.Acid:
                    txInfLine0.text = "Effect Time +1%";
                    txInfLine1.text = "Damage +5%";
                    break;

                case Turret.TurretTypes.Rocket:
                    txInfLine0.text = "Damage +5%";
                    txInfLine1.text = "Radius +1%";
                    break;
                case Turret.TurretTypes.Tesla:
                    txInfLine0.text = "Damage +5%";
                    txInfLine1.text = "Radius +1%";
                    break;
            }
        }
        else
        {
            // Gas 0 improves effect time, and any other gas improves damage.
            if (iGasNo == 0)
            {
                txInfLine0.text = "Effect Time +0.1 sec";
            }
            else
            {
                txInfLine0.text = "Damage +5%";
            }

            txInfLine1.text = string.Empty;
        }

        for (int i = 0; i < listImgTurret.Length; i++)
        {
            // The icon index equals the turret enum's integer value, so listImgTurret must follow
            // the enum order.
            Turret.TurretTypes turretType = (Turret.TurretTypes)i;

            // No turret icon is highlighted while a gas is selected.
            listImgTurret[i].color = (turretType == typeSel && iGasNo < 0) ? Color.white : colorUnselected;
        }

        // The loop covers exactly two gas icons.
        for (int i = 0; i < 2; i++)
        {
            listImgGas[i].color = iGasNo == i ? Color.white : colorUnselected;
        }

        if (iGasNo < 0)
        {
            iTurretType = (int)typeSel;
            iLevelCur = US.ins.iTurretLevelUpg[iTurretType];
            iReqCount = TurUpgMngr.ins.GetUpgradeExp(iTurretType, iLevelCur);
        }
        else
        {
            iTurretType = iGasNo;
            iLevelCur = US.ins.iGasLevelUpg[iTurretType];
            iReqCount = TurUpgMngr.ins.GetGasUpgradeExp(iTurretType, iLevelCur);
        }
    }

    /// <summary>
    /// Wired to the buttons with the turret enum's integer value; it also clears any gas selection.
    /// </summary>
    public void BtnTurrectClick(int iTurretType)
    {
        iGasNo = -1;
        typeSel = (Turret.TurretTypes)iTurretType;

        UpdateScr();
    }

    public void BtnGasClick(int iGasNo)
    {
        this.iGasNo = iGasNo;

        UpdateScr();
    }

    /// <summary>
    /// Play goes through whichever of the main menu or the level manager exists, checking the main
    /// menu first.
    /// </summary>
    public void BtnUpgPlayClick ()
    {
        if (MainMenuMngr.ins != null)
        {
            MainMenuMngr.ins.UpgradeScrPlay();
        }
        else if (Level.ins != null)
        {
            Level.ins.UpgradeScrReplay();
        }
    }

    public void BtnUpgUpgradeClick ()
    {
        int iTurretType = 0; int iLevelCur = 0;
        int iReqCount = 0;

        if (iGasNo < 0)
        {
            iTurretType = (int)typeSel;
            iLevelCur = US.ins.iTurretLevelUpg[iTurretType];
            iReqCount = TurUpgMngr.ins.GetUpgradeExp(iTurretType, iLevelCur);
        }
        else
        {
            iTurretType = iGasNo;
            iLevelCur = US.ins.iGasLevelUpg[iTurretType];
            iReqCount = TurUpgMngr.ins.GetGasUpgradeExp(iTurretType, iLevelCur);
        }

        


        // Checks the cost again here; with too little experience, only the screen is redrawn.
        if (US.ins.iExp < iReqCount)
        {
            UpdateScr();
            return;
        }

        // With 250 experience and a cost of 100, 150 remains and the selected level rises by one.
        US.ins.iExp -= iReqCount;

        if (iGasNo < 0)
        {
            US.ins.iTurretLevelUpg[iTurretType]++;
        }
        else
        {
            US.ins.iGasLevelUpg[iTurretType]++;
        }

        // Saves the spent experience and the new level together.
        US.ins.SaveSettings();

        UpdateScr();
    }

    public void BtnShowUnityAdsClick ()
    {
        if (UnityAdsMngr.ins != null) UnityAdsMngr.ins.ShowAds();
    }

    /// <summary>
    /// Redraws so the new experience total and the ad button's state appear.
    /// </summary>
    public void UserRewarded()
    {
        UpdateScr();
    }
}
