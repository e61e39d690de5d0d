/*
 * Supplies turret and gas prices, upgrade costs and combat stats from fixed tables filled in
 * Awake, plus formulas that scale with research levels read from US.ins. Awake must run before any
 * getter, since the tables are created there, and each Awake overwrites ins. Each overload taking
 * a TurretTypes value casts it to int and forwards it, so enum values serve directly as table rows
 * and as indices into US.ins.iTurretLevelUpg. Turret level arguments run from 0 to 2, matching the
 * three price columns.
 */
using UnityEngine;


public class TurUpgMngr : MonoBehaviour
{
    public static TurUpgMngr ins;

    /// <summary>
    /// Row count for the turret tables; Awake fills exactly seven rows, so changing this value
    /// needs matching table entries.
    /// </summary>
    [HideInInspector]
    public static int iTurretCount = 7;

    /// <summary>
    /// Experience base per turret type; the cost of the next research level is the base times
    /// (current level + 1).
    /// </summary>
    private    int[] iTurretUpgExpBase;
    private    int[] iGasUpgExpBase;

    /// <summary>
    /// Purchase price indexed by [turret type, level], with three levels per type.
    /// </summary>
    private    int[,] iTurretBuyPrice;

    //---
    void Awake ()
    {
        ins = this;

        iGasUpgExpBase = new int[2];
        iGasUpgExpBase [0] = 150;
        iGasUpgExpBase [1] = 200;
            
        iTurretUpgExpBase = new int[iTurretCount];
        iTurretUpgExpBase [0] = 150;
        iTurretUpgExpBase [1] = 175;
        iTurretUpgExpBase [2] = 200;
        iTurretUpgExpBase [3] = 225;
        iTurretUpgExpBase [4] = 250;
        iTurretUpgExpBase [5] = 275;
        iTurretUpgExpBase [6] = 300;

        iTurretBuyPrice = new int[iTurretCount, 3];
        iTurretBuyPrice [0, 0] = 10;
        iTurretBuyPrice [0, 1] = 9;
        iTurretBuyPrice [0, 2] = 8;
        iTurretBuyPrice [1, 0] = 25;
        iTurretBuyPrice [1, 1] = 20;
        iTurretBuyPrice [1, 2] = 15;
        iTurretBuyPrice [2, 0] = 40;
        iTurretBuyPrice [2, 1] = 30;
        iTurretBuyPrice [2, 2] = 25;
        iTurretBuyPrice [3, 0] = 75;
        iTurretBuyPrice [3, 1] = 65;
        iTurretBuyPrice [3, 2] = 55;
        iTurretBuyPrice [4, 0] = 100;
        iTurretBuyPrice [4, 1] = 90;
        iTurretBuyPrice [4, 2] = 80;
        iTurretBuyPrice [5, 0] = 200;
        iTurretBuyPrice [5, 1] = 180;
        iTurretBuyPrice [5, 2] = 160;
        iTurretBuyPrice [6, 0] = 350;
        iTurretBuyPrice [6, 1] = 300;
        iTurretBuyPrice [6, 2] = 250;


    }

    //---
    public int GetGasUpgradeExp(int iGasNo, int iGasUpgCurrentLevel)
    {
        // Example: gas 1 at level 2 costs 200 * 3 = 600.
        return iGasUpgExpBase [iGasNo] * (iGasUpgCurrentLevel + 1);
    }

    //---
    public int GetUpgradeExp(int iTurretTypeNo, int iTurretUpgCurrentLevel)
    {
        // Example: type 0 at level 0 costs 150, and at level 4 it costs 750.
        return iTurretUpgExpBase [iTurretTypeNo] * (iTurretUpgCurrentLevel + 1);
    }
    //---
    public int GetUpgradeExp(Turret.TurretTypes turretType, int iTurretUpgCurrentLevel)
    {
        return GetUpgradeExp ((int)turretType, iTurretUpgCurrentLevel);
    }

