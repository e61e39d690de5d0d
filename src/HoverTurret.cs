/*
 * Drives the turret placement ghost dragged from the bottom menu. StartGame shows it with the
 * chosen turret's sprite and range. UpdatePos snaps it and its row and column guides to the grid
 * on each drag frame and tints them green or red. On release it either buys the turret on an empty
 * parcel or cancels, and every release path ends in DisableAll.
 */
using UnityEngine;
using System.Collections.Generic;

public class HoverTurret : MonoBehaviour
{
	
  public  SpriteRenderer spriteRenderer;               
  public List<Sprite> listSprite;              
  public SpriteRenderer srRow;                
  public SpriteRenderer srCol;                
  /// <summary>
  /// Kept from StartGame so the purchase on release uses the same type.
  /// </summary>
  Turret.TurretTypes turretType;

  public Sprite spriteRedBg;                
  public Sprite spriteGreenBg;                
  public Sprite spriteRedRadius;                
  public Sprite spriteGreenRadius;                
  public SpriteRenderer srTurRadius;                    


    public void StartGame(Turret.TurretTypes turretType)
    {
        TurretPreInfMngr.ins.ShowMenu(turretType);
        gameObject.SetActive(true);
        srRow.gameObject.SetActive(true);
        srCol.gameObject.SetActive(true);
        this.turretType = turretType;
        // The list is indexed by the enum's integer value, so it needs one sprite per turret type,
        // in enum order.
        spriteRenderer.sprite = listSprite[(int)turretType]; 
        
        // tur radius 
        float fRadius = TurUpgMngr.ins.GetRadius(turretType, 0);
        // The range circle is scaled to twice the radius from GetRadius(turretType, 0); for
        // example, 2.5 gives a scale of 5 on x and y.
        srTurRadius.transform.localScale = new Vector3(2*fRadius, 2*fRadius, 1); 
    }

    public void DisableAll()
    {
        TurretPreInfMngr.ins.HideMenu();
        gameObject.SetActive(false);
        srRow.gameObject.SetActive(false);
        srCol.gameObject.SetActive(false);
    }

    public void UpdatePos(float fWorldX, float fWorldY, bool bTouchEnd)
    {
        // Snaps x to the centre of the finger's cell: 3.2 and 3.7 both give 3.5.
        float fX = Mathf.Floor(fWorldX) + 0.5f;
        // Y snaps to the centre of the cell one above the finger: 2.3 gives 3.5, so the parcel row
        // tested below is Floor(3.5) = 3 before the index shift.
        float fY = Mathf.Floor(fWorldY) + 1.5f;

        Vector3 vPos = transform.position;
        vPos.x = fX;
        vPos.y = fY;
        transform.position = vPos;

        // The row guide sits at x 0 on the ghost's row and the column guide at y 0 on its column,
        // crossing at the snapped cell.
        vPos = srRow.gameObject.transform.position;
        vPos.x = 0;
        vPos.y = fY;            
        srRow.gameObject.transform.position = vPos;

        vPos = srCol.gameObject.transform.position;
        vPos.x = fX;
        vPos.y = 0;
        srCol.gameObject.transform.position = vPos;


        int iCountX = ParcelMngr.ins.listParcelRow[0].listParcel.Count;
        int iCountY = ParcelMngr.ins.listParcelRow.Count;

        int iParcelX = (int)Mathf.Floor(fX);
        int iParcelY = (int)Mathf.Floor(fY); 

        // World cells map to list indices by adding half the grid size: with 10 columns, a snapped
        // x of 3.5 gives 3 + 5 = 8.
        iParcelX += iCountX / 2;
        iParcelY += iCountY / 2;

        
        // Outside the grid the ghost is red, and a release here cancels without buying.
        if (iParcelX < 0
            || iParcelY < 0
            || iParcelX > iCountX -1
            || iParcelY > iCountY - 1)
        {
            srRow.sprite = spriteRedBg;
            srCol.sprite = spriteRedBg;
            srTurRadius.sprite = spriteRedRadius;  
            
            if (bTouchEnd)
            {
                DisableAll();               
            }

            return; 
        }

        Parcel parcel = ParcelMngr.ins.listParcelRow[iParcelY].listParcel[iParcelX];
        // Only an empty parcel is valid; a release there buys through HoverMenuMngr with the
        // parcel indices.
        if (parcel.state == ParcelMngr.ParcelStates.Empty)
        {
            srRow.sprite = spriteGreenBg;
            srCol.sprite = spriteGreenBg;
            srTurRadius.sprite = spriteGreenRadius;
            
            if (bTouchEnd)
            {              
                HoverMenuMngr.ins.BuyNewTurret(turretType, iParcelX, iParcelY);
                DisableAll();
            }

            return;
        }

        // Any other parcel state is blocked: the ghost is red and a release cancels.
        srRow.sprite = spriteRedBg;
        srCol.sprite = spriteRedBg;
        srTurRadius.sprite = spriteRedRadius;

        if (bTouchEnd)
        {
            DisableAll();
        }
        
        
    }
}
