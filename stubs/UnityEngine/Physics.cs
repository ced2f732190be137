// Stand-in for Unity's physics queries: raycasts, sphere and box casts and overlaps against the box and sphere
// colliders of active objects, with layer masks, triggers and hits sorted by distance where Unity sorts them.
// Casts with a volume are answered by casting a ray against the colliders grown by the cast's size. A ray misses a
// collider it starts inside, as in Unity; a cast with a volume reports such a collider at distance 0.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.position, Vector3.zero);
				foreach (Vector3 corner in corners()) b.Encapsulate(corner);
				return b;
			}
		}

		internal virtual IEnumerable<Vector3> corners() { yield return transform.position; }

		/// <summary>Distance along the ray to this collider grown by grow (world units), or -1.</summary>
		internal virtual float intersect(Ray ray, float grow, out Vector3 normal) { normal = Vector3.zero; return -1f; }

		internal virtual bool overlaps(Vector3 point, float radius) { return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override IEnumerable<Vector3> corners()
		{
			Vector3 e = size * 0.5f;
			for (int i = 0; i < 8; i++)
				yield return transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
		}

		Vector3 grownExtents(float grow)
		{
			Vector3 s = transform.lossyScale, e = size * 0.5f;
			return new Vector3(e.x + (s.x != 0f ? grow / Mathf.Abs(s.x) : 0f), e.y + (s.y != 0f ? grow / Mathf.Abs(s.y) : 0f), e.z + (s.z != 0f ? grow / Mathf.Abs(s.z) : 0f));
		}

		internal override float intersect(Ray ray, float grow, out Vector3 normal)
		{
			normal = Vector3.zero;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin) - center, d = toLocal.MultiplyVector(ray.direction);
			Vector3 e = grownExtents(grow);
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < -e[i] || o[i] > e[i]) return -1f;
					continue;
				}
				float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return -1f;
			}
			if (tmax < 0f) return -1f;
			if (tmin < 0f) return grow > 0f ? 0f : -1f;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			normal = transform.TransformDirection(n);
			return tmin;
		}

		internal override bool overlaps(Vector3 point, float radius)
		{
			Vector3 local = transform.InverseTransformPoint(point) - center, e = grownExtents(radius);
			return Mathf.Abs(local.x) <= e.x && Mathf.Abs(local.y) <= e.y && Mathf.Abs(local.z) <= e.z;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

		internal override IEnumerable<Vector3> corners()
		{
			Vector3 c = transform.TransformPoint(center);
			float r = worldRadius;
			yield return c - Vector3.one * r;
			yield return c + Vector3.one * r;
		}

		internal override float intersect(Ray ray, float grow, out Vector3 normal)
		{
			normal = Vector3.zero;
			Vector3 c = transform.TransformPoint(center);
			float r = worldRadius + grow;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
			if (q <= 0f) return grow > 0f ? 0f : -1f;
			float disc = b * b - q;
			if (disc < 0f || b > 0f) return -1f;
			float t = -b - Mathf.Sqrt(disc);
			normal = (ray.GetPoint(t) - c).normalized;
			return t;
		}

		internal override bool overlaps(Vector3 point, float radius)
		{
			return Vector3.Distance(point, transform.TransformPoint(center)) <= worldRadius + radius;
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point, m_Normal;
		internal float m_Distance;

		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		static List<Collider> colliders(int layerMask, QueryTriggerInteraction triggers)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore))
					list.Add(c);
			return list;
		}

		static List<RaycastHit> cast(Ray ray, float grow, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in colliders(layerMask, triggers))
			{
				float t = c.intersect(ray, grow, out Vector3 normal);
				if (t < 0f || t > maxDistance) continue;
				hits.Add(new RaycastHit { m_Collider = c, m_Distance = t, m_Point = ray.GetPoint(t), m_Normal = normal });
			}
			// Every query here returns hits nearest first, while Unity's RaycastAll, BoxCastAll
			// and the NonAlloc casts promise no order.
			hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
			return hits;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			List<RaycastHit> hits = cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction);
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return cast(ray, 0f, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal).ToArray();
		}

		static int fill(List<RaycastHit> hits, RaycastHit[] results)
		{
			int n = Mathf.Min(hits.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = hits[i];
			return n;
		}

		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			return fill(cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction), results);
		}

		public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			return fill(cast(ray, radius, maxDistance, layerMask, queryTriggerInteraction), results);
		}

		/// <summary>
		/// orientation is ignored, where Unity turns the box by it, and the box is cast as a ball
		/// of its smallest half-extent: halfExtents (1, 2, 3) grows colliders by 1.
		/// </summary>
		public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance)
		{
			float grow = Mathf.Min(halfExtents.x, Mathf.Min(halfExtents.y, halfExtents.z));
			return cast(new Ray(center, direction), grow, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal).ToArray();
		}

		/// <summary>
		/// orientation is ignored, and only the centre is tested against colliders grown by the
		/// smallest half-extent, so the corners of a long box catch nothing that Unity would
		/// report.
		/// </summary>
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
		{
			List<Collider> found = new List<Collider>();
			float grow = Mathf.Min(halfExtents.x, Mathf.Min(halfExtents.y, halfExtents.z));
			foreach (Collider c in colliders(DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal))
				if (c.overlaps(center, grow)) found.Add(c);
			return found.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in colliders(DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal))
				if (c.overlaps(position, radius)) found.Add(c);
			return found.ToArray();
		}
	}
}
