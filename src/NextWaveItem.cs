/*
 * One slot of the next-wave panel; ShowItem fills in and activates it, and HideItem deactivates
 * it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[Serializable]
public class NextWaveItem
{
    public GameObject goBase;
    public Image imgEnemy;
    public Text txCount;
    public Text txHp;

    public void HideItem()
    {
        goBase.SetActive(false);
    }

    public void ShowItem(NextWaveInfo nextWaveInfo)
    {
        // The enemy enum's integer value indexes MenuNextWave's sprite list, so that list must
        // follow the enum order.
        imgEnemy.sprite = MenuNextWave.ins.listSpriteEnemy[(int)nextWaveInfo.enemyType];
        txCount.text = "Count : " + nextWaveInfo.iCount.ToString();
        txHp.text = "T.HP:" + nextWaveInfo.iTotalHp.ToString();

        goBase.SetActive(true);
    }
}
