/*
 * Shows an info panel for one turret type, with a fixed description and an image. While the panel
 * is open, the level's game menu is hidden; HideMenu swaps them back. Awake stores the instance in
 * ins so other code can reach it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurretPreInfMngr : MonoBehaviour
{
    public static TurretPreInfMngr ins;
    public Image imgTurret;
    public Sprite[] listTurretSprite;
    public Text txInf;

    private void Awake()
    {
        ins = this;
    }

    public void ShowMenu(Turret.TurretTypes turretType)
    {
        switch (turretType) {
            case Turret.TurretTypes.Gun:
                txInf.text = "Little effect on Tanks";
                break;
            case Turret.TurretTypes.Slow:
                txInf.text = "Effective on all vehicles";
                break;
            case Turret.TurretTypes.Plasma:
                txInf.text = "Little effect on Air vehicles";
                break;
            case Turret.TurretTypes.Flame:
                txInf.text = "Effective on Tanks, Little Effect on Air/Others";
                break;
            case Turret.TurretTypes.Acid:
                txInf.text = "Little effect on Tanks and Air";
                break;
            case Turret.TurretTypes.Rocket:
                txInf.text = "Effective on all vehicles";
                break;
            case Turret.TurretTypes.Tesla:
                txInf.text = "Effective on all vehicles";
                break;
            default:
                Debug.Log("TurretPreInfMngr : ShowMen : missing turret type");
                txInf.text = string.Empty;
                break;
        }

        // The sprite is picked by casting the enum to an index, so listTurretSprite must follow
        // the TurretTypes order, from Gun at 0 to Tesla at 6.
        imgTurret.sprite = listTurretSprite[(int)turretType];
        Level.ins.goMenuGame.SetActive(false);
        gameObject.SetActive(true);
    }

    public void HideMenu()
    {
        Level.ins.goMenuGame.SetActive(true);
        gameObject.SetActive(false);
    }
}
