using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The player's finger and buttons: taps, drags and button presses at the points where the named
/// objects show on the screen, and frames run at a fixed step.
/// </summary>
public static class Finger
{
	/// <summary>
	/// About 30 frames a second, at a step that doesn't divide the levels' round targets (quarters,
	/// sixths) evenly, as a device's varying frame times never do.
	/// </summary>
	public const float FrameTime = 0.034f;

	/// <summary>
	/// Starts the player on a scene; with a recorded steps file for it, the game's TestRecorder plays
	/// the steps back. Random starts from the same seed every time, so a puzzle that starts at a
	/// random turn (Level44's rings) starts at the same turn in every run and the typed commands that
	/// solve it stay the same.
	/// </summary>
	public static void start(string scene, string saveFolder)
	{
		UnityEngine.Player.Reset();
		UnityEngine.Random.InitState(0);
		Application.persistentDataPath = saveFolder;
		Scenes.install();
		if (File.Exists(scene + "Steps.txt"))
		{
			SceneManager.LoadScene("Testing");
			run(0.1f);
		}
		SceneManager.LoadScene(scene);
		run(3f);
	}

	public static void run(float seconds)
	{
		for (float t = 0f; t < seconds; t += FrameTime) UnityEngine.Player.Frame(FrameTime);
	}

	/// <summary>
	/// The scene object of a registered name ("parent.child" for a child), if it is active.
	/// </summary>
	public static GameObject find(string name)
	{
		string[] parts = name.Split('.');
		GameObject go = GameObject.Find(parts[0]);
		for (int i = 1; i < parts.Length && go != null; i++)
		{
			Transform child = go.transform.Find(parts[i]);
			go = child != null ? child.gameObject : null;
		}
		return go;
	}

	/// <summary>
	/// Where the object shows on the screen, or null when it is not in front of the main camera.
	/// </summary>
	public static Vector3? screenPoint(string name)
	{
		GameObject go = find(name);
		Camera camera = Camera.main;
		if (go == null || camera == null) return null;
		Vector3 p = camera.WorldToScreenPoint(go.transform.position);
		if (p.z <= 0f || p.x < 0f || p.y < 0f || p.x > Screen.width || p.y > Screen.height) return null;
		return new Vector3(p.x, p.y, 0f);
	}

	/// <summary>A point of the finger, kept on the screen.</summary>
	static Vector3 onScreen(Vector3 p)
	{
		return new Vector3(Mathf.Clamp(p.x, 0f, Screen.width - 1), Mathf.Clamp(p.y, 0f, Screen.height - 1), 0f);
	}

	/// <summary>Presses at a point, moves by move over ten frames, holds for hold seconds and releases.</summary>
	static void press(Vector3 at, Vector3 move, float hold = 0f)
	{
		Vector3[] points = new Vector3[11];
		for (int i = 0; i <= 10; i++) points[i] = at + move * (i / 10f);
		trace(points, hold);
	}

	public static string tap(string name)
	{
		Vector3? at = screenPoint(name);
		if (at == null) return name + " is not on the screen";
		press(at.Value, Vector3.zero);
		return null;
	}

	/// <summary>
	/// Presses at (fromX, fromY) pixels from where the object shows, moves by (dx, dy), keeps the finger
	/// down for hold seconds and releases. A handle that turns about its centre turns by the angle that
	/// the finger sweeps around it; a lever that works while it is held works for the hold.
	/// </summary>
	public static string drag(string name, float dx, float dy, float fromX = 0f, float fromY = 0f, float hold = 0f)
	{
		Vector3? at = screenPoint(name);
		if (at == null) return name + " is not on the screen";
		press(at.Value + new Vector3(fromX, fromY, 0f), new Vector3(dx, dy, 0f), hold);
		return null;
	}

