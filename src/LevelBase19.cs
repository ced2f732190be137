using UnityEngine;
/// <summary>
/// Holds the scene elements of level 19 in static fields, set when initLevel registers them.
/// </summary>
public class LevelBase19 : LevelBase {
	public static Element camMain;
	public static void initLevel () {
		camMain = CameraControls.registerElement ("camMain");
	}
}
