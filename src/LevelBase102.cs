using UnityEngine;
/// <summary>
/// Holds the scene elements of level 102, the showcase level without its own level class.
/// </summary>
public class LevelBase102 : LevelBase {
	public static Element autoCamera;
	public static void initLevel () {
		autoCamera = CameraControls.registerElement ("autoCamera");
	}
}
