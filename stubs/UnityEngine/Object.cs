// Stand-in for Unity's object model: Object (destroyed objects compare equal to null), Component, Behaviour,
// MonoBehaviour, GameObject (active state, lookup by name and tag, components, Instantiate as a deep copy).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum PrimitiveType { Sphere }

	public class Object
	{
		string m_Name = "";
		internal bool destroyed;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public HideFlags hideFlags { get; set; }

		static bool alive(Object o) { return (object)o != null && !o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			if (!alive(x) && !alive(y)) return true;
			return ReferenceEquals(x, y) && alive(x);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return alive(exists); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.destroyLater(obj); }
		public static void DestroyObject(Object obj) { Engine.destroyLater(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.scene = Engine.dontDestroyScene;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.liveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		public static Object Instantiate(Object original) { return Engine.instantiate(original, null, false, null, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.instantiate(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.instantiate(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.instantiate(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.instantiate(original, null, false, position, rotation); }
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		/// <summary>Makes the copy that Instantiate puts on a cloned object.</summary>
		internal virtual Component cloneFor(GameObject owner)
		{
			Component c = (Component)MemberwiseClone();
			c.m_GameObject = owner;
			c.destroyed = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		internal bool awoken;
		internal bool started;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (awoken && gameObject.activeInHierarchy) Engine.send(this, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && gameObject.activeInHierarchy; } }

		internal override Component cloneFor(GameObject owner)
		{
			Behaviour b = (Behaviour)base.cloneFor(owner);
			b.awoken = false;
			b.started = false;
			return b;
		}
	}

	public class MonoBehaviour : Behaviour { }

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform m_Transform;
		internal SceneData scene;
		bool m_Active = true;
		string m_Tag = "Untagged";
		internal int order;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			this.components.Add(m_Transform);
			Engine.register(this);
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined in the project.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public bool activeSelf { get { return m_Active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.parentInternal)
					if (!t.gameObject.m_Active) return false;
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = activeInHierarchy;
			m_Active = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.activationChanged(this, now);
		}

		internal void setActiveQuietly(bool value) { m_Active = value; }

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (!(m_Transform is RectTransform)) Engine.replaceTransform(this, new RectTransform());
				return m_Transform;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			components.Add(c);
			Engine.componentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (!c.destroyed && c is T t) return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (!c.destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.children.ToArray()) collect(child.gameObject, includeInactive, list);
		}

		/// <summary>
		/// Inactive objects are searched too, whereas Unity's GetComponentInParent without
		/// includeInactive only looks on active objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.parentInternal)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb) Engine.send(mb, methodName, value);
		}

		/// <summary>
		/// options only travels down the tree, so a missing receiver passes silently, while Unity
		/// logs an error for RequireReceiver when nothing takes the message.
		/// </summary>
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			SendMessage(methodName, parameter);
			foreach (Transform child in m_Transform.children.ToArray()) child.gameObject.BroadcastMessage(methodName, parameter, options);
		}

		/// <summary>The first active object with this name, or at this path from a root ("a/b").</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in Engine.liveObjects())
			{
				if (go.name != path[path.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = path.Length - 2; i >= 0 && match; i--)
				{
					t = t.parentInternal;
					match = t != null && t.gameObject.name == path[i];
				}
				if (match && (!name.StartsWith("/") || t.parentInternal == null)) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Engine.liveObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// The mesh is always the placeholder cube, where Unity gives a Sphere primitive a sphere
		/// mesh; the collider keeps Unity's default radius of 0.5.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().mesh = Mesh.cube();
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			go.AddComponent<SphereCollider>();
			return go;
		}
	}
}
