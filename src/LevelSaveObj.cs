/*
 * Plain record of a level's stars, number, difficulty and lock state, locked by default.
 */
using UnityEngine;

public class LevelSaveObj {
	public int iStarCount;
	public int iLevel;
	public US.LevelDifficulties levelDifficulty;
	public bool bLocked = true;
}
