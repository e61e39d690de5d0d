/*
 * Returns a muzzle position for a rotation in degrees. Seven stored points cover 0–90 degrees in
 * 15-degree steps and are mirrored about vCenter for the other three quadrants.
 */
using UnityEngine;

public class ShootPoint : MonoBehaviour {

    public Vector3 vCenter;
    public Vector3 [] vList = new Vector3[7];

    public Vector3 GetShootPoint (float fRot)
    {
        int iIndex = 0;

        int iTempRot = (int)fRot;

        if (fRot >= 0.0f && fRot <= 90.0f)
        {
            iIndex = iTempRot / 15;
            

            return vList[iIndex];
        }

        if (fRot < 180.0f)
        {
            // At 120 degrees, the index is 6 - 2 = 4, which is the 60-degree point mirrored in x.
            iIndex = 6 - ((iTempRot - 90) / 15);

            Vector3 vTemp = vList[iIndex];
            vTemp.x = 2.0f * vCenter.x - vTemp.x;

            return vTemp;
        }

        if (fRot < 270.0f)
        {
            // In this quadrant, mirroring in both axes means 200 degrees uses the 20-degree point,
            // which is index 1.
            iIndex = (iTempRot - 180) / 15;

            Vector3 vTemp = vList[iIndex];
            vTemp.x = 2.0f * vCenter.x - vTemp.x;
            vTemp.y = 2.0f * vCenter.y - vTemp.y;

            return vTemp;
        }

        iIndex = 6 - ((iTempRot - 270) / 15);

        Vector3 vTemp2 = vList[iIndex];
        vTemp2.y = 2.0f * vCenter.y - vTemp2.y;

        return vTemp2;
    }
}
