/*
 * Holds one touch's phase plus its screen and world coordinates, with no behaviour of its own.
 */
using UnityEngine;

class HoverTouch {

    public HoverTouchStates state;
    public float fTouchX;
    public float fTouchY;
    public float fWorldX;
    public float fWorldY;

    public enum HoverTouchStates
    {
        None = 0,
        Began,
        Move,
        End
    };
}
