/*
 * Registers a fixed set of named scene elements through CameraControls.registerElement when
 * initLevel is called, and keeps each returned Element in a public static field for other code to
 * read after that call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using static UnityEngine.UI.Text;
using static LevelInformationUI;
using SuperScroll;
public class LevelBase100: LevelBase
	{
		public static Element Plane;
		public static Element Lamp;
		public static Element Camera;
		public static Element portalGate;
		public static Element camThroughPortal;
		public static Element chestKey;
		public static Element placeKey;
		public static Element portal;
		public static Element portalEnergy;
		public static Element camChest;

		/// <summary>
		/// Each call overwrites every field with what registerElement returns that time, so the
		/// fields only hold registered elements once this has run.
		/// </summary>
		public static void initLevel()
		{
			Plane = CameraControls.registerElement("Plane");
			Lamp = CameraControls.registerElement("Lamp");
			Camera = CameraControls.registerElement("Camera");
			portalGate = CameraControls.registerElement("portalGate");
			// The dotted name is passed as one string, while the field uses only its last part.
			camThroughPortal = CameraControls.registerElement("portalGate.camThroughPortal");
			chestKey = CameraControls.registerElement("portalGate.chestKey");
			placeKey = CameraControls.registerElement("portalGate.placeKey");
			portal = CameraControls.registerElement("portalGate.portal");
			portalEnergy = CameraControls.registerElement("portalGate.portalEnergy");
			camChest = CameraControls.registerElement("camChest");
		}
	}
