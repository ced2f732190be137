// Stand-in for Unity's rendering types. Nothing is drawn: materials keep their named properties, meshes their
// arrays and bounds, renderers their materials; particle systems and line renderers only keep their state.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
	}

	public sealed class Sprite : Object
	{
		public Rect rect = new Rect(0f, 0f, 100f, 100f);
	}

	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
		}

		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetColor(string name, Color value) { colors[name] = value; }
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];

		public Bounds bounds
		{
			get
			{
				if (m_Vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
				foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
				return b;
			}
		}

		public void Clear() { m_Vertices = new Vector3[0]; normals = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 face = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]);
				n[t[i]] += face; n[t[i + 1]] += face; n[t[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}

		/// <summary>A unit cube around the origin: the blank placeholder shape.</summary>
		internal static Mesh cube()
		{
			Vector3[] v = new Vector3[8];
			for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
			return new Mesh { name = "Cube", vertices = v };
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh mesh { get { return m_Mesh ?? (m_Mesh = Mesh.cube()); } set { m_Mesh = value; } }
		/// <summary>
		/// An unset sharedMesh gives, and then keeps, the placeholder cube here, where Unity
		/// returns null; mesh also hands back the shared mesh itself rather than Unity's per-filter
		/// copy.
		/// </summary>
		public Mesh sharedMesh { get { return mesh; } set { m_Mesh = value; } }
	}

	public class Renderer : Component
	{
		Material m_Material;
		bool instanced;

		public bool enabled = true;

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; instanced = false; } }

		/// <summary>The renderer's own copy of its material, made on first use as Unity does.</summary>
		public Material material
		{
			get
			{
				if (!instanced) { m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null); instanced = true; }
				return m_Material;
			}
			set { m_Material = value; instanced = true; }
		}

		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Bounds local = filter != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
				Bounds b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}

		/// <summary>True while the renderer is on and its centre is in front of the main camera and on the screen.</summary>
		public bool isVisible
		{
			get
			{
				Camera cam = Camera.main;
				if (!enabled || !gameObject.activeInHierarchy || cam == null) return false;
				Vector3 v = cam.WorldToViewportPoint(bounds.center);
				// Only the main camera and the centre of the bounds count here, while Unity
				// reports a renderer visible when any part of it is seen by any camera.
				return v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
			}
		}

		internal override Component cloneFor(GameObject owner)
		{
			Renderer r = (Renderer)base.cloneFor(owner);
			r.instanced = false;
			return r;
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];

		public float startWidth;
		public float endWidth;

		public int positionCount
		{
			get { return positions.Length; }
			set { System.Array.Resize(ref positions, value); }
		}

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public sealed class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
	}

	public sealed class RenderSettings : Object
	{
		public static Material skybox { get; set; }
		public static Color fogColor { get; set; }
	}
}
