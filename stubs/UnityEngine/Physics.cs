// A stand-in for the Unity engine, written from what the scripts call, not the engine:
// simple physics, with raycasts on the colliders' mesh triangles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		[NonSerialized] Vector3[] world;
		[NonSerialized] Bounds box;
		[NonSerialized] int stamp = -1, meshVersion;
		[NonSerialized] Mesh cached;
		[NonSerialized] internal List<long> cells = new List<long> ();
		[NonSerialized] internal int query;

		public Collider ()
		{
			Physics.colliders.Add (this);
			Physics.fresh.Add (this);
		}

		internal virtual Mesh shape { get { return null; } }

		internal bool active { get { return enabled && shape != null && gameObject.inScene; } }

		// The nearest Rigidbody up its parents.
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.rigidbody != null)
						return t.rigidbody;
				return null;
			}
		}

		// The collider mesh's vertices in world space, refreshed when it or the mesh moved.
		void Refresh ()
		{
			Mesh mesh = shape;
			int now = transform.Stamp;
			if (now != stamp || mesh != cached || mesh.version != meshVersion)
			{
				world = mesh.vertices;
				for (int i = 0; i < world.Length; i++)
					world[i] = transform.TransformPoint (world[i]);
				box = Bounds.Of (world);
				stamp = now;
				cached = mesh;
				meshVersion = mesh.version;
			}
		}

		internal Bounds bounds { get { Refresh (); return box; } }

		// Only front faces are hit, as with Unity's mesh colliders.
		internal bool Raycast (Ray ray, float distance, ref RaycastHit hit)
		{
			Refresh ();
			float enter = box.Enter (ray);
			if (enter < 0 || enter > distance)
				return false;
			Vector3[] v = world;
			int[] tri = shape.triangles;
			Vector3 end = ray.origin + ray.direction * distance;
			float x0 = Math.Min (ray.origin.x, end.x), x1 = Math.Max (ray.origin.x, end.x), z0 = Math.Min (ray.origin.z, end.z), z1 = Math.Max (ray.origin.z, end.z);
			bool found = false;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = v[tri[i]], b = v[tri[i + 1]], c = v[tri[i + 2]];
				if (a.x < x0 && b.x < x0 && c.x < x0 || a.x > x1 && b.x > x1 && c.x > x1 || a.z < z0 && b.z < z0 && c.z < z0 || a.z > z1 && b.z > z1 && c.z > z1)
					continue;
				Vector3 e1 = b - a, e2 = c - a;
				Vector3 n = Vector3.Cross (e1, e2);
				if (Vector3.Dot (n, ray.direction) >= 0)
					continue;
				Vector3 p = Vector3.Cross (ray.direction, e2);
				float det = Vector3.Dot (e1, p);
				Vector3 s = ray.origin - a;
				float u = Vector3.Dot (s, p) / det;
				if (u < 0 || u > 1)
					continue;
				Vector3 q = Vector3.Cross (s, e1);
				float w = Vector3.Dot (ray.direction, q) / det, t = Vector3.Dot (e2, q) / det;
				if (w < 0 || u + w > 1 || t < 0 || t > distance)
					continue;
				distance = t;
				hit = new RaycastHit { point = ray.origin + ray.direction * t, normal = n.normalized, distance = t, collider = this };
				found = true;
			}
			return found;
		}
	}

	public class MeshCollider : Collider
	{
		Mesh mesh;
		/// <summary>
		/// convex is stored but never read: raycasts and bounds still use the mesh's own triangles,
		/// unlike Unity, where a convex MeshCollider is hit on its convex hull.
		/// </summary>
		public bool convex;

		public Mesh sharedMesh
		{
			get { return mesh; }
			set { mesh = value; Physics.fresh.Add (this); }
		}

		internal override Mesh shape { get { return mesh; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic;
		[NonSerialized] Vector3 pushed, turned;
		[NonSerialized] internal Collider restingOn;

		public Rigidbody () { Physics.bodies.Add (this); }

		// The change, force × Δt ÷ mass, is applied in the next physics step.
		public void AddForce (Vector3 force) { pushed += force * Time.deltaTime / mass; }
		/// <summary>
		/// Torque is divided by mass here, unlike Unity, which turns it into angular acceleration
		/// through the body's inertia tensor; both changes use Time.deltaTime, where Unity's
		/// default force mode uses Time.fixedDeltaTime.
		/// </summary>
		public void AddTorque (Vector3 torque) { turned += torque * Time.deltaTime / mass; }

		internal void Apply ()
		{
			velocity += pushed;
			angularVelocity += turned;
			pushed = turned = Vector3.zero;
		}
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
	}

	public static class Physics
	{
		internal static readonly List<Collider> colliders = new List<Collider> ();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody> ();
		internal static readonly HashSet<Collider> fresh = new HashSet<Collider> ();
		internal static readonly HashSet<Transform> moved = new HashSet<Transform> ();
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>> ();
		static HashSet<Tuple<Rigidbody, Rigidbody>> overlapping = new HashSet<Tuple<Rigidbody, Rigidbody>> ();

		// A grid of 50-unit cells on x and z finds the colliders near a ray, so that a full world
		// stays quick; colliders wider than 20 × 20 cells are always tested.
		const float Cell = 50f;
		static readonly Dictionary<long, List<Collider>> grid = new Dictionary<long, List<Collider>> ();
		static readonly List<Collider> wide = new List<Collider> ();
		static int queries;

		internal static void Clear ()
		{
			colliders.Clear ();
			wide.Clear ();
			grid.Clear ();
			bodies.Clear ();
			fresh.Clear ();
			moved.Clear ();
			touching.Clear ();
			overlapping.Clear ();
		}

		static void Sync ()
		{
			foreach (Transform t in moved)
				fresh.UnionWith (t.GetComponentsInChildren<Collider> ());
			moved.Clear ();
			foreach (Collider c in fresh)
			{
				foreach (long key in c.cells)
					(key == long.MinValue ? wide : grid[key]).Remove (c);
				c.cells.Clear ();
				if (c.shape == null)
					continue;
				Bounds b = c.bounds;
				int x0 = Index (b.min.x), x1 = Index (b.max.x), z0 = Index (b.min.z), z1 = Index (b.max.z);
				if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > 400)
				{
					wide.Add (c);
					c.cells.Add (long.MinValue);
					continue;
				}
				for (int x = x0; x <= x1; x++)
					for (int z = z0; z <= z1; z++)
					{
						long key = (long)x << 32 | (uint)z;
						List<Collider> list;
						if (!grid.TryGetValue (key, out list))
							grid[key] = list = new List<Collider> ();
						list.Add (c);
						c.cells.Add (key);
					}
			}
			fresh.Clear ();
		}

		static int Index (float v) { return (int)Math.Floor (Math.Max (-1e8f, Math.Min (1e8f, v)) / Cell); }

		// The colliders whose cells the box covers on x and z, each once.
		static IEnumerable<Collider> Near (Bounds b)
		{
			Sync ();
			int x0 = Index (b.min.x), x1 = Index (b.max.x), z0 = Index (b.min.z), z1 = Index (b.max.z);
			if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > 400)
				return colliders.Where (c => c.cells.Count > 0);
			int id = ++queries;
			var near = new List<Collider> (wide);
			List<Collider> list;
			for (int x = x0; x <= x1; x++)
				for (int z = z0; z <= z1; z++)
					if (grid.TryGetValue ((long)x << 32 | (uint)z, out list))
						foreach (Collider c in list)
							if (c.query != id)
							{
								c.query = id;
								near.Add (c);
							}
			return near;
		}

		/// <summary>
		/// A layerMask of -1 takes every layer, Ignore Raycast too, unlike Unity, whose default,
		/// Physics.DefaultRaycastLayers, leaves that layer out.
		/// </summary>
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance, int layerMask = -1)
		{
			return Cast (ray, out hitInfo, distance, c => (layerMask & 1 << c.gameObject.layer) != 0);
		}

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast (new Ray (origin, direction), out hitInfo, distance, layerMask);
		}

		// The nearest hit within the distance on the enabled colliders of live objects.
		static bool Cast (Ray ray, out RaycastHit hit, float distance, Func<Collider, bool> accept)
		{
			hit = new RaycastHit ();
			bool found = false;
			Vector3 end = ray.origin + ray.direction * Math.Min (distance, 1e7f);
			foreach (Collider c in Near (Bounds.Of (new[] { ray.origin, end })))
				if (c.active && accept (c) && c.Raycast (ray, distance, ref hit))
				{
					distance = hit.distance;
					found = true;
				}
			return found;
		}

		static Bounds? BodyBounds (Rigidbody body)
		{
			Collider[] own = body.GetComponentsInChildren<Collider> ().Where (c => c.active && !c.isTrigger && c.attachedRigidbody == body).ToArray ();
			if (own.Length == 0)
				return null;
			return Bounds.Of (own.SelectMany (c => new[] { c.bounds.min, c.bounds.max }).ToArray ());
		}

		// Each body gets gravity, its drag and its velocities, then rests on the collider under it;
		// then collisions and triggers are told.
		internal static void Step (float dt)
		{
			// Unlike Unity, this runs once per frame with the frame's time rather than at
			// Time.fixedDeltaTime, bodies are only lifted by a downward ray and never pushed apart
			// sideways, and only OnCollisionEnter is sent, with a Collision holding nothing but
			// relativeVelocity.
			foreach (Rigidbody body in bodies.Where (b => b.gameObject.inScene && !b.isKinematic).ToList ())
			{
				body.Apply ();
				if (body.useGravity)
					body.velocity += Vector3.down * 9.81f * dt;
				body.velocity *= Mathf.Max (0, 1 - body.drag * dt);
				body.angularVelocity *= Mathf.Max (0, 1 - body.angularDrag * dt);
				Bounds? before = BodyBounds (body);
				body.transform.position += body.velocity * dt;
				if (body.angularVelocity != Vector3.zero)
					body.transform.RotateAround (body.transform.position, body.angularVelocity, body.angularVelocity.magnitude * dt * Mathf.Rad2Deg);
				Bounds? after = BodyBounds (body);
				if (after == null)
					continue;
				Vector3 origin = before.Value.center.y > after.Value.center.y ? before.Value.center : after.Value.center;
				RaycastHit hit;
				if (Cast (new Ray (origin, Vector3.down), out hit, origin.y - after.Value.min.y + 0.01f, c => !c.isTrigger && c.attachedRigidbody != body))
				{
					body.transform.position += Vector3.up * (hit.point.y - after.Value.min.y);
					Rigidbody other = hit.collider.attachedRigidbody;
					Vector3 relative = body.velocity - (other != null ? other.velocity : Vector3.zero);
					if (body.velocity.y < 0)
						body.velocity = new Vector3 (body.velocity.x, 0, body.velocity.z);
					if (body.restingOn != hit.collider)
					{
						Scene.Send (body.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = relative });
						Scene.Send (hit.collider.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = -relative });
					}
					body.restingOn = hit.collider;
				}
				else
					body.restingOn = null;
			}

			var live = bodies.Where (b => b.gameObject.inScene).Select (b => Tuple.Create (b, BodyBounds (b))).Where (b => b.Item2 != null).ToList ();
			var nowOverlapping = new HashSet<Tuple<Rigidbody, Rigidbody>> ();
			for (int i = 0; i < live.Count; i++)
				for (int k = i + 1; k < live.Count; k++)
					if (live[i].Item2.Value.Intersects (live[k].Item2.Value))
					{
						Rigidbody a = live[i].Item1, b = live[k].Item1;
						nowOverlapping.Add (Tuple.Create (a, b));
						if (!overlapping.Contains (Tuple.Create (a, b)))
						{
							Scene.Send (a.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = a.velocity - b.velocity });
							Scene.Send (b.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = b.velocity - a.velocity });
						}
					}
			overlapping = nowOverlapping;

			var nowTouching = new HashSet<Tuple<Collider, Collider>> ();
			// Triggers get OnTriggerStay and OnTriggerExit but never OnTriggerEnter, unlike Unity,
			// and overlap is judged on world bounding boxes rather than on the colliders' shapes.
			foreach (Collider trigger in colliders.Where (c => c.isTrigger && c.active).ToList ())
			{
				Rigidbody body = trigger.attachedRigidbody;
				foreach (Collider other in Near (trigger.bounds))
					if (other != trigger && other.active && trigger.bounds.Intersects (other.bounds))
					{
						Rigidbody otherBody = other.attachedRigidbody;
						if ((body != null || otherBody != null) && body != otherBody)
							nowTouching.Add (Tuple.Create (trigger, other));
					}
			}
			foreach (var pair in nowTouching)
			{
				Scene.Send (pair.Item1.gameObject, "OnTriggerStay", pair.Item2);
				Scene.Send (pair.Item2.gameObject, "OnTriggerStay", pair.Item1);
			}
			foreach (var pair in touching.Where (p => !nowTouching.Contains (p)))
			{
				Scene.Send (pair.Item1.gameObject, "OnTriggerExit", pair.Item2);
				Scene.Send (pair.Item2.gameObject, "OnTriggerExit", pair.Item1);
			}
			touching = nowTouching;
		}
	}
}
