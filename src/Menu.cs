using UnityEngine;

/// <summary>
/// Script of the main menu. Its statics are shared with the levels: the worlds of level ids, the
/// last level played and the unlock state.
/// </summary>
public class Menu : MonoBehaviour
{
	/// <summary>
	/// The level ids of each world in play order. The levels read world 0 for the next level and
	/// end in the Outro after its 18th entry.
	/// </summary>
	public static int[][] levelMapping = new int[][] {
		new int[] { 2, 8, 16, 19, 21, 23, 24, 27, 28, 32, 43, 44, 46, 48, 53, 59, 60, 72 }
	};

	public static int lastLevel = 0;
	public static bool finishedLastLevelSignal = false;
	/// <summary>
	/// Shown while a purchase is in progress; set by the menu scene.
	/// </summary>
	public static GameObject spinner;

	/// <summary>
	/// Start-up shared by the menu and the levels: the player save and the game services.
	/// </summary>
	public static void commonInit()
	{
		PlayerSave.init();
		GameServices.init();
	}

	/// <summary>
	/// Position of the level id in world 0, or -1 when world 0 does not hold it.
	/// </summary>
	public static int getLevelIndex(int levelId)
	{
		return System.Array.IndexOf(levelMapping[0], levelId);
	}

	/// <summary>
	/// Every purchase unlocks the whole game.
	/// </summary>
	public static void unlockAllPacks()
	{
		PlayerSave.current.gameUnlocked = true;
		PlayerSave.flush();
	}

	public static void showLoading()
	{
		if (spinner != null) {
			spinner.SetActive(true);
		}
	}

	public static void endLoading()
	{
		if (spinner != null) {
			spinner.SetActive(false);
		}
	}

	/// <summary>
	/// True once every level of world 0 is finished.
	/// </summary>
	public static bool isGameSolved()
	{
		foreach (int levelId in levelMapping[0]) {
			if (PlayerSave.current.levelFinished[levelId - 1] != 1) {
				return false;
			}
		}
		return true;
	}
}
