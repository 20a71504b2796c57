// Stands in for Unity's physics, plainly: Physics.Raycast against terrain, mesh and box colliders,
// Rigidbody integrated each fixed step (gravity, forces at points, drag), and OnTriggerEnter /
// OnCollisionEnter when colliders start to overlap by their bounds. There is no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static partial class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2); // all but "Ignore Raycast"
		internal static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>The nearest non-trigger collider on a layer of layerMask within maxDistance.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit { distance = maxDistance };
			Vector3 d = direction.normalized;
			bool any = false;
			foreach (Collider c in Colliders())
				if (c.Live && !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(origin, d, ref hitInfo))
				{
					hitInfo.collider = c;
					any = true;
				}
			return any;
		}

		// The scene's colliders (active or not: callers test that), listed again each frame, when
		// components come or go and after a reset, so a raycast need not look through every component.
		static List<Collider> listed = new List<Collider>();
		static (int, int, float, Component) listedAt;

		static List<Collider> Colliders()
		{
			var now = (Time.frameCount, Engine.components.Count, Time.time, Engine.components.FirstOrDefault());
			if (listedAt != now)
			{
				listed = new List<Collider>();
				foreach (Component x in Engine.components)
					if (x is Collider c && !c.destroyed && !c.gameObject.asset)
						listed.Add(c);
				listedAt = now;
			}
			return listed;
		}

		/// <summary>Called by the engine after each FixedUpdate pass: moves the bodies, then reports new contacts.</summary>
		internal static void Simulate(float dt)
		{
			foreach (Component x in Engine.components)
				if (x is Rigidbody b && !b.destroyed && b.gameObject.Live)
					b.Step(dt);
			Contacts();
		}

		// Pairs of box/sphere colliders (one of them on a body) whose world bounds overlap, and
		// moving bodies whose bounds dip below a terrain; only pairs new since the last step report.
		static void Contacts()
		{
			var now = new HashSet<(Collider, Collider)>();
			var cs = new List<(Collider c, Rigidbody r, Vector3 min, Vector3 max)>();
			foreach (Collider c in Colliders())
				if (c.Live && c.Bounds(out Vector3 lo, out Vector3 hi))
					cs.Add((c, c.attachedRigidbody, lo, hi));
			var ground = Colliders().OfType<TerrainCollider>().Where(t => t.Live && t.Data != null).ToList();
			for (int i = 0; i < cs.Count; i++)
			{
				var a = cs[i];
				for (int j = i + 1; j < cs.Count; j++)
				{
					var b = cs[j];
					if (a.r == b.r) continue;
					Vector3 lo = Max(a.min, b.min), hi = Min(a.max, b.max);
					if (lo.x <= hi.x && lo.y <= hi.y && lo.z <= hi.z)
						Enter(now, a.c, b.c, (lo + hi) * 0.5f);
				}
				if (a.c.isTrigger) continue;
				foreach (TerrainCollider t in ground)
				{
					Vector3 p = t.transform.position, s = t.Data.size, m = (a.min + a.max) * 0.5f;
					float u = (m.x - p.x) / s.x, v = (m.z - p.z) / s.z;
					float h = p.y + t.Data.GetInterpolatedHeight(u, v);
					if (u >= 0 && u <= 1 && v >= 0 && v <= 1 && a.min.y < h)
						Enter(now, a.c, t, new Vector3(m.x, h, m.z));
				}
			}
			touching = now;
		}

		static void Enter(HashSet<(Collider, Collider)> now, Collider a, Collider b, Vector3 point)
		{
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			bool trigger = a.isTrigger || b.isTrigger;
			// As in Unity: a trigger needs a body on either side, a collision a moving body.
			if (trigger ? ra == null && rb == null : !Moving(ra) && !Moving(rb)) return;
			now.Add((a, b));
			if (touching.Contains((a, b))) return;
			if (trigger)
			{
				Send(a, "OnTriggerEnter", b);
				Send(b, "OnTriggerEnter", a);
				return;
			}
			Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
			Send(a, "OnCollisionEnter", new Collision { collider = b, relativeVelocity = vb - va, contacts = new[] { new ContactPoint { point = point } } });
			Send(b, "OnCollisionEnter", new Collision { collider = a, relativeVelocity = va - vb, contacts = new[] { new ContactPoint { point = point } } });
		}

		static bool Moving(Rigidbody r)
		{
			return r != null && !r.isKinematic;
		}

		// To the collider's object and, when it is another one, to its body's object.
		static void Send(Collider c, string message, object arg)
		{
			c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody r = c.attachedRigidbody;
			if (r != null && r.gameObject != c.gameObject)
				r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Clips the line o + d*t, t in [t0, t1], to a box; axis is the entry face's axis (-1: starts inside).</summary>
		internal static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, ref float t0, ref float t1, out int axis)
		{
			axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float oi = C(o, i), di = C(d, i), lo = C(min, i), hi = C(max, i);
				if (Math.Abs(di) < 1e-12f)
				{
					if (oi < lo || oi > hi) return false;
					continue;
				}
				float a = (lo - oi) / di, b = (hi - oi) / di;
				if (a > b) (a, b) = (b, a);
				if (a > t0) { t0 = a; axis = i; }
				if (b < t1) t1 = b;
			}
			return t0 <= t1;
		}

		internal static float C(Vector3 v, int i)
		{
			return i == 0 ? v.x : i == 1 ? v.y : v.z;
		}

		internal static Vector3 Min(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		}

		internal static Vector3 Max(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
		}
	}

	public partial struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Vector2 textureCoord;
	}

	public partial struct ContactPoint
	{
		public Vector3 point;
	}

	public partial class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;

		/// <summary>The other body's object, or the other collider's when it has no body.</summary>
		public GameObject gameObject
		{
			get
			{
				Rigidbody r = collider.attachedRigidbody;
				return r != null ? r.gameObject : collider.gameObject;
			}
		}
	}

	public partial class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic;
		Vector3 force, torque;

		Vector3 WorldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			this.force += force;
			torque += Vector3.Cross(position - WorldCenterOfMass, force);
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - WorldCenterOfMass);
		}

		/// <summary>Bodies here never fall asleep (nothing rests on contacts), so they are always awake.</summary>
		public void WakeUp()
		{
		}

		// Semi-implicit Euler about the centre of mass; the inertia is a solid box the size of the
		// body's first box collider (a unit cube without one). Spin is capped at 7 rad/s, as Unity's default.
		internal void Step(float dt)
		{
			Vector3 f = force, tq = torque;
			force = torque = Vector3.zero;
			if (isKinematic) return;
			Transform tr = transform;
			Quaternion q = tr.rotation;
			Vector3 com = WorldCenterOfMass;
			velocity += (f / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
			velocity *= Mathf.Clamp01(1 - drag * dt);
			Vector3 s = Vector3.one;
			BoxCollider box = GetComponentInChildren<BoxCollider>();
			if (box != null)
			{
				Transform bt = box.transform;
				Vector3 c = bt.TransformPoint(box.center);
				s = new Vector3((bt.TransformPoint(box.center + Vector3.right * box.size.x) - c).magnitude,
					(bt.TransformPoint(box.center + Vector3.up * box.size.y) - c).magnitude,
					(bt.TransformPoint(box.center + Vector3.forward * box.size.z) - c).magnitude);
				s = Physics.Max(s, Vector3.one * 0.1f);
			}
			Vector3 inertia = mass / 12 * new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y);
			Vector3 l = Quaternion.Inverse(q) * tq;
			angularVelocity += q * new Vector3(l.x / inertia.x, l.y / inertia.y, l.z / inertia.z) * dt;
			angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
			if (angularVelocity.magnitude > 7) angularVelocity = angularVelocity.normalized * 7;
			float w = angularVelocity.magnitude;
			if (w > 0)
			{
				q = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * q;
				float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
				q = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
			}
			com += velocity * dt;
			tr.rotation = q;
			tr.position = com - q * centerOfMass;
		}
	}

	public partial class Collider : Component
	{
		public bool enabled = true, isTrigger;

		internal bool Live { get { return enabled && gameObject.activeInHierarchy; } }

		/// <summary>The Rigidbody on this object or the nearest one above it.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		/// <summary>True (and hit filled in) when the ray meets this collider nearer than hit.distance.</summary>
		internal virtual bool Raycast(Vector3 o, Vector3 d, ref RaycastHit hit)
		{
			return false;
		}

		/// <summary>World bounds of a box or sphere; other colliders take no part in contacts.</summary>
		internal virtual bool Bounds(out Vector3 min, out Vector3 max)
		{
			min = max = Vector3.zero;
			return false;
		}

		protected static bool Hit(ref RaycastHit hit, Vector3 o, Vector3 d, float distance, Vector3 normal, Vector2 uv)
		{
			hit.point = o + d * distance;
			hit.distance = distance;
			hit.normal = normal.normalized;
			hit.textureCoord = uv;
			return true;
		}
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;

		// An oriented box: the ray is taken into local space, where the box is axis aligned. A ray
		// starting inside does not hit, as in Unity.
		internal override bool Raycast(Vector3 o, Vector3 d, ref RaycastHit hit)
		{
			float len = Math.Min(hit.distance, 1e5f), t0 = 0, t1 = 1;
			Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformPoint(o + d * len) - lo;
			if (!Physics.Slab(lo, ld, center - size * 0.5f, center + size * 0.5f, ref t0, ref t1, out int axis) || axis < 0)
				return false;
			Vector3 n = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
			return Hit(ref hit, o, d, t0 * len, transform.TransformDirection(Physics.C(ld, axis) > 0 ? -n : n), Vector2.zero);
		}

		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			min = Vector3.one * float.MaxValue;
			max = -min;
			Vector3 e = size * 0.5f;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
				min = Physics.Min(min, p);
				max = Physics.Max(max, p);
			}
			return true;
		}
	}

	public partial class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 r = Vector3.one * (transform.TransformPoint(center + Vector3.right * radius) - c).magnitude;
			min = c - r;
			max = c + r;
			return true;
		}
	}

	public partial class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		// The mesh's triangles bucketed on a grid over its local x-z extent, so a short ray tests few.
		Mesh gridMesh;
		Vector3[] verts;
		int[] tris;
		Vector2[] uvs;
		Vector3 gridMin, gridMax;
		int n;
		List<int>[] cells;

		void Build()
		{
			gridMesh = sharedMesh;
			verts = sharedMesh.vertices;
			tris = sharedMesh.triangles;
			uvs = sharedMesh.uv;
			gridMin = Vector3.one * float.MaxValue;
			gridMax = -gridMin;
			foreach (Vector3 v in verts)
			{
				gridMin = Physics.Min(gridMin, v);
				gridMax = Physics.Max(gridMax, v);
			}
			n = Math.Clamp((int)Math.Sqrt(tris.Length / 6) + 1, 1, 128);
			cells = new List<int>[n * n];
			for (int t = 0; t < tris.Length; t += 3)
			{
				Vector3 a = verts[tris[t]], b = verts[tris[t + 1]], c = verts[tris[t + 2]];
				Vector3 lo = Physics.Min(a, Physics.Min(b, c)), hi = Physics.Max(a, Physics.Max(b, c));
				for (int x = Cell(lo.x, 0); x <= Cell(hi.x, 0); x++)
					for (int z = Cell(lo.z, 2); z <= Cell(hi.z, 2); z++)
						(cells[z * n + x] ??= new List<int>()).Add(t);
			}
		}

		int Cell(float v, int axis)
		{
			float lo = Physics.C(gridMin, axis), hi = Physics.C(gridMax, axis);
			return Math.Clamp((int)((v - lo) / (hi - lo + 1e-3f) * n), 0, n - 1);
		}

		// Both faces of each triangle hit; the normal faces the ray; textureCoord comes from the mesh uv.
		internal override bool Raycast(Vector3 o, Vector3 d, ref RaycastHit hit)
		{
			if (sharedMesh == null) return false;
			if (gridMesh != sharedMesh || verts != sharedMesh.vertices || tris != sharedMesh.triangles) Build();
			float len = Math.Min(hit.distance, 1e5f), t0 = 0, t1 = 1;
			Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformPoint(o + d * len) - lo;
			if (verts.Length == 0 || !Physics.Slab(lo, ld, gridMin, gridMax, ref t0, ref t1, out _)) return false;
			Vector3 p0 = lo + ld * t0, p1 = lo + ld * t1;
			float best = 2, bu = 0, bv = 0;
			int bt = -1;
			for (int x = Cell(Math.Min(p0.x, p1.x), 0); x <= Cell(Math.Max(p0.x, p1.x), 0); x++)
				for (int z = Cell(Math.Min(p0.z, p1.z), 2); z <= Cell(Math.Max(p0.z, p1.z), 2); z++)
					if (cells[z * n + x] != null)
						foreach (int t in cells[z * n + x])
						{
							Vector3 a = verts[tris[t]], e1 = verts[tris[t + 1]] - a, e2 = verts[tris[t + 2]] - a;
							Vector3 p = Vector3.Cross(ld, e2);
							float det = Vector3.Dot(e1, p);
							if (Math.Abs(det) < 1e-12f) continue;
							Vector3 s = lo - a, q = Vector3.Cross(s, e1);
							float u = Vector3.Dot(s, p) / det, v = Vector3.Dot(ld, q) / det, tt = Vector3.Dot(e2, q) / det;
							if (u < 0 || v < 0 || u + v > 1 || tt < 0 || tt > 1 || tt >= best) continue;
							best = tt;
							bt = t;
							bu = u;
							bv = v;
						}
			if (bt < 0) return false;
			Vector3 wa = transform.TransformPoint(verts[tris[bt]]);
			Vector3 normal = Vector3.Cross(transform.TransformPoint(verts[tris[bt + 1]]) - wa, transform.TransformPoint(verts[tris[bt + 2]]) - wa);
			if (Vector3.Dot(normal, d) > 0) normal = -normal;
			Vector2 uv = uvs != null && uvs.Length == verts.Length
				? uvs[tris[bt]] * (1 - bu - bv) + uvs[tris[bt + 1]] * bu + uvs[tris[bt + 2]] * bv
				: Vector2.zero;
			return Hit(ref hit, o, d, best * len, normal, uv);
		}
	}

	public partial class TerrainCollider : Collider
	{
		public TerrainData terrainData;

		/// <summary>Its own terrainData, else that of the Terrain beside it.</summary>
		internal TerrainData Data
		{
			get
			{
				if (terrainData != null) return terrainData;
				Terrain t = GetComponent<Terrain>();
				return t != null ? t.terrainData : null;
			}
		}

		// Marches the ray through the terrain's box in half-cell steps and bisects the step where it
		// passes from above the surface to below it. textureCoord is the normalized terrain position.
		internal override bool Raycast(Vector3 o, Vector3 d, ref RaycastHit hit)
		{
			TerrainData td = Data;
			if (td == null) return false;
			Vector3 p = transform.position, s = td.size;
			float a = 0, end = hit.distance;
			if (!Physics.Slab(o, d, p - Vector3.up, p + s, ref a, ref end, out _)) return false;
			Func<float, Vector2> uv = t => new Vector2((o.x + d.x * t - p.x) / s.x, (o.z + d.z * t - p.z) / s.z);
			Func<float, float> above = t => o.y + d.y * t - p.y - td.GetInterpolatedHeight(uv(t).x, uv(t).y);
			float step = Math.Min(s.x, s.z) / (td.heightmapResolution - 1) * 0.5f, fa = above(a);
			while (a < end)
			{
				float b = Math.Min(a + step, end), fb = above(b);
				if (fa >= 0 && fb < 0)
				{
					for (int i = 0; i < 20; i++)
					{
						float m = (a + b) / 2;
						if (above(m) >= 0) a = m;
						else b = m;
					}
					return Hit(ref hit, o, d, b, td.GetInterpolatedNormal(uv(b).x, uv(b).y), uv(b));
				}
				a = b;
				fa = fb;
			}
			return false;
		}
	}
}
