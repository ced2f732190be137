using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds, in code, each scene the game loads by name, from blank placeholder objects carrying the
/// components and inspector fields that the scripts of that scene read.
/// </summary>
public static class Scenes
{
	public const int ScreenWidth = 720;
	public const int ScreenHeight = 1280;

	public static void install()
	{
		Screen.width = ScreenWidth;
		Screen.height = ScreenHeight;
		SceneManager.sceneBuilder = build;
	}

	static bool build(string scene)
	{
		int levelId;
		if (scene.StartsWith("Level") && int.TryParse(scene.Substring(5), out levelId))
			return level(levelId);
		switch (scene)
		{
			case "GameUI": gameUI(); return true;
			case "Ads": ads(); return true;
			case "Outro": outro(); return true;
			case "MainMenu": mainMenu(); return true;
			case "Testing": new GameObject("TestRecorder").AddComponent<TestRecorder>(); return true;
		}
		return false;
	}

	/// <summary>
	/// The level root tagged Level with its LevelContainer, one object per instance of the level's data
	/// file, and the main camera with CameraControls and its connectors.
	/// </summary>
	static bool level(int levelId)
	{
		if (Resources.Load<TextAsset>("Levels/Level" + levelId) == null) return false;
		Level data = Level.loadLevelFromResource("Levels/Level" + levelId);
		GameObject root = new GameObject("Level");
		root.tag = "Level";
		LevelContainer container = root.AddComponent<LevelContainer>();
		container.levelId = levelId;
		container.levelData = data;

		Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
		for (int i = 0; i < data.instances.Length; i++)
		{
			Instance instance = data.instances[i];
			GameObject go = new GameObject(instance.identifier);
			go.transform.SetParent(instance.parent == "" ? root.transform : made[instance.parent].transform, false);
			if (instance.originalName == "Mesh")
			{
				go.AddComponent<MeshFilter>();
				go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = instance.identifier };
				go.AddComponent<BoxCollider>();
			}
			else if (instance.originalName == "Particles")
			{
				go.AddComponent<ParticleSystem>();
			}
			go.AddComponent<LevelObjectId>().id = i;
			made[instance.parent == "" ? instance.identifier : instance.parent + "." + instance.identifier] = go;
		}
		foreach (LevelObject placed in data.objects)
		{
			Transform t = made[placed.instance].transform;
			t.position = placed.position;
			t.rotation = placed.rotation;
			t.localScale = placed.scale;
		}
		// A tag parent:NAME puts an object that the level registers by its own name under another in the
		// scene, keeping its place, so that it turns with it (a beam on the ball that aims it).
		foreach (Instance instance in data.instances)
			foreach (Tag tag in instance.tags)
				if (tag.name == "parent") made[instance.identifier].transform.SetParent(made[tag.properties[0]].transform, true);

