// Stand-in for the Unity player loop: it keeps the live objects and scenes, runs the MonoBehaviour life cycle
// (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy; methods found by name, private ones too),
// destroys objects at the end of the frame and loads scenes. The start program (host/) drives it through Player.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>What the start program calls to play the Unity player's part.</summary>
	public static class Player
	{
		/// <summary>Exceptions thrown by scripts: Unity logs them and goes on with the frame.</summary>
		public static List<Exception> exceptions = new List<Exception>();

		/// <summary>Runs one frame of deltaTime seconds.</summary>
		public static void Frame(float deltaTime) { Engine.frame(deltaTime); }

		/// <summary>The app goes to the background (true) or comes back (false).</summary>
		public static void Pause(bool paused) { Engine.broadcast("OnApplicationPause", paused); }

		public static void Quit() { Engine.broadcast("OnApplicationQuit", null); }

		/// <summary>Clicks the IMGUI control of this label on the next frame; false when the last frame showed none.</summary>
		public static bool Click(string label)
		{
			if (!GUILayout.shown.Exists(text => string.Equals(text, label, StringComparison.OrdinalIgnoreCase))) return false;
			GUILayout.clicked = label;
			return true;
		}

		/// <summary>Unloads every scene and clears the engine's state, as a new start of the player.</summary>
		public static void Reset() { Engine.reset(); }
	}

	internal static class Engine
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<Behaviour> behaviours = new List<Behaviour>();
		static List<Object> pendingDestroy = new List<Object>();
		/// <summary>What a service answers on the next frame, as a store or server answers later.</summary>
		internal static List<Action> nextFrame = new List<Action>();
		internal static List<SceneData> scenes = new List<SceneData>();
		internal static SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad", -1);
		internal static SceneData activeScene;
		internal static SceneData loadingScene;
		internal static bool inFrame;
		static int nextOrder;
		static int nextHandle = 1;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parentInternal == null) destroyNow(go);
			objects.Clear();
			behaviours.Clear();
			pendingDestroy.Clear();
			nextFrame.Clear();
			scenes.Clear();
			activeScene = null;
			loadingScene = null;
			SceneManager.reset();
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.frameCount = 0;
			Input.reset();
			Player.exceptions.Clear();
		}

		internal static IEnumerable<GameObject> liveObjects()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed) yield return go;
		}

		internal static SceneData newScene(string name)
		{
			SceneData s = new SceneData(name, nextHandle++);
			scenes.Add(s);
			return s;
		}

		internal static void register(GameObject go)
		{
			go.order = nextOrder++;
			if (loadingScene == null && activeScene == null) activeScene = newScene("");
			go.scene = loadingScene ?? activeScene;
			objects.Add(go);
		}

		/// <summary>Takes an asset's object out of the scenes: it is only there to be copied.</summary>
		internal static void unlist(GameObject go) { objects.Remove(go); }

		internal static void replaceTransform(GameObject go, Transform t)
		{
			Transform old = go.m_Transform;
			t.m_GameObject = go;
			t.copyPose(old);
			t.parentInternal = old.parentInternal;
			if (old.parentInternal != null) old.parentInternal.children[old.parentInternal.children.IndexOf(old)] = t;
			foreach (Transform child in old.children) { child.parentInternal = t; t.children.Add(child); }
			go.components[go.components.IndexOf(old)] = t;
			go.m_Transform = t;
		}

		internal static void componentAdded(Component c)
		{
			if (!(c is Behaviour b)) return;
			behaviours.Add(b);
			if (loadingScene == null && c.gameObject.activeInHierarchy) awake(b);
		}

		static void awake(Behaviour b)
		{
			if (b.awoken || b.destroyed) return;
			b.awoken = true;
			send(b, "Awake");
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) send(b, "OnEnable");
		}

		/// <summary>Awakes what a scene build made, once the whole scene stands (inspector fields set).</summary>
		internal static void awakeAll()
		{
			foreach (Behaviour b in behaviours.ToArray())
				if (!b.destroyed && b.gameObject.activeInHierarchy) awake(b);
		}

		internal static void activationChanged(GameObject go, bool active)
		{
			List<GameObject> subtree = new List<GameObject>();
			collect(go, subtree);
			foreach (GameObject g in subtree)
			{
				if (active && !g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray())
				{
					if (!(c is Behaviour b) || b.destroyed) continue;
					if (active)
					{
						if (loadingScene != null) continue;
						if (!b.awoken) awake(b);
						else if (b.enabled) send(b, "OnEnable");
					}
					else if (b.awoken && b.enabled) send(b, "OnDisable");
				}
			}
		}

		static void collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.children.ToArray()) collect(child.gameObject, list);
		}

		internal static void destroyLater(Object obj)
		{
			if ((object)obj != null && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		internal static void destroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject go)
			{
				List<GameObject> subtree = new List<GameObject>();
				collect(go, subtree);
				foreach (GameObject g in subtree)
					foreach (Component c in g.components.ToArray())
						if (c is Behaviour b && b.awoken)
						{
							if (b.enabled && g.activeInHierarchy) send(b, "OnDisable");
							send(b, "OnDestroy");
						}
				if (go.transform.parentInternal != null) go.transform.parentInternal.children.Remove(go.transform);
				foreach (GameObject g in subtree)
				{
					g.destroyed = true;
					foreach (Component c in g.components) { c.destroyed = true; if (c is Behaviour b) behaviours.Remove(b); }
					objects.Remove(g);
				}
			}
			else if (obj is Component c)
			{
				// Destroying a Transform does nothing here; Unity refuses it too but logs an
				// error.
				if (c is Transform) return;
				if (c is Behaviour b && b.awoken)
				{
					if (b.enabled && b.gameObject.activeInHierarchy) send(b, "OnDisable");
					send(b, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				if (c is Behaviour bb) behaviours.Remove(bb);
			}
			else obj.destroyed = true;
		}

		internal static void unloadScene(SceneData scene)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.scene == scene && go.transform.parentInternal == null) destroyNow(go);
			scenes.Remove(scene);
			scene.loaded = false;
		}

		static MethodInfo method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
			methods[(type, name)] = m;
			return m;
		}

		/// <summary>Calls a script's message method by name, logging an exception as Unity does.</summary>
		internal static void send(Behaviour b, string name, object arg = null)
		{
			MethodInfo m = method(b.GetType(), name);
			if (m == null) return;
			try
			{
				m.Invoke(b, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				logException(e.InnerException);
			}
		}

		/// <summary>An exception thrown by a script: Unity logs it and goes on.</summary>
		internal static void logException(Exception e)
		{
			Player.exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void broadcast(string name, object arg)
		{
			foreach (Behaviour b in behaviours.ToArray())
				if (!b.destroyed && b.isActiveAndEnabled) send(b, name, arg);
		}

		internal static void frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.frameCount++;
			Input.beginFrame();
			inFrame = true;
			try
			{
				Action[] answers = nextFrame.ToArray();
				nextFrame.Clear();
				foreach (Action answer in answers) answer();
				Behaviour[] list = behaviours.ToArray();
				foreach (Behaviour b in list)
					if (!b.destroyed && b.awoken && !b.started && b.isActiveAndEnabled) { b.started = true; send(b, "Start"); }
				foreach (Behaviour b in list)
					if (!b.destroyed && b.started && b.isActiveAndEnabled) send(b, "Update");
				foreach (Behaviour b in list)
					if (!b.destroyed && b.started && b.isActiveAndEnabled) send(b, "LateUpdate");
				// OnGUI runs once per frame with a Repaint event only, while Unity also calls it
				// with Layout and input events, often several times a frame.
				Event.current = new Event { type = EventType.Repaint };
				foreach (Behaviour b in list)
					if (!b.destroyed && b.started && b.isActiveAndEnabled) send(b, "OnGUI");
				GUILayout.endPass();
			}
			finally
			{
				inFrame = false;
			}
			foreach (Object o in pendingDestroy.ToArray()) destroyNow(o);
			pendingDestroy.Clear();
			SceneManager.loadPending();
		}

		internal static Object instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return cloneAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			SceneData saved = loadingScene;
			loadingScene = loadingScene ?? activeScene ?? newScene("");
			GameObject copy;
			try
			{
				copy = cloneHierarchy(source, map);
			}
			finally
			{
				loadingScene = saved;
			}
			copy.name = source.name + "(Clone)";
			foreach (Object o in map.Values)
				if (o is Component c && !(c is Transform)) remap(c, map);
			if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (loadingScene == null && copy.activeInHierarchy)
				foreach (Object o in map.Values)
					if (o is Behaviour b) awake(b);
			return original is GameObject ? copy : map[original];
		}

		static Object cloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			// Every field is copied as it stands, so arrays and other references are shared with
			// the original; Unity copies the asset's serialized data instead.
			foreach (FieldInfo f in allFields(original.GetType(), typeof(object))) f.SetValue(copy, f.GetValue(original));
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject cloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go.setActiveQuietly(source.activeSelf);
			go.layer = source.layer;
			go.tag = source.tag;
			go.transform.copyPose(source.transform);
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = c.cloneFor(go);
				go.components.Add(copy);
				if (copy is Behaviour b) behaviours.Add(b);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = cloneHierarchy(child.gameObject, map);
				childCopy.transform.parentInternal = go.transform;
				go.transform.children.Add(childCopy.transform);
			}
			return go;
		}

		static IEnumerable<FieldInfo> allFields(Type type, Type stop)
		{
			for (Type t = type; t != null && t != stop && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		/// <summary>Points a copied component's references into the copied hierarchy, as Instantiate does.</summary>
		static void remap(Component c, Dictionary<Object, Object> map)
		{
			// Only fields typed as an Object or an array of Objects are pointed into the copy;
			// Unity also remaps references held in serialized lists and nested serializable
			// classes.
			foreach (FieldInfo f in allFields(c.GetType(), typeof(Component)))
			{
				if (typeof(Object).IsAssignableFrom(f.FieldType))
				{
					if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
				}
				else if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()) && f.GetValue(c) is Array array)
				{
					Array copy = (Array)array.Clone();
					for (int i = 0; i < copy.Length; i++)
						if (copy.GetValue(i) is Object o && map.TryGetValue(o, out Object mapped)) copy.SetValue(mapped, i);
					f.SetValue(c, copy);
				}
			}
		}
	}
}
