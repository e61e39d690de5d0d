/*
 * A short-lived flame or acid puff. StartGameFlame or StartGameAcid sets its direction, damage and
 * type, rewinds the animation and starts the spray sound. Each unpaused Update then advances
 * listSprite at fFps, moves the object along vForward and damages each live enemy held in
 * listEnemy, which the 2D trigger callbacks fill and empty. After the last sprite the object
 * deactivates itself, stops the sound and drops its enemy list, ready for another Start call.
 */
using UnityEngine;
using System.Collections.Generic;


public class FlameAnim : MonoBehaviour 
{

	public List< Sprite > listSprite = null;
	private SpriteRenderer spriteRenderer = null;

	public float fFps = 30.0f;
	private float fSpriteChangeTime = 1.0f;

	private int iSprite = 0;

	private Vector3 vForward = Vector3.zero;
	private float fSpeed = 1.2f;
	private float fSpriteTime = 0.0f;

	private float fDamagePerSec;
	private float fDamagePerSecAcid;
	private float fAcidEffectTime;
	private Turret.TurretTypes turretType;

	private float fAlphaMult = 0.9f;



	private List< Enemy > listEnemy = new List< Enemy >();

	private Color colorSprite;
	
	void Awake()
	{
		spriteRenderer = GetComponent< SpriteRenderer >();
		// Captured before any Start call lowers the alpha; ChangeSprite restores this color.
		colorSprite = spriteRenderer.color;
		
		// Each sprite lasts 1 / fFps, so 10 sprites at 30 fps play for 0.33 s in all.
		fSpriteChangeTime = 1.0f / fFps;
	}
	
	public void StartGameFlame( Vector3 vForward, float fDamagePerSec )
	{
		turretType = Turret.TurretTypes.Flame;

		this.fDamagePerSec = fDamagePerSec;

		this.vForward = vForward.normalized;
		iSprite = 0;
		fSpriteTime = 0.0f;

		// Drawn at 0.9 alpha until the first sprite change restores colorSprite.
		spriteRenderer.color = new Color( 1.0f, 1.0f, 1.0f, fAlphaMult );

		listEnemy = new List< Enemy >();

		SoundMngr.StartSpray();
	}

	public void StartGameAcid( Vector3 vForward, float fDamagePerSec, float fDamagePerSecAcid, float fAcidEffectTime )
	{
		turretType = Turret.TurretTypes.Acid;

		this.fDamagePerSec = fDamagePerSec;
		this.fDamagePerSecAcid = fDamagePerSecAcid;
		this.fAcidEffectTime = fAcidEffectTime;

		this.vForward = vForward.normalized;
		iSprite = 0;
		fSpriteTime = 0.0f;

		spriteRenderer.color = new Color( 1.0f, 1.0f, 1.0f, fAlphaMult );

		listEnemy = new List< Enemy >();

		SoundMngr.StartSpray();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( Level.ins.bPaused )
		{
			return;
		}

		fSpriteTime += Time.deltaTime;
		if( fSpriteTime > fSpriteChangeTime )
		{
			// Catches up after a long frame: at 30 fps a 0.1 s frame advances about three sprites,
			// and only the last one is drawn.
			while( fSpriteTime > fSpriteChangeTime )
			{
				fSpriteTime -= fSpriteChangeTime;
				iSprite++;
				// Running past the last sprite ends the puff, and returning skips this frame's
				// movement and damage.
				if( iSprite > (listSprite.Count - 1) )
				{
					iSprite = 0;
					gameObject.SetActive( false );
					SoundMngr.StopSpray();
					listEnemy = new List< Enemy >();
					return;
				}
			}

			ChangeSprite();
		}

		transform.position += vForward * fSpeed * Time.deltaTime;

		foreach( Enemy enemy in listEnemy )
		{
			if( enemy.gameObject.activeSelf && (enemy.fHealth > 0.0f) )
			{
				// Scaled by frame time so that fDamagePerSec applies per second; acid is reapplied
				// every frame while the enemy overlaps.
				enemy.Damage( fDamagePerSec * Time.deltaTime );

				if( turretType == Turret.TurretTypes.Acid )
				{
					enemy.Acid( fDamagePerSecAcid, fAcidEffectTime );
				}
			}
		}
	}
	
	private void ChangeSprite()
	{
		spriteRenderer.sprite = listSprite[ iSprite ];
		spriteRenderer.color = colorSprite;
	}
	
	// Enters trigger
	private void OnTriggerEnter2D( Collider2D other ) 
	{
		if( other.gameObject.tag != "Enemy" )
		{
			return;
		}
		
		Enemy enemy = other.gameObject.GetComponent< Enemy >();
		
		listEnemy.Add( enemy );
	}
	
	// Exits trigger
	private void OnTriggerExit2D( Collider2D other ) 
	{
		if( other.gameObject.tag != "Enemy" )
		{
			return;
		}
		
		Enemy enemy = other.gameObject.GetComponent< Enemy >();
		
		if( enemy != null )
		{
			listEnemy.Remove( enemy );
		}
	}
}
