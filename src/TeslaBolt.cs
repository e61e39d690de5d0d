/*
 * Stretches and turns goBolt so that it spans from vBegin to vEnd, rebuilding it in Update only
 * when either end differs from the values recorded in Start.
 */
using UnityEngine;

public class TeslaBolt : MonoBehaviour 
{	
    public GameObject goBolt;
    public Vector3 vBegin = new Vector3 (0f, 0f, 0f);
    public Vector3 vEnd = new Vector3 (2f, 0f, 0f);

    private Vector3 vBeginLast;
    private Vector3 vEndLast;
    private float fBoltWidth = 2f;

    //---
    void Start()
    {
        vBeginLast = vBegin;
        vEndLast = vEnd;
        UpdateBolt ();
    }

    //---
    void Update()
    {
        if (Level.ins.bPaused) return;

        if (vBegin == vBeginLast && vEnd == vEndLast) return;

        UpdateBolt();
    }

    //---
    private void UpdateBolt()
    {
        float fDist = Vector3.Distance(vBegin, vEnd);
        Vector3 vDist = vEnd - vBegin;
        // The angle is mapped to the range 0 to 360: a bolt pointing straight down gives an atan2
        // of -90, stored as 270.
        float fRotZ = Mathf.Atan2 (vDist.y, vDist.x) * Mathf.Rad2Deg;
        if (fRotZ < 0f) fRotZ += 360f;

        // A span of 4 units gives an x-scale of 4 / 2 = 2; the bolt is placed at vBegin, so it
        // extends from there toward vEnd.
        goBolt.transform.localScale = new Vector3 (fDist / fBoltWidth, 1f, 1f);
        goBolt.transform.position = vBegin;
        goBolt.transform.rotation = Quaternion.Euler (0f, 0f, fRotZ);
    }

}
