using UnityEngine;
public class LevelBase19 : LevelBase {
	public static Element camMain;
	public static void initLevel () {
		camMain = CameraControls.registerElement ("camMain");
	}
}
