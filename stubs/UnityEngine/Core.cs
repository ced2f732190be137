// Stand-in for Unity's Time, Input (values the start program sets for each frame), Screen, Debug (one console line
// each), Random (seedable), Application, LayerMask (a fixed table of the named layers), QualitySettings and the
// script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public enum KeyCode { None = 0, I = 105, O = 111, U = 117, Mouse0 = 323 }

	public class Input
	{
		static bool held, wasHeld;

		public static Vector3 mousePosition { get; set; }

		/// <summary>The start program's finger: whether the mouse button is held in the coming frames.</summary>
		public static void setMouseButton(bool down) { held = down; }

		internal static bool current, down, up;

		internal static void beginFrame()
		{
			down = held && !wasHeld;
			up = !held && wasHeld;
			current = held;
			wasHeld = held;
		}

		internal static void reset()
		{
			held = wasHeld = current = down = up = false;
		}

		/// <summary>
		/// Only button 0 is ever reported here, whereas Unity also reports the right (1) and middle
		/// (2) buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && current; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		/// <summary>The player has no keyboard: only the mouse button counts as a key.</summary>
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 && current; }
	}

	public sealed class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		/// <summary>
		/// The safe area is always the whole screen here; on devices with notches or rounded
		/// corners Unity gives a smaller rectangle.
		/// </summary>
		public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
	}

	public class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public sealed class Random
	{
		static System.Random random = new System.Random();

		public static void InitState(int seed) { random = new System.Random(seed); }

		public static float value { get { return (float)random.NextDouble(); } }
		/// <summary>
		/// NextDouble stays below 1, so maxInclusive itself is never returned here, though Unity
		/// can return it.
		/// </summary>
		public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }
		public static int Range(int minInclusive, int maxExclusive) { return maxExclusive > minInclusive ? random.Next(minInclusive, maxExclusive) : minInclusive; }

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}

	public class Application
	{
		static string dataPath;

		/// <summary>The folder for the game's files; the start program names it.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null) { dataPath = Path.Combine(Path.GetTempPath(), "game-data"); Directory.CreateDirectory(dataPath); }
				return dataPath;
			}
			set { dataPath = value; Directory.CreateDirectory(value); }
		}

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		/// <summary>
		/// The address is only logged here; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public struct LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Item", "ItemSlot", "Note", "Area", "ScreenQuad" };

		public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
	}

	public sealed class QualitySettings
	{
		public static string[] names { get { return new[] { "Low", "Medium", "High" }; } }
		/// <summary>
		/// Always level 2 of three fixed names here, while Unity answers from the project's quality
		/// settings.
		/// </summary>
		public static int GetQualityLevel() { return 2; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
