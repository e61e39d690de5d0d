/*
 * Forces the main camera to a fixed 2048×1280 aspect and converts grid cells to world positions
 * and world positions to canvas units.
 */
using UnityEngine;

public class ScrMngr : MonoBehaviour {

    public static ScrMngr ins;

    float fNativeWidth = 2048.0f;
    float fNativeHeight = 1280.0f;
    public float fUnitsToPixels = 128.0f;

    // Use this for initialization
    void Awake ()
    {
        ins = this;
    }
	
	void Start ()
    {
        Camera.main.aspect = fNativeWidth / fNativeHeight;
    }

    public Vector3 WorldPointToUICanvasPoint(Vector3 v)
    {
        float x = (float)Screen.width / Screen.height;
        // Horizontal scale is corrected by the ratio of the real screen aspect to the forced
        // camera aspect.
        v.x *= fUnitsToPixels * x / Camera.main.aspect;
        v.y *= fUnitsToPixels;

        return v;
    }

    public Vector3 ParcelToWorld (int x, int y)
    {
        float fKolon = ParcelMngr.ins.listParcelRow[0].listParcel.Count;
        float fSatir = ParcelMngr.ins.listParcelRow.Count;

        // Cells are one unit apart and centred on the origin: with 10 columns, x 0 maps to -4.5
        // and x 9 to 4.5.
        Vector3 vPos = new Vector3(-fKolon / 2.0f + 0.5f + x, -fSatir / 2.0f + 0.5f + y, 0.0f);
        vPos = Level.GetFixedPosZ(vPos);

        return vPos;
    }
}
