/*
 * Serializable settings for one bottom-menu button: its action type, the sprite InputMngr
 * hit-tests and dims, an enabled flag hidden from the Inspector, and a turret or bomb subtype.
 */
using UnityEngine;

[System.Serializable]
public class HoverItem
{
    public enum HoverItemTypes
    {
        Turret,     // 0
        TargetPrev,
        TargetSet,
        TargetNext,
        GasSlow,
        GasAcid,
        Bomb,   // 6
    }

    public enum BombTypes
    {
        None = -1,
    }

    public HoverItemTypes type;
    public SpriteRenderer spriteRendererButton;


    [HideInInspector]
    public bool bBtnEnabled;

    public Turret.TurretTypes turretType = Turret.TurretTypes.None;

    public BombTypes bombType = BombTypes.None;
    
}
