/*
 * Exposes the grid, as rows of parcels, through a static instance set in Awake, and defines the
 * parcel states.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParcelMngr : MonoBehaviour {

    [HideInInspector]
    public static ParcelMngr ins;

    [HideInInspector]
    public bool bEditorActive = false;

    public List<ParcelRow> listParcelRow;

    public enum ParcelStates
    {
        Empty = 0,
        Disable,
        Turret,
        Way
    };

	// Use this for initialization
	void Awake ()
    {
        ins = this;
    }
}
