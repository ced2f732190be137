using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script of the GameUI scene. Awake copies the inspector references into the statics the level
/// code reads, and wires the back, help and note buttons.
/// </summary>
public class InGameUI : MonoBehaviour
{
	public GameObject canvasConnector;
	public Camera uiCameraConnector;
	public Image screenOverlayConnector;
	public Image loadingEllipsesConnector;
	public Text levelNameConnector;
	public Note noteConnector;
	public Note[] notesMenuConnector;
	public GameObject noteButtonConnector;
	public Image pointerConnector;
	public GameObject[] slotsConnector;
	public GameObject[] slotsWalkthroughConnector;
	public GameObject gameplayConnector;
	public GameObject actionCameraFrameConnector;
	public Image rotationHintXImageConnector;
	public Image rotationHintYImageConnector;
	public GameObject backButtonConnector;
	public GameObject helpButtonConnector;
	public GameObject hintGlowConnector;
	public Image hintForHintsConnector;
	public Image tutorialDragDownConnector;
	public Image tutorialDragRightConnector;
	public Image tutorialPlaceKeyConnector;
	public Image tutorialItemConnector;

	public static GameObject canvas;
	public static Camera uiCamera;
	public static Image screenOverlay;
	public static Image loadingEllipses;
	public static Text levelName;
	public static Note note;
	public static Note[] notesMenu;
	public static GameObject noteButton;
	public static Image pointer;
	public static GameObject[] slots;
	public static GameObject[] slotsWalkthrough;
	public static GameObject gameplay;
	public static GameObject actionCameraFrame;
	public static Image rotationHintXImage;
	public static Image rotationHintYImage;
	public static GameObject backButton;
	public static GameObject helpButton;
	public static GameObject hintGlow;
	public static Image hintForHints;
	public static Image tutorialDragDown;
	public static Image tutorialDragRight;
	public static Image tutorialPlaceKey;
	public static Image tutorialItem;

	/// <summary>
	/// Times the help button started a walkthrough in this run; the hint glow stops after 5.
	/// </summary>
	public static int helpClicked = 0;
	/// <summary>
	/// True while the pause menu covers the level.
	/// </summary>
	public static bool menuActive = false;

	static LevelContainer walkthroughLevel;

	void Awake()
	{
		canvas = canvasConnector;
		uiCamera = uiCameraConnector;
		screenOverlay = screenOverlayConnector;
		loadingEllipses = loadingEllipsesConnector;
		levelName = levelNameConnector;
		note = noteConnector;
		notesMenu = notesMenuConnector;
		noteButton = noteButtonConnector;
		pointer = pointerConnector;
		slots = slotsConnector;
		slotsWalkthrough = slotsWalkthroughConnector;
		gameplay = gameplayConnector;
		actionCameraFrame = actionCameraFrameConnector;
		rotationHintXImage = rotationHintXImageConnector;
		rotationHintYImage = rotationHintYImageConnector;
		backButton = backButtonConnector;
		helpButton = helpButtonConnector;
		hintGlow = hintGlowConnector;
		hintForHints = hintForHintsConnector;
		tutorialDragDown = tutorialDragDownConnector;
		tutorialDragRight = tutorialDragRightConnector;
		tutorialPlaceKey = tutorialPlaceKeyConnector;
		tutorialItem = tutorialItemConnector;
		menuActive = false;

		backButton.GetComponent<Button>().onClick.AddListener(CameraControls.back);
		helpButton.GetComponent<Button>().onClick.AddListener(helpClick);
		noteButton.GetComponent<Button>().onClick.AddListener(noteClose);
	}

	/// <summary>
	/// Starts the walkthrough of the first open quest, or closes the one that is playing.
	/// </summary>
	static void helpClick()
	{
		if (WalkthroughSystem.isPlaying()) {
			CameraControls.closeWalkthrough();
			return;
		}
		// The walkthrough plays on the level's hidden clone, which each level start makes anew.
		if (walkthroughLevel != CameraControls.levelContainer) {
			walkthroughLevel = CameraControls.levelContainer;
			WalkthroughSystem.init(CameraControls.levelContainer, CameraControls.hiddenClone);
		}
		// A level whose hint bundle holds no recordings has no walkthrough to play.
		if (WalkthroughSystem.hintsAssets.AllAssetNames().Length == 0) {
			return;
		}
		if (CameraControls.playWalkthrough() != "") {
			helpClicked++;
		}
	}

	public static void noteOpen()
	{
		note.gameObject.SetActive(true);
	}

	static void noteClose()
	{
		note.gameObject.SetActive(false);
	}

	public static void showLoading()
	{
		loadingEllipses.gameObject.SetActive(true);
	}

	public static void endLoading(bool success)
	{
		loadingEllipses.gameObject.SetActive(false);
	}
}
