/*
 * One upcoming enemy group: its type, how many enemies it has, and their combined hit points.
 */
using UnityEngine;

public class NextWaveInfo  {

    public EnemyInfo.EnemyTypes enemyType;
    public int iTotalHp = 0;
    public int iCount = 0;
}
