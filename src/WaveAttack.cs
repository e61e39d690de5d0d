/*
 * A group of identical enemies on one path; WaveMngr counts down its timers and iCount while
 * spawning them.
 */
using UnityEngine;

public class WaveAttack : MonoBehaviour {
    public float fAttackWaitTime = 0, fWaitTimeForNextEnemy = 0;

    public EnemyInfo.EnemyTypes enemyType = EnemyInfo.EnemyTypes.SUV;
    public float fSpeed = 1f, fHealth = 50f, fDistanceToNext = 1;
    public int iCount = 1;
    public bool bEditorGroupVisible = true;

    public int iKillCoin = 3, iKillExp = 3;

}