	/// <summary>
	/// Presses on the first named object and slides over each next one in turn, a frame on each, then
	/// releases: a finger tracing a path through tiles or buttons.
	/// </summary>
	public static string path(string[] names)
	{
		Vector3[] points = new Vector3[names.Length + 1];
		for (int i = 0; i < names.Length; i++)
		{
			Vector3? at = screenPoint(names[i]);
			if (at == null) return names[i] + " is not on the screen";
			points[i + 1] = at.Value;
		}
		points[0] = points[1];
		trace(points);
		return null;
	}

	/// <summary>
	/// Presses on the object, moves 60 pixels to its right and goes round its centre by the given
	/// degrees (counter-clockwise when positive) in steps of at most 10 degrees, then releases: a
	/// wheel turned further than a straight drag can sweep.
	/// </summary>
	public static string turn(string name, float degrees)
	{
		Vector3? at = screenPoint(name);
		if (at == null) return name + " is not on the screen";
		int steps = Math.Max((int)Math.Ceiling(Math.Abs(degrees) / 10f), 1);
		Vector3[] points = new Vector3[steps + 3];
		points[0] = points[1] = at.Value;
		for (int i = 0; i <= steps; i++)
		{
			double angle = degrees * Math.PI / 180 * i / steps;
			points[i + 2] = at.Value + 60f * new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0f);
		}
		trace(points);
		return null;
	}

	/// <summary>
	/// Presses at the first point for two frames, moves through each next point in turn, a frame on each,
	/// keeps the finger down for hold seconds and releases.
	/// </summary>
	static void trace(Vector3[] points, float hold = 0f)
	{
		Input.mousePosition = onScreen(points[0]);
		Input.setMouseButton(true);
		run(FrameTime * 2);
		for (int i = 1; i < points.Length; i++)
		{
			Input.mousePosition = onScreen(points[i]);
			run(FrameTime);
		}
		run(hold);
		Input.setMouseButton(false);
		run(1.5f);
	}

	/// <summary>
	/// What the player sees of the named object: where it shows and how it is turned (Euler degrees).
	/// </summary>
	public static string look(string name)
	{
		Vector3? at = screenPoint(name);
		if (at == null) return name + " is not on the screen";
		Vector3 turn = find(name).transform.eulerAngles;
		return name + " at " + at.Value.x.ToString("0") + ", " + at.Value.y.ToString("0") + " turned " + turn.x.ToString("0.0") + ", " + turn.y.ToString("0.0") + ", " + turn.z.ToString("0.0");
	}

	/// <summary>
	/// Clicks a shown UI button whose object name starts with the given word, e.g. back, help, note,
	/// else the shown IMGUI control of that label, e.g. Recording or Level 2 in the Testing scene.
	/// </summary>
	public static string pressButton(string word)
	{
		foreach (Button button in UnityEngine.Object.FindObjectsOfType(typeof(Button)))
		{
			if (!button.gameObject.name.StartsWith(word, StringComparison.OrdinalIgnoreCase)) continue;
			press(RectTransformUtility.WorldToScreenPoint(null, button.transform.position), Vector3.zero);
			return null;
		}
		if (!UnityEngine.Player.Click(word)) return "no " + word + " button is shown";
		run(3f);
		return null;
	}

	/// <summary>
	/// One line: the current camera element, the inventory (the selected item in brackets), the open quests and
	/// whether help plays a walkthrough.
	/// </summary>
	public static string status()
	{
		if (CameraControls.levelContainer == null || CameraControls.cameraStack.Count == 0) return "scene: " + SceneManager.GetActiveScene().name;
		List<string> items = new List<string>();
		foreach (Item item in CameraControls.inventory)
		{
			string text = item == null ? "-" : LevelBase.items[item.itemId];
			items.Add(items.Count == CameraControls.selectedItemIndex ? "[" + text + "]" : text);
		}
		return "camera: " + CameraControls.cameraStack[CameraControls.cameraStack.Count - 1].reference.name
			+ " | inventory: " + string.Join(", ", items)
			+ " | quests: " + string.Join(", ", LevelBase.openQuests)
			+ (CameraControls.hiddenClone != null && CameraControls.hiddenClone.activeSelf ? " | help: a walkthrough plays" : "");
	}
}
