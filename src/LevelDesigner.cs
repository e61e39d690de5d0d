/*
 * Saves and restores a level snapshot in PlayerPrefs under keys prefixed "design_": the wave
 * number, coins, experience, and each placed turret with its level, shoot priority, type, and
 * parcel column and row. SaveState walks ParcelMngr's rows, numbers turrets from 0 and ends the
 * list with a 0 check flag. LoadState reads up to that flag, rebuilds each turret on its parcel,
 * drops passed waves, then sets coins and experience. While this component exists, Level starts
 * paused until StartGame.
 */
using UnityEngine;

public class LevelDesigner : MonoBehaviour {
	public static LevelDesigner ins;
	
	private string sKey = "design_";

	void Awake() {
		ins = this;
	}
	
	public void SaveState() {
		if (Level.ins == null) {
			return;
		}

		PlayerPrefs.SetInt(sKey + "wave_no", WaveMngr.ins.iWaveNo);
		PlayerPrefs.SetInt(sKey + "iCoin", Level.ins.iCoin);
		PlayerPrefs.SetInt(sKey + "iExp", Level.ins.iExp);

		int iTurretCounter = 0;
		// i is the row and j the column within it; j goes back to -1 after each row, so columns
		// restart at 0.
		int i = -1;
		int j = -1;
		foreach (ParcelRow parcelRow in ParcelMngr.ins.listParcelRow) {
			i++;
			foreach (Parcel p in parcelRow.listParcel) {
				j++;
				if (p.turret == null) {
					continue;
				}

				Debug.Log("load " + iTurretCounter);
				PlayerPrefs.SetInt(sKey + "iTurretCheck_" + iTurretCounter, 1);

				Turret turret = p.turret;
				PlayerPrefs.SetInt(sKey + "tur_" + iTurretCounter.ToString() + "iLevel", turret.iLevel);
				PlayerPrefs.SetInt(sKey + "tur_" + iTurretCounter.ToString() + "shootPriority", (int) turret.shootPriority);
				PlayerPrefs.SetInt(sKey + "tur_" + iTurretCounter.ToString() + "turretType", (int) turret.turretType);
				PlayerPrefs.SetInt(sKey + "tur_" + iTurretCounter.ToString() + "parcel_x", j);
				PlayerPrefs.SetInt(sKey + "tur_" + iTurretCounter.ToString() + "parcel_y", i);
				iTurretCounter++;
			}
			j = -1;
		}

		// Terminator: keys for higher indices from an older, larger save may remain, and this 0
		// stops LoadState before reaching them.
		PlayerPrefs.SetInt(sKey + "iTurretCheck_" + iTurretCounter, 0);
	}

	public void LoadState() {
		if (Level.ins == null) {
			return;
		}
		
		int iWaveNoExisting = PlayerPrefs.GetInt(sKey + "wave_no", 1);
		int iCoin = PlayerPrefs.GetInt(sKey + "iCoin", 0);
		int iExp = PlayerPrefs.GetInt(sKey + "iExp", 0);
		int iTurretCounter = 0;

		// Coins are set high while turrets are rebuilt, then replaced by the saved value at the
		// end.
		Level.ins.SetCoin(100000);

		while (true) {
			int iTurretCheck = PlayerPrefs.GetInt(sKey + "iTurretCheck_" + iTurretCounter, 0);
			Debug.Log("load " + iTurretCounter + " check : " + iTurretCheck);
			if (iTurretCheck == 0) {
				break;
			}

			int tur_iLevel = PlayerPrefs.GetInt(sKey + "tur_" + iTurretCounter.ToString() + "iLevel", 0);
			Turret.ShootPriority tur_shootPriority = (Turret.ShootPriority) PlayerPrefs.GetInt(sKey + "tur_" + iTurretCounter.ToString() + "shootPriority", 0);
			Turret.TurretTypes tur_turretType = (Turret.TurretTypes) PlayerPrefs.GetInt(sKey + "tur_" + iTurretCounter.ToString() + "turretType", 0);
			int tur_parcel_x = PlayerPrefs.GetInt(sKey + "tur_" + iTurretCounter.ToString() + "parcel_x", 0);
			int tur_parcel_y = PlayerPrefs.GetInt(sKey + "tur_" + iTurretCounter.ToString() + "parcel_y", 0);
			GameObject goTurret = HoverMenuMngr.ins.GetTurretGo(tur_turretType, tur_parcel_x, tur_parcel_y);
			Turret turret = goTurret.GetComponent<Turret>();

			turret.StartGame(tur_iLevel);
			turret.shootPriority = tur_shootPriority;
			turret.Activate();
			ParcelMngr.ins.listParcelRow[tur_parcel_y].listParcel[tur_parcel_x].SetTurret(turret);

			iTurretCounter++;
		}

		// Removes the waves before the saved one: saved wave 4 removes 3 from the front, and the
		// default of 1 removes none.
		for (int i = 1; i < iWaveNoExisting; i++) {
			WaveMngr.ins.listWave.RemoveAt(0);
		}

		WaveMngr.ins.iWaveNo = iWaveNoExisting;
		WaveMngr.ins.UpdateWaveText();
		Level.ins.SetCoin(iCoin);
		Level.ins.SetExp(iExp);
	}

	/// <summary>
	/// Resumes a level that Level.Start left paused because this designer exists.
	/// </summary>
	public void StartGame() {
		if (Level.ins == null) {
			return;
		}
		Level.ins.ChangeLevelState(Level.LevelStates.Game);
		Level.ins.bPaused = false;
	}
}
