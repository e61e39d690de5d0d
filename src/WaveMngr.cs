/*
 * Spawns a level's enemies wave by wave through a small state machine that runs from Update and
 * halts while the level is paused. In Active it works only on the front wave: after a countdown it
 * spawns from each path's front attack, and once every path's front attack is spent it drops those
 * attacks together, and finally the wave itself. Between waves it waits in WaitingWaveEnd until no
 * enemies remain; after the last wave, End calls the level's end and then stops for good. The wave
 * list and its attacks' counts and timers are consumed as it goes, so totals are computed in Start
 * beforehand.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveMngr : MonoBehaviour {
    /// <summary>
    /// Active spawns the front wave, WaitingWaveEnd waits for the field to clear, End finishes the
    /// level and GameEnd stops all work; the field starts at Active because it is the enum's first
    /// value.
    /// </summary>
    private enum WaveMngrStates { Active, WaitingWaveEnd, End, GameEnd };
    public List<Wave> listWave = new List<Wave>(); //set by level designer

    [HideInInspector]
    public int iLevelStartLife = 10;
    [HideInInspector]
    public int iLevelStartCoin = 0;

    [HideInInspector]
    public static WaveMngr ins;
    WaveMngrStates waveMngrState;

    [HideInInspector]
    public float fMinHealthForExp = 150f, fMinHealthForCoin = 50f;

    //stats
    [HideInInspector]
    public float fTotalHp = 0; //total hp of all enemies
    [HideInInspector]
    public int iTotalExp = 0, iTotalCoin = 0;

    [HideInInspector]
    public int iWaveNo, iWaveTotalCount;

    bool bWaveSecVisible;

    void Awake() {
        ins = this;
    }

    void Start() {
        CalculateTotals();

        // iWaveTotalCount is taken before any wave is removed, so it stays the level's full wave
        // count.
        iWaveNo = 1;
        iWaveTotalCount = listWave.Count;
        UpdateWaveText();
        bWaveSecVisible = false;

        // Gives the first wave a countdown of at least 5 seconds; 5.3 makes the displayed whole
        // seconds start at 5.
        if(listWave != null && listWave.Count>0 && listWave[0].fWaitTime < 5)
            listWave[0].fWaitTime = 5.3f;
    }

    /// <summary>
    /// Example: the second of five waves reads "Wave 2 of 5".
    /// </summary>
    public void UpdateWaveText() {
        Level.ins.txWaveNo.text = "Wave " + iWaveNo.ToString() + " of " + iWaveTotalCount.ToString();
    }

    void Update() {
        if (Level.ins.bPaused)
            return;

        if (waveMngrState == WaveMngrStates.GameEnd) {
            return;
        }

        switch (waveMngrState) {
            case WaveMngrStates.Active:
            HandleWaveMngrStateActive();
            break;
            case WaveMngrStates.WaitingWaveEnd:
            HandleWaveMngrStateWaitingWaveEnd();
            break;
            case WaveMngrStates.End:
            // The level ends only once the last spawned enemies are gone and the level has neither
            // ended nor failed already; with a LevelDesigner present it stops without calling
            // LevelEnd.
            if (Level.ins.listEnemyInGame.Count == 0) {
                if (Level.ins.levelState != Level.LevelStates.GameEnd && Level.ins.levelState != Level.LevelStates.GameFailed) {
                    //logic for level designer
                    if (LevelDesigner.ins == null) {
                        Level.ins.LevelEnd();
                    }

                    waveMngrState = WaveMngrStates.GameEnd;
                }
            }
            break;
        }
    }

    /// <summary>
    /// Sums raw health, experience and coins over every attack still in the list; e.g. an attack of
    /// 4 enemies with 50 health adds 200. Difficulty scaling from GetEnemyInfo is not applied, and
    /// a call after waves have started counts only what remains.
    /// </summary>
    public void CalculateTotals() {
        fTotalHp = 0;
        iTotalExp = 0;
        iTotalCoin = 0;
        foreach (Wave wave in listWave) {
            foreach (WaveWay way in wave.listWaveWays) {
                foreach (WaveAttack waveAttack in way.listWaveAtack) {
                    fTotalHp += waveAttack.fHealth * waveAttack.iCount;
                    iTotalExp += waveAttack.iKillExp * waveAttack.iCount;
                    iTotalCoin += waveAttack.iKillCoin * waveAttack.iCount;
                }
            }
        }

    }

    //show current wave and arrows
    void ShowWaveInfo(Wave wave) {
        // One entry per enemy sprite in the next-wave menu, indexed by the enemy type's integer
        // value.
        int iCount = MenuNextWave.ins.listSpriteEnemy.Count;
        List<NextWaveInfo> listNextWaveInfo = new List<NextWaveInfo>();

        for (int i = 0; i < iCount; i++) {
            NextWaveInfo nextWaveInfo = new NextWaveInfo();
            nextWaveInfo.enemyType = (EnemyInfo.EnemyTypes)i;
            nextWaveInfo.iCount = 0;
            nextWaveInfo.iTotalHp = 0;
            listNextWaveInfo.Add(nextWaveInfo);
        }

        //setup the list
        foreach (WaveWay way in wave.listWaveWays) {
            foreach (WaveAttack waveAttack in way.listWaveAtack) {
                int iIndex = (int)waveAttack.enemyType;
                // Enemy types with no sprite slot are logged and left out of the preview.
                if (iIndex > listNextWaveInfo.Count - 1) {
                    Debug.Log("WaveMngr:ShowWaveInfo : missing enemy tyep : " + waveAttack.enemyType.ToString());
                    continue;
                }
                EnemyInfo enemyInfo = GetEnemyInfo(waveAttack);

                NextWaveInfo nextWaveInfo = listNextWaveInfo[iIndex];
                nextWaveInfo.iCount += waveAttack.iCount;
                // Health uses difficulty-scaled values truncated per enemy: 3 enemies of 50 health
                // on Casual level 0 scale to 42.75 each, truncated to 42, for a total of 126.
                nextWaveInfo.iTotalHp += waveAttack.iCount * (int)enemyInfo.fHealth;
            }

            //show arrow
            WayArrow wayArrow = Level.ins.poolerWayArrow.GetGo().GetComponent<WayArrow>();
            if (wayArrow != null) {
                wayArrow.gameObject.SetActive(true);
                wayArrow.StartGame(8, way.way);
            }
        }

        //show wave
        MenuNextWave.ins.ShowMenu(listNextWaveInfo);
    }

    /// <summary>
    /// Copies an attack's stats and scales health and speed by difficulty and zero-based level.
    /// Casual eases levels below 8 (below 2, health ×0.855 and speed ×0.9025 in total), leaves 8 to
    /// 24 unchanged and toughens levels from 25 on. Normal and any other difficulty always raise
    /// both values.
    /// </summary>
    EnemyInfo GetEnemyInfo(WaveAttack waveAttack) {
        EnemyInfo enemyInfo = new EnemyInfo();
        enemyInfo.enemyType = waveAttack.enemyType;
        enemyInfo.fHealth = waveAttack.fHealth;
        enemyInfo.fSpeed = waveAttack.fSpeed;
        enemyInfo.iKillCoin = waveAttack.iKillCoin;
        enemyInfo.iKillExp = waveAttack.iKillExp;

        if (US.ins.levelDifficulty == US.LevelDifficulties.Casual) {
            if (US.ins.iLevel < 8) {
                enemyInfo.fHealth *= 0.95f;
                enemyInfo.fSpeed *= 0.95f;

                if (US.ins.iLevel < 2) {
                    enemyInfo.fHealth *= 0.9f;
                    enemyInfo.fSpeed *= 0.95f;
                }
            }
            else if (US.ins.iLevel > 29) {
                enemyInfo.fSpeed *= 1.10f;
                enemyInfo.fHealth *= 1.20f;
            }
            else if (US.ins.iLevel > 24) {
                enemyInfo.fSpeed *= 1.10f;
                enemyInfo.fHealth *= 1.10f;
            }
        }
        else if (US.ins.levelDifficulty == US.LevelDifficulties.Normal) {
            if (US.ins.iLevel < 10) {
                enemyInfo.fSpeed *= 1.1f;
                enemyInfo.fHealth *= 1.15f;
            } else {
                enemyInfo.fSpeed *= 1.15f;
                enemyInfo.fHealth *= 1.2f;
            }
        }
        else {
            // Levels 3 and 5 are checked first, so their health is raised less than on the other
            // levels below 8.
            if (US.ins.iLevel == 3 || US.ins.iLevel == 5) {
                enemyInfo.fHealth *= 1.25f;
                enemyInfo.fSpeed *= 1.20f;
            }
            else if (US.ins.iLevel < 8) {
                enemyInfo.fHealth *= 1.30f;
                enemyInfo.fSpeed *= 1.15f;
            }
            else {
                enemyInfo.fHealth *= 1.20f;
                enemyInfo.fSpeed *= 1.15f;
            }
        }
        return enemyInfo;
    }

    //wave-managers functions latest code

    void HandleWaveMngrStateActive() {
        // Only the front wave is handled; waves are removed from the list when done, so index 0 is
        // the current one.
        Wave wave = listWave[0];
        // The preview, path arrows and countdown appear once per wave, on its first Active frame.
        if (wave.bWaveInfoShown == false) {
            wave.bWaveInfoShown = true;
            ShowWaveInfo(wave);
            bWaveSecVisible = true;
            Level.ins.txWaveSec.gameObject.SetActive(true);
        }

        wave.fWaitTime -= Time.deltaTime;
        if (bWaveSecVisible) {
            // The countdown shows whole seconds truncated, e.g. 5.3 shows 5, and hides once it
            // drops under one second.
            Level.ins.txWaveSec.text = "Wave starts in " + ((int)wave.fWaitTime).ToString();

            if (wave.fWaitTime < 1) {
                bWaveSecVisible = false;
                Level.ins.txWaveSec.gameObject.SetActive(false);
            }
        }
        

        // Spawning starts only after the countdown, and fWaitTime stays at or below zero for the
        // rest of the wave.
        if (wave.fWaitTime > 0)
            return;
        bool bFinished = true;

        //iterate each way, listWaveAtack
        foreach (WaveWay way in wave.listWaveWays) {
            if (way.listWaveAtack.Count == 0) //no enemy in this way
                continue; //loop to next way

            WaveAttack waveAttack = way.listWaveAtack[0];

            if (waveAttack.iCount > 0) {
                bFinished = false;
            }

            //set wait time for current attack
            waveAttack.fAttackWaitTime -= Time.deltaTime;
            // fAttackWaitTime delays the attack's first spawn.
            if (waveAttack.fAttackWaitTime > 0) {
                bFinished = false;
                continue;
            }

            //set wait time for next enemy
            waveAttack.fWaitTimeForNextEnemy -= Time.deltaTime;
            if (waveAttack.fWaitTimeForNextEnemy > 0) {
                bFinished = false;
                continue;
            }

            //create enemy
            if (waveAttack.iCount <= 0)
                continue;

            EnemyInfo enemyInfo = GetEnemyInfo(waveAttack);

            // If the pooled object has no Enemy component, nothing is used up and the spawn is
            // retried on the next frame.
            Enemy enemy = Level.ins.poolerEnemy.GetGo().GetComponent<Enemy>();

            if (enemy != null) {
                waveAttack.iCount--;
                enemy.gameObject.SetActive(true);
                enemy.StartGame(enemyInfo, way.way);

                // The gap is distance over speed: fDistanceToNext 1 at fSpeed 0.5 gives 2 seconds.
                // The gap is set after the last enemy too, so the attack counts as finished only
                // once that time has passed.
                if (waveAttack.iCount >= 0) {
                    waveAttack.fWaitTimeForNextEnemy = waveAttack.fDistanceToNext / waveAttack.fSpeed;
                }
            }
        }
        if (bFinished == false)
            return;
        bool bOnlyCompletedWaveShow = false;
        // The front attacks of all paths are dropped together; if any path still has attacks, the
        // same wave goes on with those attacks on the following frames.
        foreach (WaveWay way in wave.listWaveWays) {
            if (way.listWaveAtack.Count > 0) {
                way.listWaveAtack.RemoveAt(0);
            }
            if (way.listWaveAtack.Count > 0)
                bOnlyCompletedWaveShow = true;
        }

        if (bOnlyCompletedWaveShow)
            return;

        // The wave is removed once all its paths are empty; if more waves are left, the next one
        // waits until the field is clear.
        listWave.RemoveAt(0);
        if (listWave.Count == 0) {
            waveMngrState = WaveMngrStates.End;
            return;
        }
        else {
            waveMngrState = WaveMngrStates.WaitingWaveEnd;
        }
    }

    void HandleWaveMngrStateWaitingWaveEnd() {
        // Holds until every enemy on the field is gone, then starts the next wave's countdown.
        if (Level.ins.listEnemyInGame.Count > 0)
            return;
        //wave end
        waveMngrState = WaveMngrStates.Active;
        iWaveNo++;
        // Clamped so the label never shows more than the total.
        if (iWaveNo > iWaveTotalCount)
            iWaveNo = iWaveTotalCount;
        UpdateWaveText();
    }

}
