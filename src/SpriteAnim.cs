/*
 * Steps a SpriteRenderer through listSprite at fFps frames per second and holds still while the
 * level is paused. StartGame rewinds it and chooses between looping and playing once, after which
 * the object deactivates itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteAnim : MonoBehaviour 
{
    public List<Sprite> listSprite;
    public float fFps = 30f;
    private float fSpriteChangeTime = 1f;

    private SpriteRenderer spriteRenderer;
    private int     iSprite = 0;
    private float   fSpriteTime = 0f;
    private bool    bOneTime = false;

    //---
    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer> ();
        // Interval is 1 / fFps, e.g. 30 fps gives 0.033 s per frame.
        fSpriteChangeTime = 1f / fFps;
    }

    //---
    public void StartGame(bool bOneTime)
    {
        this.bOneTime = bOneTime;
        iSprite = 0;
        fSpriteTime = 0f;
    }

    //---
    void Update()
    {
        if (Level.ins.bPaused) return;

        fSpriteTime += Time.deltaTime;
        // Subtracting the interval instead of zeroing it keeps the leftover time, so frame timing
        // does not drift; at most one frame advances per Update.
        if (fSpriteTime > fSpriteChangeTime)
        {
            fSpriteTime -= fSpriteChangeTime;
            iSprite++;
            if (iSprite > listSprite.Count - 1)
            {
                iSprite = 0;
                // In one-shot mode the object is disabled when the index wraps, so the last sprite
                // in the list is the final one shown.
                if (bOneTime) 
                {
                    gameObject.SetActive (false);
                    return;
                }
            }
            ChangeSprite ();
        }
    }

    //---
    private void ChangeSprite()
    {
        spriteRenderer.sprite = listSprite [iSprite];
    }

}
