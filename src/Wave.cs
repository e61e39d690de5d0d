/*
 * One wave of a level: a start delay, per-path attack lists that WaveMngr consumes, and a flag
 * marking its preview as shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class Wave : MonoBehaviour {
    [HideInInspector]
    public bool bWaveInfoShown;
    [HideInInspector]
    public float fWaitTime = 1f;

    [HideInInspector]
    public List<WaveWay> listWaveWays = new List<WaveWay>();

    [HideInInspector]
    public bool bEditorGroupVisible = true;
}