    //---
    public int GetBuyPrice(int iTurretTypeNo, int iTurretUpgLevel)
    {
        return iTurretBuyPrice [iTurretTypeNo, iTurretUpgLevel];
    }
    //---
    public int GetBuyPrice(Turret.TurretTypes turretType, int iTurretUpgLevel)
    {
        return GetBuyPrice ((int)turretType, iTurretUpgLevel);
    }

    //---
    public int GetDestroyPrice(int iTurretTypeNo, int iTurretUpgLevel)
    {
        // The refund is half the total paid for levels 0 through iTurretUpgLevel, rounded up: type
        // 0 at level 1 sums 10 + 9 = 19, which is odd, so 20 / 2 = 10; at level 2 the sum is 27
        // and the refund is 14.
        int iPrice = 0;
        for(int i = 0; i < iTurretUpgLevel + 1; i++)
            iPrice += GetBuyPrice (iTurretTypeNo, i);
        iPrice += iPrice % 2;
        return iPrice / 2;
    }
    //---
    public int GetDestroyPrice(Turret.TurretTypes turretType, int iTurretUpgLevel)
    {
        return GetDestroyPrice ((int)turretType, iTurretUpgLevel);
    }

    //---
    public float GetBaseValuePerSec(Turret.TurretTypes turretType, int iLevel)
    {
        // The research level for this turret type scales every base value by 5% compounded.
        float fUpgLevel = US.ins.iTurretLevelUpg[(int)turretType];
        float fValue = 0f;
        switch (turretType) 
        {
            case Turret.TurretTypes.Gun:
                fValue = 20f * Mathf.Pow(1.05f, fUpgLevel);
                break;
            case Turret.TurretTypes.Slow:
                fValue = 20f * Mathf.Pow(1.05f, fUpgLevel);
                break;
            case Turret.TurretTypes.Plasma:
                fValue = 50f * Mathf.Pow(1.05f, fUpgLevel);
                break;
            case Turret.TurretTypes.Flame:
                fValue = 90f * Mathf.Pow(1.05f, fUpgLevel);
                break;
            case Turret.TurretTypes.Acid:
                fValue = 65f * Mathf.Pow(1.05f, fUpgLevel);
                break;
            case Turret.TurretTypes.Rocket:
            {
                fValue = 100f * Mathf.Pow(1.05f, fUpgLevel);
                // Rocket at level 2 is halved before the shared multiplier, so its net factor is
                // 2.9 / 2 = 1.45: a base of 100 becomes 145 at research 0.
                if (iLevel == 2) fValue /= 2f;
            }
            break;
            case Turret.TurretTypes.Tesla:
                fValue = 150f * Mathf.Pow(1.05f, fUpgLevel);
            break;
        }

        // Level 0 keeps the base, level 1 multiplies it by 1.85 and level 2 by 2.9; other values
        // get no multiplier. Example: Gun at research 0 and level 1 yields 20 * 1.85 = 37.
        if (iLevel == 1) fValue *= 1.85f;
        if (iLevel == 2) fValue *= 2.9f;

        return fValue;
    }

    //---
    public float GetBaseTime(Turret.TurretTypes turretType, int iLevel)
    {
        int iUpgLevelRes = US.ins.iTurretLevelUpg[(int)turretType];

        float fLevel = iLevel;
        float fUpgLevel = iUpgLevelRes;
        float fValue = 0f;
        switch (turretType) 
        {
            case Turret.TurretTypes.Gun:
                fValue = 0.2f;
            break;
            case Turret.TurretTypes.Slow:
                // Slow and Plasma shorten by 0.15 s per level, so Slow runs 1.2, 1.05 and 0.9 s.
                fValue = 1.2f - 0.15f * fLevel;
            break;
            case Turret.TurretTypes.Plasma:
                fValue = 2.0f - 0.15f * fLevel;
            break;
            case Turret.TurretTypes.Flame:
                fValue = 0.2f;
            break;
            case Turret.TurretTypes.Acid:
                fValue = 0.15f;
            break;
            case Turret.TurretTypes.Rocket:
            {
                fValue = 3.0f - fLevel*0.5f;
                // Rocket at level 2: 3.0 - 1.0 = 2.0, halved to 1.0 s.
                if (iLevel == 2) fValue /= 2;
            }
            break;
            case Turret.TurretTypes.Tesla:
                fValue = 1f;
            break;
        }          

        // Each research level shortens the interval by 1% compounded: level 10 gives 0.99^10.
        if (iUpgLevelRes > 0) fValue *= Mathf.Pow (0.99f, fUpgLevel);

        return fValue;
    }

