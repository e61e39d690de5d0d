/*
 * Serializable stats for one kind of enemy: speed, health, waypoint distance, and coin and
 * experience rewards. GetMainType sorts the enemy type into Air, Tank or Other by its position in
 * the enum.
 */
using UnityEngine;

[System.Serializable]
public class EnemyInfo
{
    public EnemyTypes enemyType = EnemyTypes.SUV;
    public float fSpeed = 1f;
    public float fHealth = 20f;
    public float fDistanceForNext = 1.5f;//웨이포인트와의 거리
    public int iKillCoin = 5;
    public int iKillExp = 5;

    /// <summary>
    /// GetMainType depends on this declaration order; reordering or inserting values changes how
    /// types are grouped.
    /// </summary>
    public enum EnemyTypes
    {
        DronA,
        DronB,
        DronC, 
        SUV,
        CombatVehicle,
        TankA,
        TankB,
        TankC,
        TankD,
        TankE,
        SmallPlaneA,
        SmallPlaneB,
        BuggyA,
        BuggyB,
        BuggyC
    };

    public enum EnemyMainTypes
    {
        Air,
        Tank,
        Other
    };

    public EnemyMainTypes GetMainType()
    {
        int iEnemyType = (int)enemyType;
        // TankA through TankE, a contiguous range, count as Tank.
        if (iEnemyType >= (int)EnemyTypes.TankA && iEnemyType <= (int)EnemyTypes.TankE)
        {
            return EnemyMainTypes.Tank;
        }
        else if (iEnemyType >= (int)EnemyTypes.SmallPlaneA && iEnemyType <= (int)EnemyTypes.SmallPlaneB
            || iEnemyType <= (int)EnemyTypes.DronC
            )
        {
            // Air covers SmallPlaneA and SmallPlaneB plus every value up to DronC (DronA to
            // DronC); SUV, for example, matches neither range and falls to Other.
            return EnemyMainTypes.Air;
        }
        else
        {
            return EnemyMainTypes.Other;
        }
    }
}
