/*
 * One row of the grid, holding its parcels.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParcelRow : MonoBehaviour {

    public List<Parcel> listParcel;
}
