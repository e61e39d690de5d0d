/*
 * Runs one placed tower. Each frame, once activated and while the level is not paused, it tracks
 * the enemies inside its circular trigger, re-picks one or two targets when a dirty flag is
 * raised, turns toward the first target and fires according to its type. StartGame must run first:
 * it fetches the renderer and collider, loads the level values and sizes the target array.
 * Activate then lets Update run, and UpgradeLevel re-reads the values from TurUpgMngr. Trigger
 * callbacks, enemy callbacks and Update's own checks set bOrderedListDirty, and only FindTarget
 * clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Turret : MonoBehaviour
{
    /// <summary>
    /// Countdown for the machine-gun muzzle flash blink, driven in Shot; it is separate from the
    /// damage timer.
    /// </summary>
    private float fGunShootIntRem;
    /// <summary>
    /// Half of the flash cycle. The countdown restarts at twice this value, and the flash shows
    /// while the countdown is at or above it.
    /// </summary>
    private float fGunShootInt = 0.05f;

    public TurretTypes turretType;
    public ShootPoint[] listShootPoints;
    public Sprite[] listSpritesLevel0;
    public Sprite[] listSpritesLevel1;
    public Sprite[] listSpritesLevel2;
    public GameObject goGunShoot;
    public TeslaBolt teslaBolt_0;
    public TeslaBolt teslaBolt_1;

    private bool bActive;
    [HideInInspector] public ShootPriority shootPriority;
    public int iLevel;
    private float fShotDamage;
    /// <summary>
    /// Seconds between shots. The initial value is replaced by SetLevelValues from TurUpgMngr.
    /// </summary>
    private float fShotSecMax = 0.5f;
    /// <summary>
    /// Decreased by deltaTime in Shot; a discrete shot fires once it reaches zero or below, and the
    /// shot resets it to fShotSecMax.
    /// </summary>
    private float fShotSecRem;
    private SpriteRenderer spriteRenderer;
    private float fRot;
    /// <summary>
    /// Degrees covered by one rotation sprite, 360 divided by the frame count: 16 frames give
    /// 22.5°.
    /// </summary>
    private float fAnglePerSprite;
    /// <summary>
    /// fRot snapped to the angle of the sprite frame being drawn. Shoot points use it, so
    /// projectiles leave from the drawn barrel and not from the exact aim angle.
    /// </summary>
    private float fRotSprite;
    private int iSpriteCur;
    /// <summary>
    /// False for Slow and Tesla turrets, which never turn; for them bRotReady is kept true.
    /// </summary>
    private bool bRotEnable = true;
    private bool bRotReady = true;
    /// <summary>
    /// Maximum turning speed in degrees per second.
    /// </summary>
    private float fRotPerSec = 360f;
    private float fSlowPer;
    /// <summary>
    /// Alternates between 0 and 1 to pick the left or right barrel for level 2 rockets.
    /// </summary>
    private int iBarrelNo;
    private float fDamagePerSec;
    private float fDamagePerSecAcid;
    private float fEffectTime;
    /// <summary>
    /// Splash radius, in world units, around the main target for Flame and Acid shots.
    /// </summary>
    private float fFlameRad = 1f;
    private CircleCollider2D cirCol2d;

    /// <summary>
    /// Has iTargetCount slots. Slot 0 is the main target, and slot 1 exists only for Tesla. A null
    /// slot means no target.
    /// </summary>
    private Enemy[] listTarget;

    public SpriteRenderer srTurRadius;

    /// <summary>
    /// Enemies currently inside the trigger, in arrival order. FirstContact and LastContact read
    /// this order directly.
    /// </summary>
    private List<Enemy> listEnemy = new List<Enemy>();
    private int iTargetCount = 1;
    /// <summary>
    /// When true, the next FindTarget call rebuilds listTarget. Other classes may also set it.
    /// </summary>
    [HideInInspector] public bool bOrderedListDirty = true;

    private bool bMachGunShooting;
    private bool bTeslaShooting_0;
    private bool bTeslaShooting_1;

    /// <summary>
    /// Apart from None, the values are used as array indexes through a cast, so their order must
    /// match the sprite arrays that are indexed by type.
    /// </summary>
    public enum TurretTypes
    {
        Gun,
        Slow,
        Plasma,
        Flame,
        Acid,
        Rocket,
        Tesla,
        None = -1
    }

    public enum ShootPriority
    {
        FirstContact,
        LastContact,
        Fastest,
        Slowest,
        Strongest,
        Weakest
    }

    private void Start()
    {
    }

    /// <summary>
    /// Loads the stats for turretType at iLevel. It needs cirCol2d and spriteRenderer, so it can
    /// only run after StartGame has fetched them. Damage per shot is damage per second times the
    /// interval: 20 per second with a 0.5 s interval gives 10 per shot.
    /// </summary>
    private void SetLevelValues()
    {
        fDamagePerSec = TurUpgMngr.ins.GetBaseValuePerSec(turretType, iLevel);
        fShotSecMax = TurUpgMngr.ins.GetBaseTime(turretType, iLevel);
        fShotSecRem = fShotSecMax;
        fShotDamage = fDamagePerSec * fShotSecMax;
        // Slow strength grows by 0.1 per level: level 0 gives 0.3 and level 2 gives 0.5.
        fSlowPer = 0.3f + iLevel * 0.1f;
        fEffectTime = TurUpgMngr.ins.GetEffectTime(turretType, iLevel);
        fDamagePerSecAcid = fDamagePerSec;
        cirCol2d.radius = TurUpgMngr.ins.GetRadius(turretType, iLevel);
        // The radius indicator is scaled to the diameter plus 0.5, so a radius of 2 gives a scale
        // of 4.5.
        srTurRadius.transform.localScale =
            new Vector3(2 * cirCol2d.radius + 0.5f, 2 * cirCol2d.radius + 0.5f, 1f);
        // Upgrading also resets the chosen priority to FirstContact, so the targets are re-picked.
        shootPriority = ShootPriority.FirstContact;
        bOrderedListDirty = true;
        // Keeps the current frame index, so an upgrade changes the art without changing which way
        // the turret faces. Any level above 1 uses the level 2 sprites.
        if (iLevel == 0) {
            spriteRenderer.sprite = listSpritesLevel0[iSpriteCur];
        } else if (iLevel == 1) {
            spriteRenderer.sprite = listSpritesLevel1[iSpriteCur];
        } else {
            spriteRenderer.sprite = listSpritesLevel2[iSpriteCur];
        }
    }

    /// <summary>
    /// Puts the turret into its placed but inactive state, with Update still gated off. The sprite
    /// arrays for all levels are indexed with the same frame number, so they need equal lengths.
    /// </summary>
    public void StartGame(int iNewLevel)
    {
        bActive = false;
        //set some values
        spriteRenderer = GetComponent<SpriteRenderer>();
        cirCol2d = GetComponent<CircleCollider2D>();
        fAnglePerSprite = 360f / listSpritesLevel0.Length;
        listEnemy = new List<Enemy>();
        if (teslaBolt_0 != null) {
            teslaBolt_0.gameObject.SetActive(false);
            SetTeslaShooting_0(false);
        }
        if (teslaBolt_1 != null) {
            teslaBolt_1.gameObject.SetActive(false);
            SetTeslaShooting_1(false);
        }
        //set level
        iLevel = iNewLevel;
        transform.position = Level.GetFixedPosZ(transform.position);
        listEnemy = new List<Enemy>();
        // These defaults are overwritten by SetLevelValues below. Activate later sets the first
        // shot delay.
        fShotDamage = 3f;
        fShotSecMax = 0.5f;
        fShotSecRem = 0f;
        iBarrelNo = 0;
        bRotEnable = turretType != TurretTypes.Slow && turretType != TurretTypes.Tesla;
        // Rotating turrets start not ready, so they must turn onto a target before their first
        // shot.
        bRotReady = false;
        if (!bRotEnable) {
            bRotReady = true;
        }

        iTargetCount = turretType == TurretTypes.Tesla ? 2 : 1;
        // Rotating turrets start facing 270°. With 16 frames, the start frame is 270 / 22.5 = 12.
        fRot = bRotEnable ? 270f : 0;
        iSpriteCur = (int)(fRot / fAnglePerSprite);
        fRotSprite = fRot;
        SetLevelValues();
        ShowRadius();
        // Allocated after SetLevelValues and before Activate. Update indexes listTarget[0]
        // unconditionally, so Activate must not come before StartGame.
        listTarget = new Enemy[iTargetCount];
        for (int i = 0; i < iTargetCount; i++) {
            listTarget[i] = null;
        }
        bOrderedListDirty = true;

        bMachGunShooting = false;
        bTeslaShooting_0 = false;
        bTeslaShooting_1 = false;
    }

    public void ShowRadius()
    {
        srTurRadius.enabled = true;
    }

    public void HideRadius()
    {
        srTurRadius.enabled = false;
    }

    public void UpgradeLevel()
    {
        iLevel++;
        SetLevelValues();
    }

    /// <summary>
    /// Starts per-frame updates and registers the turret with the level. The first shot comes after
    /// 0.1 s, before the usual fShotSecMax wait.
    /// </summary>
    public void Activate()
    {
        bActive = true;
        Level.ins.OnTurretSpawn(this);
        fShotSecRem = 0.1f; //short time
        bOrderedListDirty = true;
        //turr radius
        HideRadius();
    }

    /// <summary>
    /// Each frame, the checks below only raise the dirty flag. FindTarget then re-picks if needed,
    /// UpdateSpriteRot turns the turret, and Shot fires.
    /// </summary>
    private void Update()
    {
        //exit if paused
        if (Level.ins.bPaused) {
            return;
        }

        //exit if not inited
        if (!bActive) {
            return;
        }

        // A re-pick is needed when a chosen target was deactivated, or when a slot is empty while
        // enough enemies are in range to fill it.
        if (!bOrderedListDirty && listTarget[0] != null && !listTarget[0].gameObject.activeSelf) {
            bOrderedListDirty = true;
        }

        if (!bOrderedListDirty && listTarget[0] == null && listEnemy.Count > 0) {
            bOrderedListDirty = true;
        }

        if (!bOrderedListDirty && iTargetCount > 1 && listTarget[1] == null && listEnemy.Count > 1) {
            bOrderedListDirty = true;
        }

        if (!bOrderedListDirty && iTargetCount > 1 && listTarget[1] != null &&
            !listTarget[1].gameObject.activeSelf) {
            bOrderedListDirty = true;
        }

        // Slow and Acid turrets re-pick every frame, because their exclusions depend on effect
        // timers that change on the enemies over time.
        if (turretType == TurretTypes.Slow || turretType == TurretTypes.Acid) {
            bOrderedListDirty = true;
        }

        // The first pass skips enemies already slowed (Slow) or already under acid (Acid). If that
        // leaves no target, the retries below pick among all enemies, so the turret still fires.
        FindTarget(turretType == TurretTypes.Slow, turretType == TurretTypes.Acid);

        if (turretType == TurretTypes.Slow && listTarget[0] == null) {
            bOrderedListDirty = true;
            FindTarget(false, false);
        }

        if (turretType == TurretTypes.Acid && listTarget[0] == null) {
            bOrderedListDirty = true;
            FindTarget(false, false);
        }

        // Turning must come before Shot, because Shot reads the bRotReady value that
        // UpdateSpriteRot just recomputed.
        UpdateSpriteRot();
        Shot();
    }

    /// <summary>
    /// Unhooks the turret from its enemies and the level. Sound loops are stopped only for active
    /// turrets, because Shot, which starts them, runs only after Activate.
    /// </summary>
    private void OnDisable()
    {
        foreach (var enemy in listEnemy) {
            // Lets enemies drop their references to this turret.
            enemy.OnTurretDisable(this);
        }

        Level.ins.OnTurretHide(this);

        if (bActive && turretType == TurretTypes.Gun) {
            SetMachGunShooting(false);
        }

        if (bActive && turretType == TurretTypes.Tesla) {
            SetTeslaShooting_0(false);
            SetTeslaShooting_1(false);
        }
    }

    /// <summary>
    /// Only removes the enemy. A target that disappears is caught by the activeSelf and empty-slot
    /// checks in Update.
    /// </summary>
    public void OnEnemyDisable(Enemy enemy)
    {
        listEnemy.Remove(enemy);
    }

    public void OnEnemyMainTargetUpdate()
    {
        bOrderedListDirty = true;
    }

    /// <summary>
    /// Enemies are recognised by the "Enemy" tag first, then by their Enemy component. Tagged
    /// objects without the component are ignored.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag != "Enemy") {
            return;
        }

        Enemy enemy = other.gameObject.GetComponent<Enemy>();
        if (enemy != null) {
            listEnemy.Add(enemy);
            // Arrival order already fixes first contact, so a re-pick is needed only for the forced
            // main target, for the newest arrival under last contact, for priorities that compare
            // enemies, or for an empty slot.
            if (enemy == Level.ins.enemyMainTarget) {
                bOrderedListDirty = true;
            } else if (shootPriority != ShootPriority.FirstContact) {
                bOrderedListDirty = true;
            } else if (listTarget[0] == null) {
                bOrderedListDirty = true;
            } else if (iTargetCount > 1 && listTarget[1] == null) {
                bOrderedListDirty = true;
            }

            // Tells the enemy about this turret. OnDisable later calls OnTurretDisable on every
            // enemy still listed.
            enemy.OnTurretCollide(this);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.tag != "Enemy") {
            return;
        }

        Enemy enemy = other.gameObject.GetComponent<Enemy>();
        if (enemy != null) {
            // Only leaving targets force a re-pick. Other enemies are simply dropped from the
            // list.
            if (enemy == listTarget[0]) {
                bOrderedListDirty = true;
            } else if (iTargetCount > 1 && listTarget[1] == enemy) {
                bOrderedListDirty = true;
            }

            listEnemy.Remove(enemy);
        }
    }

    /// <summary>
    /// Does nothing unless the dirty flag is set. Otherwise it clears the slots, fills them by
    /// shootPriority, prunes inactive enemies from listEnemy, and finally moves the level's main
    /// target into slot 0 if it is in range.
    /// </summary>
    private void FindTarget(bool bExcludeSlowed, bool bExcludeAcid)
    {
        if (!bOrderedListDirty) {
            return;
        }

        //set null
        bOrderedListDirty = false;
        for (int i = 0; i < iTargetCount; i++) {
            listTarget[i] = null;
        }

        List<Enemy> listToRemove = new List<Enemy>();

        if (shootPriority == ShootPriority.FirstContact) {
            int iTargetNo = 0;
            if (listTarget[0] != null) {
                iTargetNo = 1;
            }

            foreach (var enemy in listEnemy) {
                // Inactive enemies are collected and removed after the loop, because listEnemy
                // cannot be changed while foreach walks it.
                if (!enemy.gameObject.activeSelf) {
                    listToRemove.Add(enemy);
                    continue;
                }

                // Enemies with negative fHealthPre are skipped. Shot calls DamagePre when it
                // launches Slow, Rocket and Plasma shots, and it also re-picks when the main
                // target's fHealthPre is negative.
                if (enemy.fHealthPre < 0) {
                    continue;
                }

                if (bExcludeSlowed && enemy.fSlowSec > 0f) {
                    continue;
                }

                if (bExcludeAcid && enemy.fAcidEffectTime > 0f) {
                    continue;
                }

                // Slots are filled in arrival order, so a Tesla turret takes the first two valid
                // enemies.
                listTarget[iTargetNo] = enemy;
                iTargetNo++;
                if (iTargetNo >= iTargetCount) {
                    break;
                }
            }
        } else if (shootPriority == ShootPriority.LastContact) {
            int iTargetNo = 0;
            if (listTarget[0] != null) {
                iTargetNo = 1;
            }

            // Walking backwards puts the newest arrivals first.
            for (int i = listEnemy.Count - 1; i >= 0; i--) {
                Enemy enemy = listEnemy[i];
                if (!enemy.gameObject.activeSelf) {
                    listToRemove.Add(enemy);
                    continue;
                }

                if (enemy.fHealthPre < 0) {
                    continue;
                }

                if (bExcludeSlowed && enemy.fSlowSec > 0f) {
                    continue;
                }

                if (bExcludeAcid && enemy.fAcidEffectTime > 0f) {
                    continue;
                }

                listTarget[iTargetNo] = enemy;
                iTargetNo++;
                if (iTargetNo >= iTargetCount) {
                    break;
                }
            }
        } else {
            foreach (var enemy in listEnemy) {
                if (!enemy.gameObject.activeSelf) {
                    listToRemove.Add(enemy);
                    continue;
                }

                if (enemy.fHealthPre < 0) {
                    continue;
                }

                if (bExcludeSlowed && enemy.fSlowSec > 0f) {
                    continue;
                }

                if (bExcludeAcid && enemy.fAcidEffectTime > 0f) {
                    continue;
                }

                // For the comparison priorities, the first valid enemy seeds slot 0. Slot 1 takes
                // the displaced slot 0, or the best of the rest while it is empty.
                if (listTarget[0] == null) {
                    listTarget[0] = enemy;
                    continue;
                }

                // Comparisons are strict, so on a tie the earlier enemy in listEnemy keeps its
                // slot. Example for Fastest with speeds 3, 5, 4: 3 seeds slot 0, 5 takes slot 0
                // and pushes 3 to slot 1, and 4 loses to 5 but beats 3, so slot 1 becomes 4.
                switch (shootPriority) {
                    case ShootPriority.Fastest:
                        if (enemy.GetCurrentSpeed() > listTarget[0].GetCurrentSpeed()) {
                            if (iTargetCount > 1) {
                                listTarget[1] = listTarget[0];
                            }

                            listTarget[0] = enemy;
                        } else if (iTargetCount > 1 && (listTarget[1] == null ||
                                   enemy.GetCurrentSpeed() > listTarget[1].GetCurrentSpeed())) {
                            listTarget[1] = enemy;
                        }

                        break;
                    case ShootPriority.Slowest:
                        if (enemy.GetCurrentSpeed() < listTarget[0].GetCurrentSpeed()) {
                            if (iTargetCount > 1) {
                                listTarget[1] = listTarget[0];
                            }

                            listTarget[0] = enemy;
                        } else if (iTargetCount > 1 && (listTarget[1] == null ||
                                   enemy.GetCurrentSpeed() < listTarget[1].GetCurrentSpeed())) {
                            listTarget[1] = enemy;
                        }

                        break;
                    case ShootPriority.Strongest:
                        if (enemy.fHealth > listTarget[0].fHealth) {
                            if (iTargetCount > 1) {
                                listTarget[1] = listTarget[0];
                            }

                            listTarget[0] = enemy;
                        } else if (iTargetCount > 1 && (listTarget[1] == null ||
                                   enemy.fHealth > listTarget[1].fHealth)) {
                            listTarget[1] = enemy;
                        }

                        break;
                    case ShootPriority.Weakest:
                        if (enemy.fHealth < listTarget[0].fHealth) {
                            if (iTargetCount > 1) {
                                listTarget[1] = listTarget[0];
                            }

                            listTarget[0] = enemy;
                        } else if (iTargetCount > 1 && (listTarget[1] == null ||
                                   enemy.fHealth < listTarget[1].fHealth)) {
                            listTarget[1] = enemy;
                        }

                        break;
                }
            }
        }

        //remove unactive enemies
        while (listToRemove.Count > 0) {
            listEnemy.Remove(listToRemove[0]);
            listToRemove.RemoveAt(0);
        }

        //force main target if there is
        if (Level.ins.enemyMainTarget != null) {
            // The main target is forced only if it is still in listEnemy after pruning. It wins
            // even when it was filtered out above, for example because it was slowed or had
            // negative fHealthPre. On Tesla the old slot 0 moves to slot 1, displacing whatever
            // was there.
            foreach (var enemy in listEnemy) {
                if (enemy == Level.ins.enemyMainTarget) {
                    if (iTargetCount > 1 && listTarget[0] != enemy) {
                        listTarget[1] = listTarget[0];
                    }

                    listTarget[0] = enemy;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Handles both continuous damage (Tesla every frame, plus the gun flash) and discrete shots
    /// gated by fShotSecRem.
    /// </summary>
    private void Shot()
    {
        // The timer keeps running while the turret turns, so a turret that reaches its aim with
        // the timer expired fires at once.
        fShotSecRem -= Time.deltaTime;

        //return if cant shot
        if (bRotEnable && !bRotReady) {
            // While turning, the gun flash and both Tesla bolts are switched off, and their sound
            // loops are stopped.
            if (turretType == TurretTypes.Gun) {
                SetMachGunShooting(false);
                goGunShoot.SetActive(false);
            }

            if (turretType == TurretTypes.Tesla) {
                teslaBolt_0.gameObject.SetActive(false);
                teslaBolt_1.gameObject.SetActive(false);
                SetTeslaShooting_0(false);
                SetTeslaShooting_1(false);
            }

            return;
        }

        //check targets for tesla
        if (turretType == TurretTypes.Tesla) {
            // The two Tesla slots are checked separately, so bolt 1 can stop while bolt 0 keeps
            // firing.
            if (listTarget[0] == null) {
                SetTeslaShooting_0(false);
                teslaBolt_0.gameObject.SetActive(false);
            }

            if (listTarget[1] == null) {
                SetTeslaShooting_1(false);
                teslaBolt_1.gameObject.SetActive(false);
            }
        }

        //return if no target
        if (listTarget[0] == null) {
            if (turretType == TurretTypes.Gun) {
                SetMachGunShooting(false);
                goGunShoot.SetActive(false);
            }

            return;
        }

        //tesla
        if (turretType == TurretTypes.Tesla) {
            // Tesla damage is damage per second times deltaTime, dealt every frame and not gated
            // by the shot timer: 30 per second at 60 fps is 0.5 per frame. Both bolts start from
            // the same random point on the shoot-point ring.
            float fAngle = Random.Range(0f, 359f);
            Vector3 shootPos = listShootPoints[iLevel].GetShootPoint(fAngle);
            if (listTarget[0] != null) {
                SetTeslaShooting_0(true);
                Vector3 vDif = new Vector3(Random.Range(0f, 0.2f), Random.Range(0f, 0.2f), 0);
                teslaBolt_0.gameObject.SetActive(true);
                teslaBolt_0.vBegin = transform.position + shootPos;
                teslaBolt_0.vEnd = vDif + listTarget[0].gameObject.transform.position;
                listTarget[0].Damage(fDamagePerSec * Time.deltaTime * GetDamageMult(listTarget[0]));
            }
            if (listTarget[1] != null && listTarget[1].gameObject.activeSelf) {
                SetTeslaShooting_1(true);
                Vector3 vDif = new Vector3(Random.Range(0f, 0.2f), Random.Range(0f, 0.2f), 0);
                teslaBolt_1.gameObject.SetActive(true);
                teslaBolt_1.vBegin = transform.position + shootPos;
                teslaBolt_1.vEnd = vDif + listTarget[1].gameObject.transform.position;
                listTarget[1].Damage(fDamagePerSec * Time.deltaTime * GetDamageMult(listTarget[1]));
            }
        }

        if (turretType == TurretTypes.Gun) {
            // Flash blink: when the countdown drops below zero it restarts at 0.1, and the flash
            // is shown while it is at or above 0.05. The flash is therefore visible for roughly
            // the first half of each 0.1 s cycle.
            fGunShootIntRem -= Time.deltaTime;
            SetMachGunShooting(true);
            goGunShoot.SetActive(fGunShootIntRem >= fGunShootInt);
            if (fGunShootIntRem < 0f) {
                fGunShootIntRem = fGunShootInt * 2f;
            }

            Vector3 vGunShoot = listShootPoints[iLevel].GetShootPoint(fRotSprite);
            goGunShoot.transform.position = vGunShoot + transform.position;
            goGunShoot.transform.rotation = Quaternion.Euler(0, 0, fRot);
        }

        //check shooting
        if (fShotSecRem > 0f) {
            return;
        }

        //check target is not under rocket fire
        if (listTarget[0].fHealthPre < 0) {
            // The target is already covered by pending damage. The turret re-picks and skips this
            // shot without resetting the timer, so it can fire at the new target on the next
            // frame.
            bOrderedListDirty = true;
            return;
        }

        //reset timer
        fShotSecRem = fShotSecMax;

        // Tesla has no case here, because it already dealt its damage above.
        switch (turretType) {
            case TurretTypes.Gun:
                listTarget[0].Damage(fShotDamage * GetDamageMult(listTarget[0]));
                break;
            case TurretTypes.Slow:
                // The same amount is passed to DamagePre and to the bullet, so the pending damage
                // recorded on the enemy matches what the bullet will deliver.
                listTarget[0].DamagePre(fShotDamage * GetDamageMult(listTarget[0]));
                //pooled bullet
                GameObject goBulletIce = Level.ins.poolerBulletIce.GetGo();
                goBulletIce.SetActive(true);
                Bullet bulletIce = goBulletIce.GetComponent<Bullet>();
                goBulletIce.transform.position = transform.position + listShootPoints[iLevel].vCenter;
                bulletIce.StartGameIce(listTarget[0].gameObject, fSlowPer, fEffectTime,
                    fShotDamage * GetDamageMult(listTarget[0]));
                break;
            case TurretTypes.Rocket:
                listTarget[0].DamagePre(fShotDamage * GetDamageMult(listTarget[0]));
                //pooled bullet
                GameObject goBulletRocket = Level.ins.poolerRocket.GetGo();
                goBulletRocket.SetActive(true);
                Bullet bulletRocket = goBulletRocket.GetComponent<Bullet>();
                Vector3 vPosRocket = listShootPoints[iLevel].GetShootPoint(fRotSprite);
                goBulletRocket.transform.rotation = Quaternion.Euler(0, 0, fRot);
                float fMultRocket = 0;
                // Only level 2 rockets alternate barrels, offset by 0.25 along the rocket's up
                // axis: the first goes to -0.25, the next to +0.25, and so on. Lower levels launch
                // from the centre.
                if (iLevel == 2) {
                    fMultRocket = iBarrelNo == 0 ? -1f : 1f;
                    if (iBarrelNo == 0) {
                        iBarrelNo = 1;
                    } else {
                        iBarrelNo = 0;
                    }
                }

                goBulletRocket.transform.position =
                    vPosRocket + transform.position + fMultRocket * 0.25f * goBulletRocket.transform.up;
                bulletRocket.StartGameRocket(listTarget[0].gameObject, fShotDamage * GetDamageMult(listTarget[0]));

                break;

            case TurretTypes.Plasma:
                listTarget[0].DamagePre(fShotDamage * GetDamageMult(listTarget[0]));
                //pooled bullet
                GameObject goBulletPlasma = Level.ins.poolerPlasma.GetGo();
                goBulletPlasma.SetActive(true);
                Bullet bulletPlasma = goBulletPlasma.GetComponent<Bullet>();
                Vector3 vPosPlasma = listShootPoints[iLevel].GetShootPoint(fRotSprite);
                goBulletPlasma.transform.rotation = Quaternion.Euler(0, 0, fRot);
                goBulletPlasma.transform.position = vPosPlasma + transform.position;
                bulletPlasma.StartGamePlasma(listTarget[0].gameObject, fShotDamage * GetDamageMult(listTarget[0]));
                break;

            case TurretTypes.Flame:
            case TurretTypes.Acid:
                GameObject goBulletFlame;
                if (turretType == TurretTypes.Flame) {
                    goBulletFlame = Level.ins.poolerFlame.GetGo();
                } else {
                    goBulletFlame = Level.ins.poolerAcid.GetGo();
                }

                goBulletFlame.SetActive(true);
                FlameAnim flameAnim = goBulletFlame.GetComponent<FlameAnim>();
                Vector3 vPosFlame = listShootPoints[iLevel].GetShootPoint(fRotSprite);
                goBulletFlame.transform.rotation = Quaternion.Euler(0, 0, fRot);
                goBulletFlame.transform.position = vPosFlame + transform.position;
                //bullet
                Vector2 v2dTargetPos = new Vector2(listTarget[0].transform.position.x,
                    listTarget[0].transform.position.y);

                // Flame and Acid hit the target plus every active enemy within fFlameRad of it,
                // measured on x and y only. Damage per second times the interval keeps the same
                // damage per second as a continuous weapon.
                for (int i = 0; i < listEnemy.Count; i++) {
                    Enemy enemy = listEnemy[i];
                    if (!enemy.gameObject.activeSelf) {
                        continue;
                    }

                    Vector2 v2dEnemyTarget = new Vector2(enemy.transform.position.x, enemy.transform.position.y);
                    if (listTarget[0] == enemy || Vector2.Distance(v2dTargetPos, v2dEnemyTarget) <= fFlameRad) {
                        enemy.Damage(fDamagePerSec * GetDamageMult(enemy) * fShotSecMax);
                        if (turretType == TurretTypes.Acid) {
                            // Acid also applies a damage-over-time effect lasting fEffectTime on
                            // top of the immediate hit.
                            enemy.Acid(fDamagePerSec * GetDamageMult(enemy), fEffectTime);
                        }
                    }
                }

                if (turretType == TurretTypes.Flame) {
                    // The FlameAnim here only shows the attack; the damage was dealt in the loop
                    // above.
                    flameAnim.StartGameFlame(vPosFlame, fDamagePerSec * GetDamageMult(listTarget[0]));
                } else {
                    flameAnim.StartGameAcid(vPosFlame, fDamagePerSec * GetDamageMult(listTarget[0]),
                        fDamagePerSecAcid * GetDamageMult(listTarget[0]), fEffectTime);
                }

                break;
        }
    }

    /// <summary>
    /// Turns fRot toward slot 0 by at most fRotPerSec·deltaTime per frame. The turret is ready to
    /// fire within one sprite step of the target angle, and the sprite frame is then chosen from
    /// the rounded angle. With no target, it clears bRotReady and returns.
    /// </summary>
    private void UpdateSpriteRot()
    {
        bRotReady = false;
        if (listTarget[0] == null) {
            return;
        }

        //predict enemy future position
        Vector3 vPredict = Vector3.zero;
        // Flame and Acid aim 0.25 s ahead of the target along its forward direction, scaled by its
        // current speed.
        if (turretType == TurretTypes.Flame || turretType == TurretTypes.Acid) {
            Enemy enemy = listTarget[0];
            vPredict =
                0.25f * enemy.vForward *
                enemy.GetCurrentSpeed();
        }

        Vector3 vDif = vPredict + listTarget[0].gameObject.transform.position - transform.position;
        // Atan2 returns -180° to 180°, which is shifted to 0° to 360° to match fRot.
        float fTargetRotation = Mathf.Atan2(vDif.y, vDif.x) * Mathf.Rad2Deg;
        if (fTargetRotation < 0) {
            fTargetRotation += 360f;
        }

        // Picks the shorter way round. With fRot at 350 and a target at 10, the difference of 340
        // flips the sign to -1, and target < fRot flips it back to +1. fRot then grows past 360
        // and wraps to a small angle.
        float fRotationAngModif = 1f;
        if (Mathf.Abs(fTargetRotation - fRot) > 180) {
            fRotationAngModif *= -1;
        }

        if (fTargetRotation < fRot) {
            fRotationAngModif *= -1;
        }

        fRot += fRotationAngModif *
                Mathf.Min(fRotPerSec * Time.deltaTime, Mathf.Abs(fTargetRotation - fRot));
        //do modulo 360
        while (fRot >= 360) {
            fRot -= 360;
        }

        while (fRot < 0) {
            fRot += 360;
        }

        //ready to shot if direction is looking at target
        bRotReady = Mathf.Abs(fRot - fTargetRotation) <= fAnglePerSprite;

        //update rotation sprite if necessary
        int iNewSprite = (int)((fRot + fAnglePerSprite * 0.5f) / fAnglePerSprite);
        // Rounds to the nearest frame. With 22.5° steps, an fRot of 33 gives (33 + 11.25) / 22.5 =
        // 1.97, which truncates to frame 1 at 22.5°.
        fRotSprite = iNewSprite * fAnglePerSprite;
        // Non-rotating turrets are always ready and never change their sprite frame.
        if (!bRotEnable) {
            bRotReady = true;
            return;
        }

        // Angles within half a step under 360 round up to 360, which is sprite 0.
        if (iNewSprite > listSpritesLevel0.Length - 1) {
            iNewSprite = 0;
        }

        // The sprite is reassigned only when the frame index changes.
        if (iNewSprite != iSpriteCur) {
            iSpriteCur = iNewSprite;
            if (iLevel == 0) {
                spriteRenderer.sprite = listSpritesLevel0[iSpriteCur];
            } else if (iLevel == 1) {
                spriteRenderer.sprite = listSpritesLevel1[iSpriteCur];
            } else {
                spriteRenderer.sprite = listSpritesLevel2[iSpriteCur];
            }
        }
    }

    /// <summary>
    /// Scales damage by the enemy's main type. Types without a case, Rocket and Tesla, and
    /// unmatched enemy types keep 1. For example, Gun against a Tank gives 0.7 of the damage.
    /// </summary>
    private float GetDamageMult(Enemy enemy)
    {
        float fMultPer = 1f;
        switch (turretType) {
            case TurretTypes.Gun:
                if (enemy.enemyInfo.GetMainType() == EnemyInfo.EnemyMainTypes.Tank) {
                    fMultPer = 0.7f;
                }

                break;
            case TurretTypes.Slow:
                fMultPer = 1f;
                break;
            case TurretTypes.Plasma:
                if (enemy.enemyInfo.GetMainType() == EnemyInfo.EnemyMainTypes.Air) {
                    fMultPer = 0.6f;
                }

                break;
            case TurretTypes.Flame:
                if (enemy.enemyInfo.GetMainType() == EnemyInfo.EnemyMainTypes.Air ||
                    enemy.enemyInfo.GetMainType() == EnemyInfo.EnemyMainTypes.Other) {
                    fMultPer = 0.6f;
                }

                break;
            case TurretTypes.Acid:
                if (enemy.enemyInfo.GetMainType() == EnemyInfo.EnemyMainTypes.Tank ||
                    enemy.enemyInfo.GetMainType() == EnemyInfo.EnemyMainTypes.Air) {
                    fMultPer = 0.6f;
                }

                break;
        }

        return fMultPer;
    }

    /// <summary>
    /// The machine-gun sound starts or stops only when the state changes, so repeated calls every
    /// frame do not restart it.
    /// </summary>
    private void SetMachGunShooting(bool bShooting)
    {
        if (bMachGunShooting == bShooting) {
            return;
        }

        if (bMachGunShooting && !bShooting) {
            SoundMngr.StopMachineGun();
        } else {
            SoundMngr.StartMachineGun();
        }

        bMachGunShooting = bShooting;
    }

    /// <summary>
    /// Each bolt has its own flag, so starting both bolts calls StartTesla twice and stopping both
    /// calls StopTesla twice.
    /// </summary>
    private void SetTeslaShooting_0(bool bShooting)
    {
        if (bTeslaShooting_0 == bShooting) {
            return;
        }

        if (bTeslaShooting_0 && !bShooting) {
            SoundMngr.StopTesla();
        } else {
            SoundMngr.StartTesla();
        }

        bTeslaShooting_0 = bShooting;
    }

    private void SetTeslaShooting_1(bool bShooting)
    {
        if (bTeslaShooting_1 == bShooting) {
            return;
        }

        if (bTeslaShooting_1 && !bShooting) {
            SoundMngr.StopTesla();
        } else {
            SoundMngr.StartTesla();
        }

        bTeslaShooting_1 = bShooting;
    }
}
