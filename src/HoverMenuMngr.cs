/*
 * Runs the pop-up menus over a grid parcel: New offers turrets to buy, NewConfirm previews a
 * chosen turret before purchase, Update upgrades or sells a placed turret, and a settings panel
 * sets its shoot priority. ShowMenu hides every panel, stores the parcel and turret, fills the
 * chosen panel and places it at vPos at half scale. Update then grows the panel to full size while
 * a parcel is selected. HideMenu clears the parcel and both turret fields. Turrets come from one
 * Pooler per type through GetTurretGo. Purchases and upgrades move coins through Level.ins, and
 * buying or selling records or clears the turret on its parcel through ParcelMngr.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class HoverMenuMngr : MonoBehaviour
{
	[HideInInspector]
	public static HoverMenuMngr ins;

	/// <summary>
	/// Settings is opened by BtnHvUpdSettingsClick rather than by ShowMenu; All only serves
	/// HideMenu to close every panel.
	/// </summary>
	public enum HoverMenuTypes
	{
		New = 0,
		Update = 1,
		NewConfirm = 2,
		Settings = 3,
		All = 4,
	}

	public GameObject goHoverMenuNew = null;
	public GameObject goHoverMenuNewConfirm = null;
	public GameObject goHoverMenuUpdate = null;
	public List< GameObject > listGoImgRadioRedShootPriority = null;
	public MenuAnim animHoverSettings = null;

	public Pooler poolerTurGun = null;
	public Pooler poolerTurSlow = null;
	public Pooler poolerTurPlasma = null;
	public Pooler poolerTurFlame = null;
	public Pooler poolerTurAcid = null;
	public Pooler poolerTurRocket = null;
	public Pooler poolerTurTesla = null;

	public Button btnNewGun = null;
	public Button btnNewSlow = null;
	public Button btnNewPlasma = null;
	public Button btnNewFlame = null;
	public Button btnNewAcid = null;
	public Button btnNewRocket = null;
	public Button btnNewTesla = null;

	public Image imgNewGun = null;
	public Image imgNewSlow = null;
	public Image imgNewPlasma = null;
	public Image imgNewFlame = null;
	public Image imgNewAcid = null;
	public Image imgNewRocket = null;
	public Image imgNewTesla = null;

	public Button btnUpdUpgrade = null;
	public Text txUpdUpgrade = null;
	public Text txUpdDestroy = null;
	public Image imgUpdUpgrade = null;

	/// <summary>
	/// The panel shown by ShowMenu and grown by Update. rectTr is its RectTransform, and
	/// BuyNewTurretClick reuses its position.
	/// </summary>
	GameObject goMenu = null;
	RectTransform rectTr = null;
	
	[HideInInspector]
	public HoverMenuTypes hoverMenuType = HoverMenuTypes.New;

	/// <summary>
	/// Preview turret for NewConfirm. It is pooled and active but not bought, and HideMenu
	/// deactivates it unless the confirm button clears this field first.
	/// </summary>
	Turret turretNew = null;
	Turret turretUpd = null;



	/// <summary>
	/// Stays -1 while no menu is tied to a parcel; Update and BuyNewTurretClick test this.
	/// </summary>
	[HideInInspector]
	public int iParcelX = -1;
	[HideInInspector]
	public int iParcelY = -1;

	/// <summary>
	/// Outlives HideMenu, which nulls turretUpd, so the settings panel still knows its turret.
	/// </summary>
	Turret turretSettings =  null;

	void Awake()
	{
		ins = this;
	}

	void Start()
	{
		HideMenu( HoverMenuTypes.All );
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( iParcelX < 0 )
		{
			return;
		}

		if( goMenu != null )
		{
			if( goMenu.transform.localScale.x < 1.0f )
			{
				// Eases toward full size. At 60 fps each frame closes about a sixth of the gap, so
				// a scale of 0.5 becomes about 0.58 after the first frame.
				goMenu.transform.localScale = Vector3.Lerp( goMenu.transform.localScale, new Vector3( 1.0f, 1.0f, 1.0f ), Time.deltaTime * 10.0f );
			}
		}
	}
	
	public void UpdateMenuButtons()
	{
		// Each buy button works only when the coins cover that type's level-0 price; otherwise its
		// image fades to half alpha.
		btnNewGun.enabled = Level.ins.iCoin >= TurUpgMngr.ins.GetBuyPrice( Turret.TurretTypes.Gun, 0 );
		imgNewGun.color = new Color( 1.0f, 1.0f, 1.0f, btnNewGun.enabled ? 1.0f : 0.5f );
		
		btnNewSlow.enabled = Level.ins.iCoin >= TurUpgMngr.ins.GetBuyPrice( Turret.TurretTypes.Slow, 0 );
		imgNewSlow.color = new Color( 1.0f, 1.0f, 1.0f, btnNewSlow.enabled ? 1.0f : 0.5f );

		btnNewPlasma.enabled = Level.ins.iCoin >= TurUpgMngr.ins.GetBuyPrice( Turret.TurretTypes.Plasma, 0 );
		imgNewPlasma.color = new Color( 1.0f, 1.0f, 1.0f, btnNewPlasma.enabled ? 1.0f : 0.5f );
		
		btnNewFlame.enabled = Level.ins.iCoin >= TurUpgMngr.ins.GetBuyPrice( Turret.TurretTypes.Flame, 0 );
		imgNewFlame.color = new Color( 1.0f, 1.0f, 1.0f, btnNewFlame.enabled ? 1.0f : 0.5f );

		btnNewAcid.enabled = Level.ins.iCoin >= TurUpgMngr.ins.GetBuyPrice( Turret.TurretTypes.Acid, 0 );
		imgNewAcid.color = new Color( 1.0f, 1.0f, 1.0f, btnNewAcid.enabled ? 1.0f : 0.5f );
		
		btnNewRocket.enabled = Level.ins.iCoin >= TurUpgMngr.ins.GetBuyPrice( Turret.TurretTypes.Rocket, 0 );
		imgNewRocket.color = new Color( 1.0f, 1.0f, 1.0f, btnNewRocket.enabled ? 1.0f : 0.5f );

		btnNewTesla.enabled = Level.ins.iCoin >= TurUpgMngr.ins.GetBuyPrice( Turret.TurretTypes.Tesla, 0 );
		imgNewTesla.color = new Color( 1.0f, 1.0f, 1.0f, btnNewTesla.enabled ? 1.0f : 0.5f );

		if( turretUpd != null )
		{
			// A turret at level 2 or above cannot be upgraded here, so the button goes off and the
			// price is blanked.
			if( turretUpd.iLevel > 1 )
			{
				btnUpdUpgrade.enabled = false;
				txUpdUpgrade.text = string.Empty;
			}
			else
			{
				int iBuyPriceUpdate = TurUpgMngr.ins.GetBuyPrice( turretUpd.turretType, turretUpd.iLevel + 1 );
				txUpdUpgrade.text = iBuyPriceUpdate.ToString();

				// True for levels 0 and 1, so the coin check below decides.
				btnUpdUpgrade.enabled = turretUpd.iLevel < 2;
				
				if( btnUpdUpgrade.enabled )
				{
					btnUpdUpgrade.enabled = Level.ins.iCoin >= iBuyPriceUpdate;
				}
			}
			
			imgUpdUpgrade.color = new Color( 1.0f, 1.0f, 1.0f, btnUpdUpgrade.enabled ? 1.0f : 0.5f );
		}
	}

	public void ShowMenu( HoverMenuTypes hoverMenuType, Vector3 vPos, Turret turret, int iParcelX, int iParcelY )
	{
		// Hiding first deactivates any earlier preview, hides any earlier radius and resets the
		// parcel, so the new values must be stored after it.
		HideMenu( HoverMenuTypes.All );
		
		this.iParcelX = iParcelX;
		this.iParcelY = iParcelY;

		this.hoverMenuType = hoverMenuType;

		// Stored after HideMenu so that call cannot deactivate this new preview.
		if( hoverMenuType == HoverMenuTypes.NewConfirm )
		{
			turretNew = turret;
		}

		if( hoverMenuType == HoverMenuTypes.Update )
		{
			turretUpd = turret;
			turretUpd.ShowRadius();
		}
		
		goMenu = null;
		
		switch( this.hoverMenuType )
		{
		case HoverMenuTypes.New:
			goMenu = goHoverMenuNew;
			// Refreshes the button states against the current coins each time the panel opens.
			UpdateMenuButtons();
			break;
		case HoverMenuTypes.NewConfirm:
			goMenu = goHoverMenuNewConfirm;
			break;
		case HoverMenuTypes.Update:
			goMenu = goHoverMenuUpdate;

			txUpdDestroy.text = "-" + TurUpgMngr.ins.GetDestroyPrice( turret.turretType, turret.iLevel ).ToString();

			UpdateMenuButtons();
			break;
		}
		
		// Reached for Settings and All, which have no case above.
		if( goMenu == null )
		{
			Debug.Log( "HoverMenuMngr->HideMenu invalid menu option." );
			return;
		}
		
		rectTr = goMenu.GetComponent< RectTransform >();
		rectTr.localPosition = vPos;
		
		// Starts at half size; Update grows it while iParcelX is set.
		goMenu.transform.localScale = new Vector3( 0.5f, 0.5f, 1.0f );
		goMenu.SetActive( true );
	}

	public void HideMenu( HoverMenuTypes menuType )
	{
		iParcelX = -1;
		iParcelY = -1;

		if( menuType == HoverMenuTypes.All || menuType == HoverMenuTypes.New )
		{
			goHoverMenuNew.SetActive( false );
		}
		
		if( menuType == HoverMenuTypes.All || menuType == HoverMenuTypes.Update )
		{
			goHoverMenuUpdate.SetActive( false );
		}
		
		if( menuType == HoverMenuTypes.All || menuType == HoverMenuTypes.NewConfirm )
		{
			goHoverMenuNewConfirm.SetActive( false );
		}
		
		if( menuType == HoverMenuTypes.All || menuType == HoverMenuTypes.Settings )
		{
			animHoverSettings.gameObject.SetActive( false );
		}
		
		// A preview still held here was never bought, so it is deactivated and dropped.
		if( turretNew != null )
		{
			turretNew.gameObject.SetActive( false );
			turretNew = null;
		}

		if( turretUpd != null )
		{
			turretUpd.HideRadius();
		}

		turretUpd = null;
	}

	/// <summary>
	/// Takes an object from the type's pool, places it at the parcel's world position, activates it
	/// and calls StartGame(0). A type with no case logs and returns null.
	/// </summary>
	public GameObject GetTurretGo( Turret.TurretTypes turretType, int x, int y )
	{
		GameObject go = null;

		switch( turretType )
		{
		case Turret.TurretTypes.Gun:
			go = poolerTurGun.GetGo ();
			break;
		case Turret.TurretTypes.Slow:
			go = poolerTurSlow.GetGo ();
			break;
		case Turret.TurretTypes.Plasma:
			go = poolerTurPlasma.GetGo ();
			break;
		case Turret.TurretTypes.Flame:
			go = poolerTurFlame.GetGo ();
			break;
		case Turret.TurretTypes.Acid:
			go = poolerTurAcid.GetGo ();
			break;
		case Turret.TurretTypes.Rocket:
			go = poolerTurRocket.GetGo ();
			break;
		case Turret.TurretTypes.Tesla:
			go = poolerTurTesla.GetGo ();
			break;
		}

		if( go == null )
		{
			Debug.Log( "HoverMenuMngr : invalid turret game object" );
			return null;
		}

		go.transform.position = ScrMngr.ins.ParcelToWorld( x, y );
		go.SetActive ( true );

		Turret turret = go.GetComponent< Turret >();
		turret.StartGame( 0 );

		return go;
	}

	/// <summary>
	/// Places a preview turret on the selected parcel and opens the confirm panel where the New
	/// panel stood. rectTr is read before ShowMenu replaces it.
	/// </summary>
	void BuyNewTurretClick( Turret.TurretTypes turretType )
	{
		if( iParcelX < 0 || iParcelY < 0 )
		{
			return;
		}

		GameObject go = GetTurretGo( turretType, iParcelX, iParcelY );

		Turret turret = go.GetComponent< Turret >();

		Vector3 vPos = rectTr.localPosition;
		ShowMenu( HoverMenuTypes.NewConfirm, vPos, turret, iParcelX, iParcelY );
	}

	void ShowTurretPreInf()
	{
	}

	void HideTurretPreInf()
	{
	}

	////-----------------------
	//// HoverMenu.ShowNew Buttons
	////-----------------------
	public void BtnHvNewCloseClick()
	{
		HideMenu( HoverMenuTypes.All );
	}

	public void BtnHvNewGunClick()
	{
		BuyNewTurretClick( Turret.TurretTypes.Gun );
	}

	public void BtnHvNewSlowClick()
	{
		BuyNewTurretClick( Turret.TurretTypes.Slow );
	}

	public void BtnHvNewPlasmaClick()
	{
		BuyNewTurretClick( Turret.TurretTypes.Plasma );
	}

	public void BtnHvNewFlameClick()
	{
		BuyNewTurretClick( Turret.TurretTypes.Flame );
	}

	public void BtnHvNewAcidClick()
	{
		BuyNewTurretClick( Turret.TurretTypes.Acid );
	}

	public void BtnHvNewRocketClick()
	{
		BuyNewTurretClick( Turret.TurretTypes.Rocket );
	}

	public void BtnHvNewTeslaClick()
	{
		BuyNewTurretClick( Turret.TurretTypes.Tesla );
	}

	////-----------------------
	//// HoverMenu.ShowNewConfirm Buttons
	////-----------------------
	public void BtnHvNewConfCloseClick()
	{
		HideMenu( HoverMenuTypes.All );
	}

	public void BtnHvNewConfConfirmClick()
	{
		// Cleared before HideMenu so that the bought turret stays active.
		BuyNewTurret( turretNew, iParcelX, iParcelY );
		turretNew = null;

		HideMenu( HoverMenuTypes.All );
	}
	
	/// <summary>
	/// Buys without a preview: fetches a pooled turret of the given type and runs the purchase
	/// below.
	/// </summary>
	public void BuyNewTurret( Turret.TurretTypes turretBuyType, int x, int y )
	{
		GameObject go = GetTurretGo( turretBuyType, x, y );

		Turret turret = go.GetComponent< Turret >();

		BuyNewTurret( turret, x, y );
	}

	public void BuyNewTurret( Turret turretBuy, int x, int y )
	{
		// Charges the level-0 price through AddCoin with a negative amount. The parcel grid is
		// indexed by row y, then column x.
		int iPrice = TurUpgMngr.ins.GetBuyPrice( turretBuy.turretType, 0 );
		
		Level.ins.AddCoin( -iPrice );
		
		ParcelMngr.ins.listParcelRow[ y ].listParcel[ x ].SetTurret( turretBuy );
		turretBuy.Activate();
	}
	////-----------------------
	//// HoverMenu.ShowUpdate Buttons
	////-----------------------
	public void BtnHvUpdUpgradeClick()
	{
		// Price of the next level, read before UpgradeLevel raises iLevel.
		int iPrice = TurUpgMngr.ins.GetBuyPrice( turretUpd.turretType, turretUpd.iLevel + 1 );

		Level.ins.AddCoin( -iPrice );

		turretUpd.UpgradeLevel();

		if( turretUpd != null )
		{
			turretUpd.HideRadius();
		}

		turretUpd = null;

		HideMenu( HoverMenuTypes.All );
	}

	public void BtnHvUpdDestroyClick()
	{
		// Refund for the current level, added to the coins.
		int iPrice = TurUpgMngr.ins.GetDestroyPrice( turretUpd.turretType, turretUpd.iLevel );
		Level.ins.AddCoin( iPrice );

		turretUpd.gameObject.SetActive( false );

		// Uses the stored parcel before HideMenu below resets it to -1.
		ParcelMngr.ins.listParcelRow[ iParcelY ].listParcel[ iParcelX ].SetEmpty();

		if( turretUpd != null )
		{
			turretUpd.HideRadius();
		}

		turretUpd = null;

		HideMenu( HoverMenuTypes.All );
	}

	public void BtnHvUpdSettingsClick()
	{
		// Copied before HideMenu sets turretUpd to null.
		turretSettings = turretUpd;

		HideMenu( HoverMenuTypes.All );

		if( turretSettings == null )
		{
			return;
		}

		// Showing selected setting from shoot list
		for( int i = 0; i < listGoImgRadioRedShootPriority.Count; i++ )
		{
			// Radio image i lights when i equals the priority's enum value, so the list order must
			// follow ShootPriority.
			listGoImgRadioRedShootPriority[ i ].SetActive( (int)turretSettings.shootPriority == i );
		}

		animHoverSettings.StartAnim( MenuAnim.MenuAnimTypes.RightToCenter, null );
		TurretPreInfMngr.ins.ShowMenu( turretSettings.turretType );
	}

	public IEnumerator WaitAndHideSettings()
	{
		// Leaves the new selection visible for 0.3 s before the panel slides out.
		yield return new WaitForSeconds( 0.3f );

		animHoverSettings.StartAnim( MenuAnim.MenuAnimTypes.CenterToRight, null );
		TurretPreInfMngr.ins.HideMenu();
	}

	void SetTurSetShootPriority( Turret.ShootPriority shootPriority )
	{
		// Started before the null check, so the panel closes even when there is no turret.
		StartCoroutine( "WaitAndHideSettings" );

		if( turretSettings == null )
		{
			return;
		}
		
		turretSettings.shootPriority = shootPriority;

		turretSettings.bOrderedListDirty = true;

		for( int i = 0; i < listGoImgRadioRedShootPriority.Count; i++ )
		{
			listGoImgRadioRedShootPriority[ i ].SetActive( (int)turretSettings.shootPriority == i );
		}
	}

	public void BtnTurSetFirstContact()
	{
		SetTurSetShootPriority( Turret.ShootPriority.FirstContact ); 
	}

	public void BtnTurSetLastContact()
	{
		SetTurSetShootPriority( Turret.ShootPriority.LastContact );
	}

	public void BtnTurSetFastest()
	{
		SetTurSetShootPriority( Turret.ShootPriority.Fastest );
	}

	public void BtnTurSetSlowest()
	{
		SetTurSetShootPriority( Turret.ShootPriority.Slowest );
	}

	public void BtnTurSetStrongest()
	{
		SetTurSetShootPriority( Turret.ShootPriority.Strongest );
	}

	public void BtnTurSetWeakest()
	{
		SetTurSetShootPriority( Turret.ShootPriority.Weakest );
	}
}
