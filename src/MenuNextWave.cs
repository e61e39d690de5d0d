/*
 * Shows upcoming enemy groups in batches. Each pass fills the item slots with the next groups
 * whose count is positive, slides the panel in, waits, slides it out and repeats with what is
 * left. bMenuVisible tells MenuAnimFinished whether the finished animation was the slide-in or the
 * slide-out. ShowMenu keeps the caller's list itself, and entries are removed from it as they are
 * shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuNextWave : MonoBehaviour, MenuAnimCallBack {

    public static MenuNextWave ins;
    public MenuAnim menuAnim;
    public List<NextWaveItem> listNextWaveItem;
    public List<Sprite> listSpriteEnemy;
    List<NextWaveInfo> listNextWaveInfo;
    bool bMenuVisible = false;

	// Use this for initialization
	void Awake ()
    {
        ins = this;
        // The panel starts inactive in the scene.
        gameObject.SetActive(false);
    }

    public void ShowMenu(List<NextWaveInfo> listNextWaveInfo)
    {
        this.listNextWaveInfo = listNextWaveInfo;

        ShowNewList();
    }

    void ShowNewList()
    {
        bMenuVisible = false;

        // With no group of a count above zero left, no animation starts, which ends the show/hide
        // cycle.
        if (listNextWaveInfo.TrueForAll(nextWaveInfo => nextWaveInfo.iCount <= 0))
        {
            return;
        }

        for (int i = 0; i < listNextWaveItem.Count; i++)
        {
            // Drops groups with a count of zero or less so each slot gets the next group worth
            // showing.
            while (listNextWaveInfo.Count > 0 && listNextWaveInfo[0].iCount <= 0)
            {
                listNextWaveInfo.RemoveAt(0);
            }

            // Once the groups run out, the remaining slots are hidden.
            if (listNextWaveInfo.Count == 0)
            {
                listNextWaveItem[i].HideItem();
                continue;
            }

            if (listNextWaveInfo[0].iCount == 0)
            {
                listNextWaveItem[i].HideItem();
                continue;
            }

            listNextWaveItem[i].ShowItem(listNextWaveInfo[0]);

            if (listNextWaveInfo.Count > 0)
            {
                listNextWaveInfo.RemoveAt(0);
            }
        }

        bMenuVisible = true;

        // Slides in over 2 seconds; MenuAnimFinished is called back when the slide ends.
        menuAnim.StartAnim(MenuAnim.MenuAnimTypes.LeftToCenter, this, 2.0f);
    }

    public void MenuAnimFinished()
    {
        // After a slide-in, schedule the hide; after a slide-out, show the next batch.
        if (bMenuVisible)
        {
            StartCoroutine("WaitAndHideMenu");

            return;
        }

        ShowNewList();
    }

    public IEnumerator WaitAndHideMenu()
    {
        // Keeps the panel centred for 1.8 seconds. Clearing the flag makes the next callback load
        // the next batch instead of hiding again.
        yield return new WaitForSeconds(1.8f);

        bMenuVisible = false;

        menuAnim.StartAnim(MenuAnim.MenuAnimTypes.CenterToLeft, this, 1.0f);
    }
}
