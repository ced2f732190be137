/*
 * Registers the same scene elements as LevelBase100 plus note1 when initLevel is called, keeping
 * each returned Element in a public static field and gathering the note into noteList.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using static UnityEngine.UI.Text;
using static LevelInformationUI;
using SuperScroll;
public class LevelBase101: LevelBase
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
		public static Element note1;
		/// <summary>
		/// Null until initLevel runs; after it, holds exactly one entry, note1.
		/// </summary>
		public static Element[] noteList;

		public static void initLevel()
		{
			Plane = CameraControls.registerElement("Plane");
			Lamp = CameraControls.registerElement("Lamp");
			Camera = CameraControls.registerElement("Camera");
			portalGate = CameraControls.registerElement("portalGate");
			camThroughPortal = CameraControls.registerElement("portalGate.camThroughPortal");
			chestKey = CameraControls.registerElement("portalGate.chestKey");
			placeKey = CameraControls.registerElement("portalGate.placeKey");
			portal = CameraControls.registerElement("portalGate.portal");
			portalEnergy = CameraControls.registerElement("portalGate.portalEnergy");
			camChest = CameraControls.registerElement("camChest");
			note1 = CameraControls.registerElement("note1");

			// Built only after note1 is assigned, because the array initialiser copies note1's
			// value at this point; building it earlier would store the value from before
			// registration.
			noteList = new Element[]{note1};
		}
	}
