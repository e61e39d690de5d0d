/*
 * Turns mouse or first-touch input into a per-frame press, drag and release state, then routes it.
 * While a bottom-menu item is held, drags move the turret ghost and a release places or cancels
 * it. Otherwise a press either hits an enabled bottom-menu button or is treated as a grid click
 * that selects an enemy or opens, keeps or closes the New or Update hover menu. The file also runs
 * the bomb and gas cooldowns, drawing their bars and refreshing button states. Abilities spend
 * level experience first, then US.ins.iExp.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InputMngr : MonoBehaviour
{

    [HideInInspector]
    public static InputMngr ins;

    public List<HoverItem> listHoverItems;
    public HoverTurret hoverTurret;


    bool bTouchScreen;
    /// <summary>
    /// A press at or below this world y is checked against the bottom-menu buttons.
    /// </summary>
    float fBottomMenuTopY = -3;
    /// <summary>
    /// UpdateHoverTouch rewrites this every frame, and the click and movement checks read it.
    /// </summary>
    HoverTouch hoverTouch = new HoverTouch();
    /// <summary>
    /// The bottom-menu item pressed and still held. While it is non-null, Update sends input to
    /// CheckMovement instead of the click checks.
    /// </summary>
    HoverItem hoverCurrent;


    /// <summary>
    /// Cooldown bars, scaled on x by the elapsed fraction and shown only while the matching
    /// cooldown runs.
    /// </summary>
    public SpriteRenderer srBombTime;
    public SpriteRenderer srGasSlowTime;
    public SpriteRenderer srGasAcidTime;


    void Awake()
    {
        ins = this;
    }

    // Use this for initialization
    void Start()
    {

        fBombUseRem = 0;
        fGasAcidUseRem = 0;
        fGasSlowUseRem = 0;
        

        hoverTurret.DisableAll();


        // Touch input is read only on Android and iPhone players; everywhere else, the editor
        // included, the mouse is read.
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            bTouchScreen = true;
        }

        UpdateMenuButtons();


        // The target buttons are enabled once here because UpdateMenuButtons has no case for them
        // and leaves their flag unchanged.
        foreach (HoverItem hi in listHoverItems)
        {
            if (hi.type == HoverItem.HoverItemTypes.TargetNext
                || hi.type == HoverItem.HoverItemTypes.TargetPrev
                || hi.type == HoverItem.HoverItemTypes.TargetSet)
            {
                hi.bBtnEnabled = true;
            }
        }
        
    }
    

    // Update is called once per frame
    void Update()
    {
        // Nothing advances, cooldowns included, outside the Game state or while
        // HelpMngr.ins.iCurScr is 0 or more.
        if (Level.ins.levelState != Level.LevelStates.Game)
        {
            return;
        }

        if (HelpMngr.ins.iCurScr >= 0)
        {
            return;
        }

        // bomb 
        if (fBombUseRem > 0)
        {
            // Timers can end slightly below zero, which is harmless because the later checks test
            // <= 0.
            fBombUseRem -= Time.deltaTime;
        }

        if (fGasAcidUseRem > 0)
        {
            fGasAcidUseRem -= Time.deltaTime;
        }

        if (fGasSlowUseRem > 0)
        {
            fGasSlowUseRem -= Time.deltaTime;
        }

        // A cooldown that has just run out still has its bar active at this point, which triggers
        // one UpdateMenuButtons call to re-enable the button. This check must come before the
        // SetActive calls below; once they hide the bar, it never fires.
        if (fBombUseRem <= 0 && srBombTime.gameObject.activeSelf)
        {
            UpdateMenuButtons();
        }

        if (fGasAcidUseRem <= 0 && srGasAcidTime.gameObject.activeSelf)
        {
            UpdateMenuButtons(); 
        }

        if (fGasSlowUseRem <= 0 && srGasSlowTime.gameObject.activeSelf)
        {
            UpdateMenuButtons(); 
        }   

        srBombTime.gameObject.SetActive(fBombUseRem > 0);
        if (srBombTime.gameObject.activeSelf)
        {
            // The bar fills with elapsed time: 12 s left of 30 gives (30 - 12) / 30 = 0.6.
            srBombTime.transform.localScale = new Vector3((fBombUseTotal - fBombUseRem) / fBombUseTotal, 1, 1);
        }


        srGasSlowTime.gameObject.SetActive(fGasSlowUseRem > 0);
        if (srGasSlowTime.gameObject.activeSelf)
        {            
            srGasSlowTime.transform.localScale = new Vector3((fGasSlowUseTotal - fGasSlowUseRem) / fGasSlowUseTotal, 1, 1);
        }

        srGasAcidTime.gameObject.SetActive(fGasAcidUseRem > 0);
        if (srGasAcidTime.gameObject.activeSelf)
        {
            srGasAcidTime.transform.localScale = new Vector3((fGasAcidUseTotal - fGasAcidUseRem) / fGasAcidUseTotal, 1, 1);
        }
        

        // Input is read after the timers, then consumed either by the held item or by the click
        // checks.
        UpdateHoverTouch();

        if (hoverCurrent != null)
        {
            CheckMovement();
        }
        else
        {
            // A handled bottom-menu press closes any open hover menu. An unhandled press falls
            // through to the grid check with the same position.
            if (CheckBottomClick())
            {
                HoverMenuMngr.ins.HideMenu(HoverMenuMngr.HoverMenuTypes.All);
            }
            else
            {
                CheckGameClick();
            }
        }
    }

    public void HideAll()
    {
        hoverTurret.DisableAll();

        // Clearing the held item sends the next press through the click checks again.
        if (hoverCurrent != null)
        {
            hoverCurrent = null;
        }
    }

    public void UpdateMenuButtons()
    {
        foreach (HoverItem hi in listHoverItems)
        {
            // Turret buttons need coins of at least GetBuyPrice(type, 0). Ability buttons need
            // combined experience of at least their cost and a finished cooldown. Disabled buttons
            // are drawn at half alpha, and CheckBottomClick skips them.
            switch (hi.type)
            {
                case HoverItem.HoverItemTypes.Turret:
                    
                    hi.bBtnEnabled = Level.ins.iCoin >= TurUpgMngr.ins.GetBuyPrice(hi.turretType, 0);
                    hi.spriteRendererButton.color = new Color(1, 1, 1, hi.bBtnEnabled ? 1 : 0.5f);
                    break;

                case  HoverItem.HoverItemTypes.Bomb:
                    hi.bBtnEnabled = Level.ins.iExp + US.ins.iExp >= US.ins.iBombExp && fBombUseRem <= 0;
                    hi.spriteRendererButton.color = new Color(1, 1, 1, hi.bBtnEnabled ? 1 : 0.5f);
                    break;

                case HoverItem.HoverItemTypes.GasSlow:
                    hi.bBtnEnabled = Level.ins.iExp + US.ins.iExp >= US.ins.iGasSlowExp && fGasSlowUseRem <= 0;
                    hi.spriteRendererButton.color = new Color(1, 1, 1, hi.bBtnEnabled ? 1 : 0.5f);
                    break;

                case HoverItem.HoverItemTypes.GasAcid:
                    hi.bBtnEnabled = Level.ins.iExp + US.ins.iExp >= US.ins.iGasAcidExp && fGasAcidUseRem <= 0;
                    hi.spriteRendererButton.color = new Color(1, 1, 1, hi.bBtnEnabled ? 1 : 0.5f);
                    break;            
            
            }
        }
    }


    bool CheckBottomClick()
    {
        // Only a fresh press can start a bottom-menu action; drags and releases are ignored here.
        if (hoverTouch.state != HoverTouch.HoverTouchStates.Began)
        {
            return false;
        }

        if (hoverTouch.fWorldY > fBottomMenuTopY)
        {
            return false; 
        }

        float fX = hoverTouch.fWorldX;
        float fY = hoverTouch.fWorldY;

        foreach (HoverItem hi in listHoverItems)
        {
            if (!hi.bBtnEnabled)
            {
                continue; 
            }

            Vector3 v = hi.spriteRendererButton.gameObject.transform.position;

            // The hit test is horizontal only, 0.55 either side of the button centre, because the
            // press is already known to lie in the menu strip. The first enabled match in list
            // order wins.
            if (fX > v.x - 0.55f && fX < v.x + 0.55f)
            {
                // clicked on specific point
                 
                hoverCurrent = hi;

                // Every pressed type becomes the held item, but CheckMovement acts only for
                // turrets; for the others it just clears the item on release.
                switch (hi.type)
                {
                    case HoverItem.HoverItemTypes.Turret:
                        hoverTurret.StartGame(hi.turretType); 
                        // Places the ghost at the press point straight away rather than on the
                        // first drag frame.
                        hoverTurret.UpdatePos(fX, fY, false); 
                        return true;

                    case HoverItem.HoverItemTypes.TargetSet:
                        MainTarget.ins.BtnTargetSetClick(); 
                        return true;

                    case HoverItem.HoverItemTypes.TargetNext:
                        MainTarget.ins.BtnTargetNextClick();
                        return true; 

                    case HoverItem.HoverItemTypes.TargetPrev:
                        MainTarget.ins.BtnTargetPrevClick(); 
                        return true;

                    case HoverItem.HoverItemTypes.Bomb:
                        BtnBombClick();
                        return true;

                    case HoverItem.HoverItemTypes.GasSlow:
                        BtnGasSlowClick(); 
                        return true;

                    case HoverItem.HoverItemTypes.GasAcid:
                        BtnGasAcidClick();
                        return true;

                }
            }

        }

        // Reached for a press in the strip that is not on an enabled button.
        return false;
    }

    void CheckGameClick()
    {
        if (hoverTouch.state != HoverTouch.HoverTouchStates.Began)
        {
            return;
        }

        float fX = hoverTouch.fWorldX;
        float fY = hoverTouch.fWorldY;


        

        // Same cell-to-index shift as HoverTurret.UpdatePos but without its one-row offset, so the
        // index is the cell under the press.
        int iCountX = ParcelMngr.ins.listParcelRow[0].listParcel.Count;
        int iCountY = ParcelMngr.ins.listParcelRow.Count;

        int iParcelX = (int)Mathf.Floor(fX);
        int iParcelY = (int)Mathf.Floor(fY);

        iParcelX += iCountX/2;
        iParcelY += iCountY/2;


        // While the settings panel is shown, presses at index iCountX - 2 or higher (columns 8 and
        // 9 of 10) are ignored. Any other press only starts HoverMenuMngr's WaitAndHideSettings
        // coroutine by name.
        if (HoverMenuMngr.ins.animHoverSettings.gameObject.activeSelf)
        {
            if (iParcelX > iCountX - 3)
            {
                return;
            }

            HoverMenuMngr.ins.StartCoroutine("WaitAndHideSettings");
        }
        else
        {
            if (HoverMenuMngr.ins.iParcelX >= 0)
            {
                // check parcel limits 

                int iX = HoverMenuMngr.ins.iParcelX;
                int iY = HoverMenuMngr.ins.iParcelY;
                // Presses inside a square around the open menu's parcel are left to the menu:
                // radius 1 for Update, 2 for New. For example, a New menu at (4, 3) ignores x 2..6
                // and y 1..5; a press anywhere else closes it.
                int iCorrectorXY = 1;

                if (HoverMenuMngr.ins.hoverMenuType == HoverMenuMngr.HoverMenuTypes.New)
                {
                    iCorrectorXY = 2; 
                }

                if (iParcelX >= iX - iCorrectorXY
                    && iParcelX <= iX + iCorrectorXY
                    && iParcelY >= iY - iCorrectorXY
                    && iParcelY <= iY + iCorrectorXY)
                {
                    return; 
                }
                else
                {
                    HoverMenuMngr.ins.HideMenu(HoverMenuMngr.HoverMenuTypes.All);
                }
                                
            }
            else
            {
                // out of grid 
                if (iParcelX < 0
                    || iParcelX > iCountX - 1
                    || iParcelY < 0
                    || iParcelY > iCountY - 1)
                {
                    HoverMenuMngr.ins.HideMenu(HoverMenuMngr.HoverMenuTypes.All);
                    return;
                }




                float fXX = iCountX;
                float fYY = iCountY;

                // Centre of the pressed cell in world space (10 columns, index 8 gives -5 + 0.5 +
                // 8 = 3.5), converted to a canvas point so the menu opens over that cell.
                Vector3 vUI = new Vector3(-fXX / 2 + 0.5f + iParcelX, -fYY / 2 + 0.5f + iParcelY, 0);
                vUI = ScrMngr.ins.WorldPointToUICanvasPoint(vUI);

                // On a Way parcel, the press selects the first enemy within 0.35 of the raw press
                // point on both axes; if none is there, nothing happens.
                if (ParcelMngr.ins.listParcelRow[iParcelY].listParcel[iParcelX].state == ParcelMngr.ParcelStates.Way)
                {
                    // with mob
                    // find target 

                    foreach (Enemy e in Level.ins.listEnemyInGame)
                    {
                        Vector3 v = e.gameObject.transform.position;

                        if (v.x >= fX - 0.35f && v.x <= fX + 0.35f
                            && v.y >= fY - 0.35f && v.y <= fY + 0.35f)
                        {
                            MainTarget.ins.SelectTarget(e);
                            break;
                        }
                    }

                }
                else if (ParcelMngr.ins.listParcelRow[iParcelY].listParcel[iParcelX].state == ParcelMngr.ParcelStates.Empty)
                {
                    //empty parcel 


                    if (HoverMenuMngr.ins.iParcelX >= 0)
                    {
                        HoverMenuMngr.ins.HideMenu(HoverMenuMngr.HoverMenuTypes.All);
                    }
                    else
                    {
                        HoverMenuMngr.ins.ShowMenu(HoverMenuMngr.HoverMenuTypes.New, vUI, null, iParcelX, iParcelY);
                    }

                }
                else if (ParcelMngr.ins.listParcelRow[iParcelY].listParcel[iParcelX].state == ParcelMngr.ParcelStates.Turret)
                {
                    //there are turret 

                    Turret t = ParcelMngr.ins.listParcelRow[iParcelY].listParcel[iParcelX].turret;

                    if (HoverMenuMngr.ins.iParcelX >= 0)
                    {
                        HoverMenuMngr.ins.HideMenu(HoverMenuMngr.HoverMenuTypes.All);
                    }
                    else
                    {
                        // Opens the Update menu for the turret stored on this parcel.
                        HoverMenuMngr.ins.ShowMenu(HoverMenuMngr.HoverMenuTypes.Update, vUI, t, iParcelX, iParcelY);
                    }
                }

            }
        }

    }
    

    void CheckMovement()
    {
        // Only turrets react to dragging; other held types just wait for release.
        if (hoverTouch.state == HoverTouch.HoverTouchStates.Move)
        {
            switch (hoverCurrent.type)
            {
                case HoverItem.HoverItemTypes.Turret:
                    hoverTurret.UpdatePos(hoverTouch.fWorldX, hoverTouch.fWorldY, false); 
                    break;

            }
        }
        else if (hoverTouch.state == HoverTouch.HoverTouchStates.End)
        {
            // A release commits or cancels the ghost, and the held item is cleared for every type
            // so input returns to the click checks.
            if (hoverCurrent.type == HoverItem.HoverItemTypes.Turret)
            {
                hoverTurret.UpdatePos(hoverTouch.fWorldX, hoverTouch.fWorldY, true); 
            }
            hoverCurrent = null;
        }
    }


    void UpdateHoverTouch()
    {
        if (bTouchScreen)
        {
            // A touch that was down last frame becomes End before touches are read, so the release
            // is still reported once if no touch remains this frame. Otherwise the state falls
            // back to None.
            if (hoverTouch.state == HoverTouch.HoverTouchStates.Move
                || hoverTouch.state == HoverTouch.HoverTouchStates.Began)
            {
                hoverTouch.state = HoverTouch.HoverTouchStates.End;
            }
            else
            {
                hoverTouch.state = HoverTouch.HoverTouchStates.None;
            }

            if (Input.touches.Length > 0)
            {
                // Only the first touch is tracked. Any phase other than Began, Ended or Canceled,
                // Stationary included, counts as Move.
                Touch touch = Input.GetTouch(0);

                hoverTouch.fTouchX = touch.position.x;
                hoverTouch.fTouchY = touch.position.y;

                if (touch.phase == TouchPhase.Began)
                {
                    hoverTouch.state = HoverTouch.HoverTouchStates.Began;
                }
                else if (touch.phase == TouchPhase.Ended
                    || touch.phase == TouchPhase.Canceled)
                {
                    hoverTouch.state = HoverTouch.HoverTouchStates.End;
                }
                else
                {
                    hoverTouch.state = HoverTouch.HoverTouchStates.Move;
                }
            }
        }
        else
        {
            // The mouse state defaults to None each frame. The position is stored only on press
            // and hold, so a release keeps the last held position.
            hoverTouch.state = HoverTouch.HoverTouchStates.None;


            if (Input.GetMouseButtonDown(0))
            {
                hoverTouch.state = HoverTouch.HoverTouchStates.Began;

                hoverTouch.fTouchX = Input.mousePosition.x;
                hoverTouch.fTouchY = Input.mousePosition.y;
            }
            else if (Input.GetMouseButton(0))
            {
                hoverTouch.state = HoverTouch.HoverTouchStates.Move;

                hoverTouch.fTouchX = Input.mousePosition.x;
                hoverTouch.fTouchY = Input.mousePosition.y;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                hoverTouch.state = HoverTouch.HoverTouchStates.End;
            }

        }

        //  update world coordinates 


        Vector3 world = Camera.main.ScreenToWorldPoint(new Vector3(hoverTouch.fTouchX, hoverTouch.fTouchY, 0));
        // Conversion runs every frame from the last stored screen position, even when the state is
        // None.
        hoverTouch.fWorldX = world.x;
        hoverTouch.fWorldY = world.y;
    }


    /// <summary>
    /// Cooldown lengths are in seconds, since the timers are reduced by Time.deltaTime; the Rem
    /// fields hold what is left and are zero when ready.
    /// </summary>
    float fBombUseTotal = 30;
    float fBombUseRem; 

    void BtnBombClick()
    {

        if (fBombUseRem > 0)
        {
            return;
        }

        // With no enemies present, no experience is spent and no cooldown starts.
        if (Level.ins.listEnemyInGame.Count == 0)
        {
            return;
        }



        int iTotExp = Level.ins.iExp + US.ins.iExp;
        int iNeedExp = US.ins.iBombExp;
        if (iTotExp < iNeedExp)
        {
            return;
        }


        // Level experience is spent first and the rest taken from US.ins.iExp. For example, a cost
        // of 50 with 30 level and 100 in US.ins.iExp leaves 0 and 80. Only this second case calls
        // SaveSettings.
        if (Level.ins.iExp >= iNeedExp)
        {
            Level.ins.iExp -= iNeedExp;
        }
        else
        {
            iNeedExp -= Level.ins.iExp;
            Level.ins.iExp = 0;
            US.ins.iExp -= iNeedExp; 

            US.ins.SaveSettings(); 
        }
        Level.ins.SetExp(Level.ins.iExp);
        

       
        // The cooldown starts before the rockets launch, and its bar appears on the next Update.
        fBombUseRem = fBombUseTotal;

        foreach (Enemy e in Level.ins.listEnemyInGame)
        {

            // Each enemy present gets one pooled rocket, rotated to 270 degrees, placed 4 units
            // left of it at y 7, then started with that enemy as its target.
            GameObject goRocket = Level.ins.poolerRocket.GetGo();
            goRocket.SetActive(true);
            
            Bullet b = goRocket.GetComponent<Bullet>();
                      
            goRocket.transform.rotation = Quaternion.Euler(0, 0, 270);
            goRocket.transform.position = new Vector3(e.transform.position.x - 4, 7, 0);
            b.StartGameRocket(e.gameObject, 1000 * 1000);
        }


        // Dims the button straight away rather than on the next refresh.
        UpdateMenuButtons();
    }


    float fGasSlowUseTotal = 10;
    float fGasSlowUseRem;

    void BtnGasSlowClick()
    {
        if (fGasSlowUseRem > 0)
        {
            return;
        }

        if (Level.ins.listEnemyInGame.Count == 0)
        {
            return;
        }

        int iTotExp = Level.ins.iExp + US.ins.iExp;
        int iNeedExp = US.ins.iGasSlowExp;
        if (iTotExp < iNeedExp)
        {
            return;
        }

        if (Level.ins.iExp >= iNeedExp)
        {
            Level.ins.iExp -= iNeedExp;
        }
        else
        {
            iNeedExp -= Level.ins.iExp;
            Level.ins.iExp = 0;
            US.ins.iExp -= iNeedExp;

            US.ins.SaveSettings();
        }
        Level.ins.SetExp(Level.ins.iExp);
        

        // A 10 s cooldown. Each enemy in the list at this moment is slowed by factor 0.5 for
        // GetGasEffectTime(0); enemies that arrive later are unaffected.
        fGasSlowUseRem = fGasSlowUseTotal;


        {
            float fTime = TurUpgMngr.ins.GetGasEffectTime(0);
            float fSlow = 0.5f;

            foreach (Enemy e in Level.ins.listEnemyInGame)
            {
                e.Slow(fSlow, fTime);
            }

        
        }

        UpdateMenuButtons(); 
    }



    float fGasAcidUseTotal = 20;
    float fGasAcidUseRem;

    void BtnGasAcidClick()
    {
        if (fGasAcidUseRem > 0)
        {
            return;
        }

        if (Level.ins.listEnemyInGame.Count == 0)
        {
            return;
        }

        int iTotExp = Level.ins.iExp + US.ins.iExp;
        int iNeedExp = US.ins.iGasAcidExp;
        if (iTotExp < iNeedExp)
        {
            return;
        }

        if (Level.ins.iExp >= iNeedExp)
        {
            Level.ins.iExp -= iNeedExp;
        }
        else
        {
            iNeedExp -= Level.ins.iExp;
            Level.ins.iExp = 0;
            US.ins.iExp -= iNeedExp;

            US.ins.SaveSettings();
        }
        Level.ins.SetExp(Level.ins.iExp);
        
         

        // A 20 s cooldown. Each enemy present at the click gets GetGasDamagePerSec(1) for
        // GetGasEffectTime(1).
        fGasAcidUseRem = fGasAcidUseTotal;

        {
            float fTime = TurUpgMngr.ins.GetGasEffectTime(1);
            float fDamage = TurUpgMngr.ins.GetGasDamagePerSec(1);

            foreach (Enemy e in Level.ins.listEnemyInGame)
            {             
                e.Acid(fDamage, fTime);
            }


        }

        UpdateMenuButtons(); 
    }
}