		RenderSettings.skybox = new Material((Shader)null) { name = "Skybox" };
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();
		// The screen quad covers the view one unit in front of the camera and moves with it.
		GameObject screenQuad = child(camera, "ScreenQuad");
		screenQuad.layer = LayerMask.NameToLayer("ScreenQuad");
		screenQuad.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.001f);
		float height = 2f * Mathf.Sin(41f * Mathf.Deg2Rad) / Mathf.Cos(41f * Mathf.Deg2Rad);
		screenQuad.transform.localPosition = new Vector3(0f, 0f, 1f);
		screenQuad.transform.localScale = new Vector3(height * ScreenWidth / ScreenHeight, height, 1f);
		GameObject itemCamera = child(camera, "ItemCamera");
		itemCamera.AddComponent<Camera>();
		GameObject itemsGame = child(camera, "ItemsGame");
		GameObject itemsWalkthrough = child(camera, "ItemsWalkthrough");
		CameraControls controls = camera.AddComponent<CameraControls>();
		controls.screenQuadConnector = screenQuad;
		controls.itemCameraConnector = itemCamera;
		controls.itemsGameConnector = itemsGame;
		controls.itemsWalkthroughConnector = itemsWalkthrough;
		controls.inventorySlotsConnector = new GameObject[6];
		controls.inventorySlotsConnectorWalkthrough = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			controls.inventorySlotsConnector[i] = child(itemsGame, "Slot" + i);
			controls.inventorySlotsConnectorWalkthrough[i] = child(itemsWalkthrough, "Slot" + i);
		}
		return true;
	}

	static GameObject child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>
	/// A screen-space canvas of the whole screen, and the event system that sends it the clicks.
	/// </summary>
	static GameObject canvas()
	{
		new GameObject("EventSystem").AddComponent<EventSystem>();
		GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
		canvas.AddComponent<Canvas>();
		RectTransform rect = (RectTransform)canvas.transform;
		rect.sizeDelta = new Vector2(ScreenWidth, ScreenHeight);
		rect.position = new Vector3(ScreenWidth / 2f, ScreenHeight / 2f, 0f);
		return canvas;
	}

	/// <summary>
	/// A UI object anchored at (ax, ay) of its parent, offset by (x, y) pixels, of the given size; a
	/// size of 0 stretches it over the parent.
	/// </summary>
	static GameObject ui(GameObject parent, string name, float ax, float ay, float x, float y, float size, params Type[] components)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		RectTransform rect = (RectTransform)go.transform;
		rect.anchorMin = size == 0f ? Vector2.zero : new Vector2(ax, ay);
		rect.anchorMax = size == 0f ? Vector2.one : new Vector2(ax, ay);
		rect.sizeDelta = new Vector2(size, size);
		rect.anchoredPosition = new Vector2(x, y);
		foreach (Type t in components) go.AddComponent(t);
		if (go.GetComponent<Graphic>() != null && go.GetComponent<Button>() == null) go.GetComponent<Graphic>().raycastTarget = false;
		return go;
	}

	static GameObject button(GameObject parent, string name, float ax, float ay, float x, float y, params UnityEngine.Events.UnityAction[] onClick)
	{
		GameObject go = ui(parent, name, ax, ay, x, y, 100f, typeof(Image), typeof(Button));
		foreach (var action in onClick) go.GetComponent<Button>().onClick.AddListener(action);
		return go;
	}

	static Note note(GameObject parent, string name)
	{
		GameObject panel = ui(parent, name, 0f, 0f, 0f, 0f, 0f);
		Note note = panel.AddComponent<Note>();
		note.date = ui(panel, "Date", 0.5f, 0.9f, 0f, 0f, 100f, typeof(Text)).GetComponent<Text>();
		note.count = ui(panel, "Count", 0.9f, 0.9f, 0f, 0f, 100f, typeof(Text)).GetComponent<Text>();
		note.text = ui(panel, "Text", 0.5f, 0.5f, 0f, 0f, 100f, typeof(Text)).GetComponent<Text>();
		note.footer = ui(panel, "Footer", 0.5f, 0.1f, 0f, 0f, 100f, typeof(Text)).GetComponent<Text>();
		note.notFound = ui(panel, "NotFound", 0.5f, 0.5f, 0f, 0f, 100f, typeof(Text)).GetComponent<Text>();
		note.border = ui(panel, "Border", 0f, 0f, 0f, 0f, 0f, typeof(Image)).GetComponent<Image>();
		note.icon = ui(panel, "Icon", 0.1f, 0.9f, 0f, 0f, 100f, typeof(Image)).GetComponent<Image>();
		return note;
	}

	static Image image(GameObject parent, string name, float ax, float ay, float x, float y, float size = 100f)
	{
		return ui(parent, name, ax, ay, x, y, size, typeof(Image)).GetComponent<Image>();
	}

	/// <summary>
	/// The in-game UI that CameraControls loads beside each level: its InGameUI with every reference set.
	/// The inventory slots run along the bottom edge, back is bottom left and help top right, so the
	/// middle of the screen stays free for the level.
	/// </summary>
	static void gameUI()
	{
		GameObject root = canvas();
		new GameObject("UICamera").AddComponent<Camera>().enabled = false;
		InGameUI ui = root.AddComponent<InGameUI>();
		ui.canvasConnector = root;
		ui.uiCameraConnector = GameObject.Find("UICamera").GetComponent<Camera>();
		GameObject gameplay = Scenes.ui(root, "Gameplay", 0f, 0f, 0f, 0f, 0f, typeof(CanvasGroup));
		ui.gameplayConnector = gameplay;
		ui.levelNameConnector = Scenes.ui(gameplay, "LevelName", 0f, 1f, 60f, -50f, 100f, typeof(Text)).GetComponent<Text>();
		ui.backButtonConnector = button(gameplay, "BackButton", 0f, 0f, 60f, 180f);
		ui.helpButtonConnector = button(gameplay, "HelpButton", 1f, 1f, -60f, -60f);
		ui.hintGlowConnector = Scenes.ui(gameplay, "HintGlow", 1f, 1f, -60f, -60f, 100f, typeof(Image), typeof(HelpGlow));
		ui.hintForHintsConnector = image(gameplay, "HintForHints", 1f, 1f, -60f, -160f);
		ui.slotsConnector = new GameObject[6];
		ui.slotsWalkthroughConnector = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			ui.slotsConnector[i] = Scenes.ui(gameplay, "InventorySlot" + i, (i + 0.5f) / 6f, 0f, 0f, 60f, 100f, typeof(Image));
			ui.slotsConnector[i].GetComponent<Image>().raycastTarget = true;
			ui.slotsWalkthroughConnector[i] = image(gameplay, "WalkthroughSlot" + i, (i + 0.5f) / 6f, 0f, 0f, 60f).gameObject;
		}
		ui.rotationHintXImageConnector = image(gameplay, "RotationHintX", 0.5f, 0.3f, 0f, 0f);
		ui.rotationHintYImageConnector = image(gameplay, "RotationHintY", 0.7f, 0.5f, 0f, 0f);
		ui.tutorialDragDownConnector = image(gameplay, "TutorialDragDown", 0.5f, 0.5f, 0f, 0f);
		ui.tutorialDragRightConnector = image(gameplay, "TutorialDragRight", 0.5f, 0.5f, 0f, 0f);
		ui.tutorialPlaceKeyConnector = image(gameplay, "TutorialPlaceKey", 0.5f, 0.5f, 0f, 0f);
		ui.tutorialItemConnector = image(gameplay, "TutorialItem", 0.5f, 0.5f, 0f, 0f);
		ui.pointerConnector = image(root, "Pointer", 0.5f, 0.5f, 0f, 0f);
		GameObject frame = Scenes.ui(root, "ActionCameraFrame", 0f, 0f, 0f, 0f, 0f, typeof(ActionCameraFrame), typeof(CanvasGroup));
		frame.SetActive(false);
		ui.actionCameraFrameConnector = frame;
		GameObject notesMenu = Scenes.ui(root, "NotesMenu", 0f, 0f, 0f, 0f, 0f);
		ui.notesMenuConnector = new Note[] { note(notesMenu, "MenuNote1"), note(notesMenu, "MenuNote2"), note(notesMenu, "MenuNote3") };
		notesMenu.SetActive(false);
		ui.noteConnector = note(root, "Note");
		ui.noteButtonConnector = button(ui.noteConnector.gameObject, "NoteButton", 0.5f, 0.5f, 0f, 0f);
		ui.noteConnector.gameObject.SetActive(false);
		ui.screenOverlayConnector = image(root, "ScreenOverlay", 0f, 0f, 0f, 0f, 0f);
		ui.loadingEllipsesConnector = image(root, "LoadingEllipses", 0.5f, 0.5f, 0f, 0f);
		ui.loadingEllipsesConnector.gameObject.SetActive(false);
	}

	/// <summary>
	/// The scene shown between levels: ShowAdAndLoadLevel with its rate-now screen and buttons.
	/// </summary>
	static void ads()
	{
		GameObject root = canvas();
		ShowAdAndLoadLevel ads = root.AddComponent<ShowAdAndLoadLevel>();
		ads.rateNowScreen = ui(root, "RateNowScreen", 0f, 0f, 0f, 0f, 0f);
		button(ads.rateNowScreen, "RateNowButton", 0.3f, 0.3f, 0f, 0f, ads.rateNow);
		button(ads.rateNowScreen, "SkipButton", 0.7f, 0.3f, 0f, 0f, ads.skip);
	}

	static void outro()
	{
		GameObject root = canvas();
		Outro outro = root.AddComponent<Outro>();
		button(root, "MoreGamesButton1", 0.3f, 0.5f, 0f, 0f, () => outro.moreGames(0));
		button(root, "MoreGamesButton2", 0.7f, 0.5f, 0f, 0f, () => outro.moreGames(1));
		button(root, "ContinueButton", 0.5f, 0.2f, 0f, 0f, outro.continueToMenu);
		outro.screenOverlay = image(root, "ScreenOverlay", 0f, 0f, 0f, 0f, 0f);
	}

	/// <summary>
	/// The main menu's script, and the spinner it shows while a purchase runs.
	/// </summary>
	static void mainMenu()
	{
		GameObject root = canvas();
		root.AddComponent<Menu>();
		Menu.spinner = ui(root, "Spinner", 0.5f, 0.5f, 0f, 0f, 100f, typeof(Spinner));
		Menu.spinner.SetActive(false);
	}
}
