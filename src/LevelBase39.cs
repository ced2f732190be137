/*
 * Holds static handles to this level's named scene elements, which initLevel fills by registering
 * each name through CameraControls.registerElement; the fields stay null until initLevel runs.
 */
using UnityEngine;
public class LevelBase39 : LevelBase {
	public static Element key;
	public static Element Plane;
	public static Element Lamp;
	public static Element Camera;
	public static Element camThroughPortal;
	public static Element chestKey;
	public static Element placeKey;
	public static Element portal;
	public static Element portalEnergy;
	public static Element SceneCamera;
	/// <summary>
	/// Separate from portal because C# names and the registered strings are case-sensitive.
	/// </summary>
	public static Element Portal;
	public static Element prednji;
	public static Element zadnji;
	/// <summary>
	/// Must run before any field is read; calling it again re-registers and reassigns every handle.
	/// </summary>
	public static void initLevel () {
		key = CameraControls.registerElement ("key");
		Plane = CameraControls.registerElement ("Plane");
		Lamp = CameraControls.registerElement ("Lamp");
		// Inside this class, the name Camera means this field, not UnityEngine.Camera.
		Camera = CameraControls.registerElement ("Camera");
		camThroughPortal = CameraControls.registerElement ("camThroughPortal");
		chestKey = CameraControls.registerElement ("chestKey");
		placeKey = CameraControls.registerElement ("placeKey");
		portal = CameraControls.registerElement ("portal");
		portalEnergy = CameraControls.registerElement ("portalEnergy");
		SceneCamera = CameraControls.registerElement ("SceneCamera");
		Portal = CameraControls.registerElement ("Portal");
		prednji = CameraControls.registerElement ("prednji");
		zadnji = CameraControls.registerElement ("zadnji");
	}
}
