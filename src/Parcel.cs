/*
 * One grid cell, tracking its state and any turret on it; SetTurret and SetEmpty keep the two
 * consistent.
 */
using UnityEngine;

public class Parcel : MonoBehaviour {

    public ParcelMngr.ParcelStates state = ParcelMngr.ParcelStates.Empty;

    [HideInInspector]
    public Turret turret;

    public void SetTurret (Turret newTurret)
    {
        turret = newTurret;
        state = ParcelMngr.ParcelStates.Turret;
    }

    public void SetEmpty ()
    {
        turret = null;
        state = ParcelMngr.ParcelStates.Empty;
    }
}