    //---
    public float GetEffectTime(Turret.TurretTypes turretType, int iLevel)
    {
        // Only Slow and Acid have a lasting effect; every other type returns 0.
        if ((turretType != Turret.TurretTypes.Slow)
            && (turretType != Turret.TurretTypes.Acid))
            return 0f;

        float fLevel = iLevel;
        float fUpgLevel = US.ins.iTurretLevelUpg[(int)turretType];
        float fValue = 0f;
        // The effect grows 0.5 s per level and 1% compounded per research level: Slow at level 1
        // with no research lasts 3 s, and Acid at level 2 lasts 4 s.
        if (turretType == Turret.TurretTypes.Slow) fValue = (2.5f + fLevel*0.5f) * Mathf.Pow (1.01f, fUpgLevel);
        else fValue = (3f + fLevel*0.5f) * Mathf.Pow (1.01f, fUpgLevel);

        return fValue;
    }

    //---
    public float GetRadius(Turret.TurretTypes turretType, int iLevel)
    {
        float fUpgLevel = US.ins.iTurretLevelUpg[(int)turretType];
        float fLevel = iLevel;
        float fValue = 0.0f;
        switch (turretType) 
        {
        case Turret.TurretTypes.Gun:
            fValue = 1.5f + fLevel*0.5f;
            break;
        case Turret.TurretTypes.Slow:
            fValue = 1.5f + fLevel*0.5f;
            break;
        case Turret.TurretTypes.Plasma:
            fValue = 1.5f + fLevel*0.5f;
            break;
        case Turret.TurretTypes.Flame:
            fValue = 1.5f;
            break;
        case Turret.TurretTypes.Acid:
            fValue = 1.5f;
            break;
        case Turret.TurretTypes.Rocket:
            fValue = 3.5f + fLevel;
            break;
        case Turret.TurretTypes.Tesla:
            fValue = 2.0f + fLevel*0.5f;
            break;
        }

        // Acid and Flame keep a fixed 1.5 radius; all other types grow 1% compounded per research
        // level, e.g. Rocket at level 2 with no research reaches 5.5.
        if ((turretType != Turret.TurretTypes.Acid)
            && (turretType != Turret.TurretTypes.Flame))
            fValue *= Mathf.Pow (1.01f, fUpgLevel);

        return fValue;
    }

    //---
    public float GetGasEffectTime(int iGasNo)
    {
        // Gas 1 lasts a fixed 4 s regardless of research; other gases last 5 s plus 0.1 s per
        // research level, e.g. 6 s at level 10.
        if (iGasNo == 1) return 4f;

        //---
        float fUpgLevel = US.ins.iGasLevelUpg[iGasNo];
        float fValue = 5f + fUpgLevel*0.1f;
        return fValue;
    }

    //---
    public float GetGasDamagePerSec(int iGasNo)
    {
        // Gas 0 deals no damage; the others deal 20 per second, rising 5% compounded per research
        // level.
        if (iGasNo == 0) return 0f;

        //---
        float fUpgLevel = US.ins.iGasLevelUpg[iGasNo];
        float fValue = 20f * Mathf.Pow (1.05f, fUpgLevel);
        return fValue;
    }

}
