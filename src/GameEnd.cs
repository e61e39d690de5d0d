/*
 * Shows the end-of-level score panel and stores the result. StartGame derives star thresholds from
 * the level totals, scores the remaining lives, experience and coins, and keeps the better of the
 * new and saved star counts. It then updates the star total, experience and experience reward,
 * saves the level, unlocks the next one and saves settings, before filling the texts and star
 * images. After that the panels in listMenuAnim appear one after another: MenuAnimFinished, which
 * this object passes as the callback to each StartAnim, advances iAnimNo and starts
 * WaitAndStartAnim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameEnd : MonoBehaviour, MenuAnimCallBack
{
	private int iLife;
	private int iLifeMult = 250;

	private int iExp;
	private int iExpMult = 5;

	private int iCoin;
	private int iCoinMult = 1;

	
	// Star Point Start
	private int iStarOnePoint;
	private int iStarTwoPoint;
	private int iStarThreePoint;

	public Text txTotal;
	public Text txLife;
	public Text txExp;
	public Text txCoin;
	
	public Text txStarPointOne;
	public Text txStarPointTwo;
	public Text txStarPointThree;
	
	public GameObject goImgOneStar = null;
	public GameObject goImgOneStarDis = null;
	public GameObject goImgTwoStar = null;
	public GameObject goImgTwoStarDis = null;
	public GameObject goImgThreeStar = null;
	public GameObject goImgThreeStarDis = null;
	
	public MenuAnim[] listMenuAnim = null;
	private int iAnimNo = -1;

	public GameObject goBtnRate = null;


	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void StartGame( int iLifeTotal, int iLifeRem, int iExpTotal, int iExpRem, int iCoinRem )
	{
		goBtnRate.SetActive( US.ins.iLevel > 2 );

		iLife = iLifeRem;
		iExp = iExpRem;
		iCoin = iCoinRem;
		
		// A fifth of the lives, at least 1. With 20 lives and 100 experience, iLifeMin is 4 and
		// the thresholds are: three stars at 5000 + 450 = 5450, two at 4000 + 450 = 4450, one at
		// 2000 + 250 = 2250. The products are formed before dividing by 10.
		int iLifeMin = iLifeTotal / 5;
		if( iLifeMin < 1 )
		{
			iLifeMin = 1;
		}
		
		iStarThreePoint = (iLifeTotal) * iLifeMult + iExpTotal * iExpMult * 9 / 10;
		iStarTwoPoint = (iLifeTotal - 1 * iLifeMin) * iLifeMult + iExpTotal * iExpMult * 9 / 10;
		iStarOnePoint = (iLifeTotal - 3 * iLifeMin) * iLifeMult + iExpTotal * iExpMult * 5 / 10;
		
		// With all thresholds at 0, GetStarCount gives 3 stars for any total of zero or more.
		if( US.ins.gameType == US.GameTypes.SingleLife )
		{
			iStarThreePoint = 0;
			iStarTwoPoint = 0;
			iStarOnePoint = 0;
			
			txStarPointOne.text = string.Empty;
			txStarPointTwo.text = string.Empty;
			txStarPointThree.text = string.Empty;
		}
		else
		{
			txStarPointOne.text = iStarOnePoint.ToString();
			txStarPointTwo.text = iStarTwoPoint.ToString();
			txStarPointThree.text = iStarThreePoint.ToString();
		}

		int iPointTotal = GetTotalPoint( iLifeRem, iExpRem, iCoinRem );
		int iStarCount = GetStarCount( iPointTotal );
		
		LevelSaveObj levelSaveObj = US.ins.GetLevelSaveObjCurrentLevel();
		if( levelSaveObj.iStarCount > iStarCount )
		{
			iStarCount = levelSaveObj.iStarCount;
		}
		
		// Swaps this level's old stars for the kept count so each level counts once: a saved 1 and
		// a new 3 add 2 to the total.
		US.ins.iTotalStarCount[ ( int )US.ins.levelDifficulty ] -= levelSaveObj.iStarCount;
		US.ins.iTotalStarCount[ ( int )US.ins.levelDifficulty ] += iStarCount;

		US.ins.iExp += iExpRem;
		// Rounded down to a multiple of 50 (137 becomes 100), and the stored value is only ever
		// raised.
		int iExpAdReward = iExpRem - iExpRem % 50;
		if( iExpAdReward > US.ins.iExpAdReward )
		{
			US.ins.iExpAdReward = iExpAdReward;
		}
		
		levelSaveObj.iStarCount = iStarCount;
		US.ins.SaveLevelSaveObj( levelSaveObj );

		// Must come after saving the finished level, since GetLevelSaveObjCurrentLevel then returns
		// the next level to unlock.
		US.ins.iLevel++;

		LevelSaveObj levelSaveObjNew = US.ins.GetLevelSaveObjCurrentLevel();
		levelSaveObjNew.bLocked = false;
		US.ins.SaveLevelSaveObj( levelSaveObjNew );

		US.ins.SaveSettings();

		UpdateScrTexts();
		
		for( int i = 0; i < listMenuAnim.Length; i++ )
		{
			listMenuAnim[ i ].gameObject.SetActive( false );
		}
		
		// Set to -1 so that the MenuAnimFinished call below steps to panel 0.
		iAnimNo = -1;
		MenuAnimFinished();
	}
	
	private int GetTotalPointWithoutMult( int iL, int iE, int iC )
	{
		// Example: 3 lives, 40 experience and 25 coins score 750 + 200 + 25 = 975.
		return iL * iLifeMult + iE * iExpMult + iC * iCoinMult;
	}
	
	private int GetTotalPoint( int iL, int iE, int iC )
	{
		return GetTotalPointWithoutMult( iL, iE, iC );
	}
	
	private int GetStarCount( int iP )
	{
		// Tested from the highest threshold down, so the first threshold reached gives the count.
		if( iP >= iStarThreePoint )
		{
			return 3;
		}
		else if( iP >= iStarTwoPoint )
		{
			return 2;
		}
		else if( iP >= iStarOnePoint )
		{
			return 1;
		}
		else
		{	
			return 0;
		}
	}
	
	private void UpdateScrTexts()
	{
		int iPWithoutMult = GetTotalPointWithoutMult( iLife, iExp, iCoin );
		int iP = GetTotalPoint( iLife, iExp, iCoin );
		
		int iStarCount = GetStarCount( iP );
		
		txTotal.text = "Total : " + iPWithoutMult.ToString();
		txLife.text = iLife.ToString() + "x" + iLifeMult.ToString() + " = " + (iLife * iLifeMult).ToString();
		txExp.text = iExp.ToString() + "x" + iExpMult.ToString() + " = " + (iExp * iExpMult).ToString();
		txCoin.text = iCoin.ToString() + "x" + iCoinMult.ToString() + " = " + (iCoin * iCoinMult).ToString();
		
		goImgOneStar.SetActive( (iStarCount >= 1) );
		goImgOneStarDis.SetActive( !goImgOneStar.activeSelf );
		goImgTwoStar.SetActive( (iStarCount >= 2) );
		goImgTwoStarDis.SetActive( !goImgTwoStar.activeSelf );
		goImgThreeStar.SetActive( (iStarCount >= 3) );
		goImgThreeStarDis.SetActive( !goImgThreeStar.activeSelf );
	}

	IEnumerator WaitAndStartAnim()
	{
		yield return new WaitForSeconds( 0.5f );
		
		// The last two panels drop from the top and the rest slide in from the right; with five
		// panels, indices 3 and 4 drop.
		if( iAnimNo >= (listMenuAnim.Length - 2) )
		{
			listMenuAnim[ iAnimNo ].StartAnim( MenuAnim.MenuAnimTypes.TopToCenter, this, 0.2f );
		}
		else
		{
			listMenuAnim[ iAnimNo ].StartAnim( MenuAnim.MenuAnimTypes.RightToCenter, this, 0.2f );
		}
	}

	public void MenuAnimFinished()
	{
		iAnimNo++;
		// Ends the chain once the last panel has finished animating.
		if( iAnimNo > (listMenuAnim.Length - 1) )
		{
			return;
		}

		StartCoroutine( "WaitAndStartAnim" );
	}

	public void BtnRateClick()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=APP_ID_PLACEHOLDER");
	}
}
