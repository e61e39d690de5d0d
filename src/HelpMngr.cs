/*
 * Pages through the help slides in listMenuAnim and swaps the help button's selected and
 * unselected images. iCurScr is -1 while no slide is open. BtnHelpClick opens slide 0 or closes
 * the open one. ShowScr slides the open slide out to the left and the new one in from the right,
 * and PrevScrClick does the reverse.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HelpMngr : MonoBehaviour 
{
	public static HelpMngr ins;

	public List< MenuAnim > listMenuAnim = null;
	public Image imgHelpSel = null;
	public Image imgHelpUnsel = null;

	[HideInInspector]
	public int iCurScr = -1;

	private bool bPausedByHelp = false;

	void Awake()
	{
		ins = this;
		iCurScr = -1;
	}

	public void HideAll()
	{
		iCurScr = -1;

		imgHelpSel.enabled = false;
		imgHelpUnsel.enabled = true;
	
		foreach( MenuAnim m in listMenuAnim )
		{
			m.gameObject.SetActive( false );
		}
	}

	public void CloseScr( int iScr )
	{
		imgHelpSel.enabled = false;
		imgHelpUnsel.enabled = true;
		
		listMenuAnim[ iScr ].StartAnim( MenuAnim.MenuAnimTypes.CenterToTop, null, 1.0f );

		iCurScr = -1;
		
		// Closing help resumes play only when opening the first slide paused it.
		if( Level.ins.bPaused && bPausedByHelp )
		{
			Level.ins.BtnPlayClick();
		}
	}

	public void ShowScr( int iScr )
	{
		imgHelpSel.enabled = true;
		imgHelpUnsel.enabled = false;

		if( iScr == 0 )
		{
			// Taken before the pause below, so it is true only when help itself pauses the level.
			bPausedByHelp = (Level.ins.bPaused == false);
		}
		if( (iScr == 0) && (Level.ins.bPaused == false) )
		{
			Level.ins.BtnPauseClick();
		}

		if( iCurScr >= 0 )
		{
			listMenuAnim[ iCurScr ].gameObject.SetActive( true );
			listMenuAnim[ iCurScr ].StartAnim( MenuAnim.MenuAnimTypes.CenterToLeft, null, 1.0f );
		}

		iCurScr = iScr;
		
		listMenuAnim[ iCurScr ].gameObject.SetActive( true );
		listMenuAnim[ iCurScr ].StartAnim( MenuAnim.MenuAnimTypes.RightToCenter, null, 1.0f );
	}

	public void PrevScrClick( int iScrNew )
	{
		// Needs an open slide, since iCurScr indexes the list.
		listMenuAnim[ iCurScr ].StartAnim( MenuAnim.MenuAnimTypes.CenterToRight, null, 1.0f );
		
		iCurScr = iScrNew;
		listMenuAnim[ iCurScr ].StartAnim( MenuAnim.MenuAnimTypes.LeftToCenter, null, 1.0f );
	}

	public void BtnHelpClick()
	{
		if( iCurScr >= 0 )
		{
			CloseScr( iCurScr );
		}
		else
		{
			ShowScr( 0 );
		}
	}
}
