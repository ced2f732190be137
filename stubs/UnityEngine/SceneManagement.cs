// Stand-in for UnityEngine.SceneManagement: single and additive scene loads and activeSceneChanged. What a scene
// holds is the start program's: SceneManager asks its sceneBuilder to build a scene by name.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	internal class SceneData
	{
		internal string name;
		internal int handle;
		internal bool loaded = true;
		internal SceneData(string name, int handle) { this.name = name; this.handle = handle; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal SceneData data;
		internal Scene(SceneData data) { this.data = data; }

		public string name { get { return data != null ? data.name : null; } }
		public bool IsValid() { return data != null && data.loaded; }
		public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
		public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
		public override bool Equals(object other) { return other is Scene s && s.data == data; }
		public override int GetHashCode() { return data != null ? data.handle : 0; }
	}

	public class SceneManager
	{
		/// <summary>Set by the start program: builds the named scene's objects, false when there is no such scene.</summary>
		public static Func<string, bool> sceneBuilder;

		internal static List<(string, LoadSceneMode)> pending = new List<(string, LoadSceneMode)>();

		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData s in Engine.scenes)
				if (s.name == name) return new Scene(s);
			return new Scene(null);
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		/// <summary>Loads at the end of the frame when called from a script's frame, at once otherwise.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (Engine.inFrame) pending.Add((sceneName, mode));
			else load(sceneName, mode);
		}

		/// <summary>A new start of the player: no load waits and no script listens.</summary>
		internal static void reset()
		{
			pending.Clear();
			activeSceneChanged = null;
		}

		internal static void loadPending()
		{
			while (pending.Count > 0)
			{
				var (name, mode) = pending[0];
				pending.RemoveAt(0);
				load(name, mode);
			}
		}

		static void load(string name, LoadSceneMode mode)
		{
			Debug.Log("Loading scene " + name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
			SceneData old = Engine.activeScene;
			SceneData scene = Engine.newScene(name);
			SceneData saved = Engine.loadingScene;
			Engine.loadingScene = scene;
			bool built;
			try
			{
				built = sceneBuilder != null && sceneBuilder(name);
			}
			finally
			{
				Engine.loadingScene = saved;
			}
			if (!built)
			{
				Engine.unloadScene(scene);
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			if (mode == LoadSceneMode.Single)
				foreach (SceneData s in Engine.scenes.ToArray())
					if (s != scene) Engine.unloadScene(s);
			if (mode == LoadSceneMode.Single || Engine.activeScene == null) Engine.activeScene = scene;
			if (saved == null) Engine.awakeAll();
			if (mode == LoadSceneMode.Single && activeSceneChanged != null)
				foreach (UnityAction<Scene, Scene> handler in activeSceneChanged.GetInvocationList())
				{
					try { handler(new Scene(old), new Scene(scene)); }
					catch (Exception e) { Engine.logException(e); }
				}
		}
	}
}
