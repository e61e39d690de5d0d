/*
 * Marks the enemy the player picked as main target with a pulsing sprite and lets the player set,
 * clear and cycle that choice. The choice lives in Level.enemyMainTarget; SelectTarget changes it
 * and notifies every registered turret plus the old and new enemies. Update hides the marker when
 * no target is set; otherwise it pulses the marker's scale and keeps it above the target. It shows
 * the target buttons only while more than one enemy is in play.
 */
using System;
using UnityEngine;

public class MainTarget : MonoBehaviour {
	public static MainTarget ins;
	private SpriteRenderer spriteRenderer;
	private float fAnimRem;
	/// <summary>
	/// Half-period of the pulse: the scale direction flips every 0.5 s between 0.7 and 1.2.
	/// </summary>
	private float fAnimTotal = 0.5f;
	private bool bAnimScaleUp;
	private float fAnimScale = 1.0f;
	private float fAnimScaleMin = 0.7f;
	private float fAnimScaleMax = 1.2f;
	public SpriteRenderer srBtnTargetPrev;
	public SpriteRenderer srBtnTargetSet;
	public SpriteRenderer srBtnTargetNext;

	void Awake() {
		ins = this;
	}

	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.enabled = false;

		fAnimRem = fAnimTotal;
		fAnimScale = 1.0f;
		bAnimScaleUp = false;

		srBtnTargetSet.enabled = true;
		srBtnTargetPrev.enabled = false;
		srBtnTargetNext.enabled = false;
	}
	
	void Update () {
		srBtnTargetSet.enabled = (Level.ins.listEnemyInGame.Count > 1);
		srBtnTargetPrev.enabled = srBtnTargetSet.enabled;
		srBtnTargetNext.enabled = srBtnTargetPrev.enabled;

		if (spriteRenderer.enabled && Level.ins.enemyMainTarget == null) {
			spriteRenderer.enabled = false;
			return;
		}
		else if (Level.ins.enemyMainTarget == null) {
			return;
		}
		
		if (!spriteRenderer.enabled) {
			spriteRenderer.enabled = true;
		}

		fAnimRem -= Time.deltaTime;
		if (fAnimRem <= 0.0f) {
			fAnimRem = fAnimTotal;
			bAnimScaleUp = !bAnimScaleUp;
		}

		if (bAnimScaleUp) {
			// The lerp factor grows from 0 to 1 over each half-period, so the scale eases toward
			// the current bound and is then clamped into range.
			fAnimScale = Mathf.Lerp(fAnimScale, fAnimScaleMax, (fAnimTotal-fAnimRem) / fAnimTotal);
		}
		else {
			fAnimScale = Mathf.Lerp(fAnimScale, fAnimScaleMin, (fAnimTotal-fAnimRem) / fAnimTotal);
		}
		fAnimScale = Mathf.Clamp (fAnimScale, fAnimScaleMin, fAnimScaleMax);
		spriteRenderer.transform.localScale = new Vector3(fAnimScale, fAnimScale, 1.0f);
		// Follows the target, 0.25 units above its position, every frame.
		transform.position = Level.ins.enemyMainTarget.transform.position + new Vector3(0.0f, 0.25f, 0.0f);
	}

	/// <summary>
	/// Picking the current target again clears it; any other enemy becomes the new target.
	/// </summary>
	public void SelectTarget(Enemy enemy) {
		Enemy enemyPre = Level.ins.enemyMainTarget;
		if (Level.ins.enemyMainTarget == enemy) {
			Level.ins.enemyMainTarget = null;
		}
		else {
			Level.ins.enemyMainTarget = enemy;
		}

		foreach (Turret turret in Level.ins.listTurretInGame) {
			turret.OnEnemyMainTargetUpdate();
		}

		if (enemyPre != null) {
			enemyPre.OnLoseEnemyMainTarget();
		}
		enemy.OnBecomeEnemyMainTarget();
	}

	public void BtnTargetSetClick () {
		if (Level.ins.enemyMainTarget != null) {
			SelectTarget(Level.ins.enemyMainTarget);
		}
		else {
			// With no target set, picks the enemy with the highest fHealthPre; the strict > keeps
			// the first one listed on ties.
			Enemy enemyMain = null;
			foreach (Enemy e in Level.ins.listEnemyInGame) {
				if (enemyMain == null) {
					enemyMain = e;
				}
				else {
					if (e.fHealthPre > enemyMain.fHealthPre) {
						enemyMain = e;
					}
				}
			}

			if (enemyMain != null) {
				SelectTarget(enemyMain);
			}
		}
	}
	
	public void BtnTargetNextClick () {
		if (Level.ins.enemyMainTarget == null) {
			return;
		}
		if (Level.ins.listEnemyInGame.Count <= 1) {
			return;
		}

		// Selects the enemy listed just before the target, wrapping to the last: with [A, B, C], A
		// goes to C and C goes to B.
		Enemy enemyMainSecLast = null;
		foreach (Enemy e in Level.ins.listEnemyInGame) {
			if (e == Level.ins.enemyMainTarget) {
				break;
			}
			else {
				enemyMainSecLast = e;
			}
		}
	
		if (enemyMainSecLast == null) {
			if (Level.ins.listEnemyInGame.Count > 0 && Level.ins.listEnemyInGame[Level.ins.listEnemyInGame.Count-1] != Level.ins.enemyMainTarget) {
				enemyMainSecLast = Level.ins.listEnemyInGame[Level.ins.listEnemyInGame.Count-1];
			}
		}

		if (enemyMainSecLast != null) {
			SelectTarget(enemyMainSecLast);
		}
	}

	public void BtnTargetPrevClick () {
		if (Level.ins.enemyMainTarget == null) {
			return;
		}
		if (Level.ins.listEnemyInGame.Count <= 1) {
			return;
		}

		// Selects the enemy listed just after the target, wrapping to the first: with [A, B, C], A
		// goes to B and C goes to A.
		Enemy enemyMainSecNext = null;
		bool bAfterTarget = false;
		foreach (Enemy e in Level.ins.listEnemyInGame) {
			if (e == Level.ins.enemyMainTarget) {
				bAfterTarget = true;
			}
			else {
				if (enemyMainSecNext == null) {
					enemyMainSecNext = e;
				}
				if (bAfterTarget) {
					enemyMainSecNext = e;
					break;
				}
			}
		}

		if (enemyMainSecNext == null) {
			if (Level.ins.listEnemyInGame.Count > 0 && Level.ins.listEnemyInGame[0] != Level.ins.enemyMainTarget) {
				enemyMainSecNext = Level.ins.listEnemyInGame[0];
			}
		}

		if (enemyMainSecNext != null) {
			SelectTarget(enemyMainSecNext);
		}
	}
}
