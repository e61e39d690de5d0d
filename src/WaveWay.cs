/*
 * Pairs one enemy path with the ordered attacks spawned along it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveWay : MonoBehaviour {
    public Way way;

    public List<WaveAttack> listWaveAtack = new List<WaveAttack>();

    public bool bEditorGroupVisible = true;
}
