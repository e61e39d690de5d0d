/*
 * Moves one pooled enemy along a waypoint path. StartGame resets its state and places it at the
 * first point; Update then, each unpaused frame, ticks the slow and acid timers, moves the enemy
 * and turns it onto the next leg when it passes a point. Damage lowers health, and at zero or
 * below it plays an explosion, spawns a pooled explosion animation and removes the enemy with coin
 * and experience rewards, while reaching the last point costs one life instead. Turrets register
 * in listTurretCollide and are told when the enemy is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy : MonoBehaviour 
{
  public List<EnemySpriteSet> listSpriteSet;
  public Pooler poolerExp;
  public SpriteRenderer srHealthBarGreen;

  [HideInInspector]
  public EnemyInfo enemyInfo;
  [HideInInspector]
  public float fHealth;
  [HideInInspector]
  public float fHealthPre;
  [HideInInspector]
  public List<Turret> listTurretCollide = new List<Turret>();
  private int iPointTarget;
  private Way way;
  private SpriteRenderer spriteRenderer;
  [HideInInspector]
  public Vector3 vForward = Vector3.zero;
  [HideInInspector]
  public float fSlowPer;
  [HideInInspector]
  public float fSlowSec;
  private float fDamagePerSecAcid;
  [HideInInspector]
  public float fAcidEffectTime;

  void Start ()
  {
    spriteRenderer = GetComponent<SpriteRenderer> ();
  }

  public void StartGame (EnemyInfo enemyInfo, Way way)
  {
    // StartGame can run before Start, so the renderer is fetched here if it is still missing,
    // since UpdatePositionForNewPoint below needs it.
    if (spriteRenderer == null) 
      spriteRenderer = GetComponent<SpriteRenderer> ();

    listTurretCollide = new List<Turret> ();
    this.way = way;
    this.enemyInfo = enemyInfo;

    // The enemy is placed at point 0 and heads for point 1, so the way needs at least two points.
    iPointTarget = 1;
    UpdatePositionForNewPoint (0);

    fHealth = enemyInfo.fHealth;
    fHealthPre = fHealth;

    fSlowPer = 0;
    fSlowSec = 0;

    spriteRenderer.color = Color.white;
    fDamagePerSecAcid = 0;
    fAcidEffectTime = 0;

    SetHealthBar ();
    UpdateColor ();
    Level.ins.OnEnemySpawn (this);
  }

  public void OnTurretCollide (Turret turret)
  {
    listTurretCollide.Add (turret);
  }

  public void OnTurretDisable (Turret turret)
  {
    listTurretCollide.Remove (turret);
  }

  public void OnBecomeEnemyMainTarget ()
  {
    UpdateColor ();
  }

  public void OnLoseEnemyMainTarget ()
  {
    UpdateColor ();
  }

  void OnDisable ()
  {
    // If this enemy is the level's main target, SelectTarget is called with it, and each turret
    // still in listTurretCollide then gets OnEnemyDisable.
    if (Level.ins.enemyMainTarget == this)
      MainTarget.ins.SelectTarget (Level.ins.enemyMainTarget);

    foreach (Turret turret in listTurretCollide) 
      turret.OnEnemyDisable (this);
  }

  /// <summary>
  /// Tints follow a priority order of main target red, then acid green, then slow light blue, else
  /// white, so an enemy that is both acid-hit and slowed shows green.
  /// </summary>
  private void UpdateColor ()
  {
    if (Level.ins.enemyMainTarget == this) 
    {
      spriteRenderer.color = Color.red;
    } 
    else if (fAcidEffectTime > 0) 
    {
      spriteRenderer.color = Color.green;
    } 
    else if (fSlowSec > 0) 
    {
      spriteRenderer.color = new Color (148f / 255f, 215f / 255f, 1f);
    } 
    else 
    {
      spriteRenderer.color = Color.white;
    }
  }

  void Update () 
  {
    if (Level.ins.bPaused)
      return;

    if (fSlowSec > 0) 
    {
      fSlowSec -= Time.deltaTime;
      if (fSlowSec <= 0) 
      {
        fSlowSec = 0;
        fSlowPer = 0;
        UpdateColor ();
      }
    }

    if (fAcidEffectTime > 0) 
    {
      fAcidEffectTime -= Time.deltaTime;
      Damage (fDamagePerSecAcid * Time.deltaTime);

      if (fAcidEffectTime <= 0) 
      {
        fAcidEffectTime = 0;
        fDamagePerSecAcid = 0;
        UpdateColor ();
      }
    }

    // Acid may have killed the enemy above; a removed enemy must not reach the way's end too.
    if (!gameObject.activeSelf)
      return;

    // Passing a point is detected when the distance grows after the step: 0.1 away and moving 0.3
    // leaves 0.2, which is larger, so the point counts as reached.
    float fDist = Vector3.Distance (transform.position, way.listPoints [iPointTarget].transform.position);

    transform.position += vForward * GetCurrentSpeed () * Time.deltaTime;

    float fDist2 = Vector3.Distance (transform.position, way.listPoints [iPointTarget].transform.position);

    if (fDist2 > fDist) 
    {
      // We are at target point
      if (iPointTarget == way.listPoints.Length - 1) 
      {
        RemoveFromGame (true);
        return;
      } 
      else 
      {
        // This snaps the enemy onto the reached point and aims it at the next one, discarding the
        // overshoot, before the target index advances.
        UpdatePositionForNewPoint (iPointTarget);
        ++iPointTarget;       
      }
    }

    SetHealthBar ();
  }

  public void Damage (float fDamage)
  {    
    // Health may drop below zero, and acid calls this every frame with its per-second rate scaled
    // by deltaTime.
    fHealth -= fDamage;
    SetHealthBar ();

    if (fHealth <= 0) 
    {
      SoundMngr.PlayExplosion ();
      PutDestroyAnim ();
      RemoveFromGame (false);
    }
  }

  public void Acid(float fDamagePerSecAcid, float fAcidEffectTime)
  {
    // The stronger rate and the longer time are kept separately, so an existing 5 per second for 1
    // s plus a new 2 per second for 3 s gives 5 per second for 3 s; Slow works the same way.
    this.fDamagePerSecAcid = Mathf.Max (this.fDamagePerSecAcid, fDamagePerSecAcid);
    this.fAcidEffectTime = Mathf.Max (this.fAcidEffectTime, fAcidEffectTime);
    UpdateColor ();
  }

  public void DamagePre(float fDamage)
  {
    fHealthPre -= fDamage;
  }

  public void Slow (float fSlowPer, float fSlowSec)
  {
    this.fSlowPer = Mathf.Max (this.fSlowPer, fSlowPer);
    this.fSlowSec = Mathf.Max (this.fSlowSec, fSlowSec);
    UpdateColor ();
  }

  public float GetCurrentSpeed ()
  {
    // A speed of 2 with fSlowPer 0.25 gives 1.5, and an fSlowPer of 1 stops the enemy.
    return enemyInfo.fSpeed * (1f - fSlowPer);
  }

  private void PutDestroyAnim ()
  {
    GameObject go = poolerExp.GetGo ();
    go.transform.position = transform.position;
    go.SetActive (true);

    SpriteAnim spriteAnim = go.GetComponent<SpriteAnim> ();
    spriteAnim.StartGame (true);
  }

  private void RemoveFromGame (bool bEndOfWay)
  {
    if (bEndOfWay == false) 
    {
      Level.ins.AddCoin (enemyInfo.iKillCoin);
      Level.ins.AddExp (enemyInfo.iKillExp);
    } 
    else 
    {
      Level.ins.LifeLose (1);
    }

    Level.ins.OnEnemyHide (this);

    gameObject.SetActive (false);
  }

  private void SetHealthBar ()
  {
    // The bar's x scale is the health fraction, so 30 of 120 gives 0.25.
    srHealthBarGreen.transform.localScale = new Vector3 (fHealth / enemyInfo.fHealth, 1, 1);
  }

  private void UpdatePositionForNewPoint (int iPoint)
  {
    vForward = way.listPoints [iPoint + 1].transform.position - way.listPoints [iPoint].transform.position;
    // Z is cleared so movement stays in the XY plane, and the position is snapped through
    // Level.GetFixedPosZ.
    vForward.z = 0;
    transform.position = Level.GetFixedPosZ (way.listPoints [iPoint].transform.position);
    vForward = vForward.normalized;

    // The dominant axis picks the sprite from the set indexed by enemyType, and an exact diagonal
    // falls through to top or bottom.
    if (Mathf.Abs (vForward.x) > Mathf.Abs (vForward.y)) 
    {
      // Left or Right
      if (vForward.x > 0) 
      {
        // Right
        spriteRenderer.sprite = listSpriteSet [(int)enemyInfo.enemyType].spriteRight;
      }
      else 
      {
        // Left
        spriteRenderer.sprite = listSpriteSet [(int)enemyInfo.enemyType].spriteLeft;
      }
    } 
    else 
    {
      // Top or Bottom
      if (vForward.y > 0) 
      {
        // Top
        spriteRenderer.sprite = listSpriteSet [(int)enemyInfo.enemyType].spriteTop;
      }
      else 
      {
        // Bottom
        spriteRenderer.sprite = listSpriteSet [(int)enemyInfo.enemyType].spriteBottom;
      }
    }    
  }
}
