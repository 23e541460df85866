// Stand-in for the Unity engine: plain physics on collider bounds. Bodies get gravity, forces and
// drag; spring joints pull, hinge joints carry; overlapping solids are pushed apart along the
// shortest way; touching pairs send the trigger and collision messages. Rotation is not simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126,
	}

	public enum RigidbodyInterpolation
	{
		None,
		Interpolate,
		Extrapolate,
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		// Moved by its script only: forces, gravity and joints don't move it.
		public bool isKinematic;
		/// <summary>
		/// No step here reads these flags, so no axis is frozen, unlike Unity, where they lock the
		/// matching position and rotation axes.
		/// </summary>
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		public Vector3 centerOfMass;
		public Vector3 inertiaTensor = Vector3.one;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		internal Vector3 mForce;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { mForce += force; }
		/// <summary>
		/// The position is ignored, so no torque results, unlike Unity, which also turns the body
		/// when the point is off its centre of mass.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) { mForce += force; }
		/// <summary>
		/// Returns the body's linear velocity for any point, unlike Unity, which adds the part due
		/// to angular velocity.
		/// </summary>
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity; }
	}

	public class Collider : Component
	{
		bool mEnabled = true;
		public bool isTrigger;

		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }

		// The shape in local space: the object's mesh, else a unit cube.
		internal virtual Bounds LocalBounds()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			return f != null && f.mesh != null ? f.mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
		}

		// A mesh whose faces look inward keeps bodies inside it.
		internal virtual bool Hollow { get { return false; } }

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds();
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(m.MultiplyPoint(min), Vector3.zero);
				for (int i = 1; i < 8; i++) {
					Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
					world.Encapsulate(new Bounds(m.MultiplyPoint(corner), Vector3.zero));
				}
				return world;
			}
		}

		internal Rigidbody attachedBody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody body = t.gameObject.rigidbody;
					if (body != null && !Host.mToDestroy.Contains(body)) return body;
				}
				return null;
			}
		}

		/// <summary>
		/// Tests the ray against the world box from bounds, not the collider's true shape as Unity
		/// does, so a sphere is hit at the corners of its box.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			Bounds b = bounds;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-9f) {
					if (o < b.min[i] || o > b.max[i]) return false;
					continue;
				}
				float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
			}
			float t = Hollow ? tMax : tMin;
			if (tMax < tMin || (Hollow ? tMin > 0 : tMin < 0) || t > distance) return false;
			hit.collider = this;
			hit.distance = t;
			hit.point = ray.GetPoint(t);
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		/// <summary>
		/// The sphere is handled as the cube around it in every test here, unlike Unity, which
		/// collides it as a true sphere.
		/// </summary>
		internal override Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one * radius * 2); }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		/// <summary>
		/// Only the mesh's box is used, unlike Unity, which collides against its triangles.
		/// </summary>
		internal override Bounds LocalBounds() { return sharedMesh.bounds; }

		internal override bool Hollow
		{
			get
			{
				Vector3[] v = sharedMesh.vertices;
				int[] t = sharedMesh.triangles;
				Vector3 normal = Vector3.Cross(v[t[1]] - v[t[0]], v[t[2]] - v[t[0]]);
				return Vector3.Dot(normal, v[t[0]] - sharedMesh.bounds.center) < 0;
			}
		}
	}

	public class Joint : Component
	{
		Rigidbody mConnectedBody;
		internal Vector3 mOffset;
		internal bool mBroken;

		/// <summary>
		/// Neither anchor nor axis is read by the solver, unlike Unity, where they set the joint's
		/// point and the hinge's turning axis.
		/// </summary>
		public Vector3 anchor;
		public Vector3 axis;
		public float breakForce = float.PositiveInfinity;

		public Rigidbody connectedBody
		{
			get { return mConnectedBody; }
			set
			{
				mConnectedBody = value;
				if (value != null) mOffset = value.position - transform.position;
			}
		}
	}

	public class SpringJoint : Joint
	{
		public float spring = 10;
		public float damper = 0.2f;
		/// <summary>
		/// minDistance is not read: the spring only pulls when the bodies are further apart than
		/// maxDistance, unlike Unity, which also pushes them back out to minDistance.
		/// </summary>
		public float minDistance;
		public float maxDistance;
	}

	/// <summary>
	/// Carries the connected body at the offset it had when connected, with no swing, unlike Unity,
	/// where it turns about the axis.
	/// </summary>
	public class HingeJoint : Joint
	{
	}

	/// <summary>
	/// Only the other collider is given; Unity's contact points and relative velocity are absent
	/// here.
	/// </summary>
	public class Collision
	{
		internal Collision(Collider other) { collider = other; }

		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (Collider c in PhysicsWorld.Colliders()) {
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out h, distance) && (!found || h.distance < hit.distance)) {
					hit = h;
					found = true;
				}
			}
			return found;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			foreach (Collider c in PhysicsWorld.Colliders()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				if (c.Hollow) {
					if (!PhysicsWorld.Inside(position, PhysicsWorld.Shrunk(b, radius))) return true;
					continue;
				}
				Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
				if ((closest - position).sqrMagnitude < radius * radius) return true;
			}
			return false;
		}
	}

	internal static class PhysicsWorld
	{
		const float Margin = 0.01f;
		const float Friction = 0.6f;
		const int Iterations = 8;
		const int SpringIterations = 40;

		class Group
		{
			public List<Rigidbody> mBodies = new List<Rigidbody>();
			public float mMass;
			public Vector3 mVelocity;
		}

		static HashSet<KeyValuePair<Collider, Collider>> mTouching = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static List<Collider> Colliders()
		{
			return Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().Where(c => c.enabled).ToList();
		}

		internal static bool Inside(Vector3 p, Bounds b)
		{
			return p.x > b.min.x && p.x < b.max.x && p.y > b.min.y && p.y < b.max.y && p.z > b.min.z && p.z < b.max.z;
		}

		// A shell's inside, less a border in x and y.
		internal static Bounds Shrunk(Bounds b, float border)
		{
			b.extents = new Vector3(b.extents.x - border, b.extents.y - border, float.MaxValue);
			return b;
		}

		// The joints between two simulated bodies.
		static T[] Joints<T>(Dictionary<Rigidbody, Group> groups) where T : Joint
		{
			return Object.FindObjectsOfType(typeof(T)).Cast<T>().Where(j => !j.mBroken && j.rigidbody != null && groups.ContainsKey(j.rigidbody)
				&& j.connectedBody != null && groups.ContainsKey(j.connectedBody)).ToArray();
		}

		internal static void Step(float dt)
		{
			Rigidbody[] bodies = Object.FindObjectsOfType(typeof(Rigidbody)).Cast<Rigidbody>().Where(b => !Host.mToDestroy.Contains(b)).ToArray();
			Dictionary<Rigidbody, Vector3> free = new Dictionary<Rigidbody, Vector3>();
			Dictionary<Rigidbody, Group> groups = new Dictionary<Rigidbody, Group>();
			foreach (Rigidbody b in bodies) {
				b.velocity += ((b.useGravity ? Physics.gravity : Vector3.zero) + b.mForce / Mass(b)) * dt;
				b.velocity *= b.isKinematic ? 0 : Mathf.Clamp01(1 - b.drag * dt);
				b.mForce = Vector3.zero;
				free[b] = b.velocity;
				Group g = new Group();
				g.mBodies.Add(b);
				groups[b] = g;
			}

			HingeJoint[] hinges = Joints<HingeJoint>(groups);
			foreach (HingeJoint h in hinges) {
				Group keep = groups[h.rigidbody], merged = groups[h.connectedBody];
				if (keep == merged) continue;
				foreach (Rigidbody b in merged.mBodies) {
					keep.mBodies.Add(b);
					groups[b] = keep;
				}
			}
			foreach (Group g in groups.Values.Distinct()) {
				g.mMass = g.mBodies.Sum(b => Mass(b));
				g.mVelocity = float.IsInfinity(g.mMass) ? Vector3.zero : g.mBodies.Aggregate(Vector3.zero, (v, b) => v + b.velocity * Mass(b)) / g.mMass;
			}

			SpringJoint[] springs = Joints<SpringJoint>(groups);
			SolveSprings(springs, groups, dt);
			HashSet<KeyValuePair<Rigidbody, Rigidbody>> joined = new HashSet<KeyValuePair<Rigidbody, Rigidbody>>();
			foreach (Joint j in springs.Concat<Joint>(hinges)) {
				joined.Add(new KeyValuePair<Rigidbody, Rigidbody>(j.rigidbody, j.connectedBody));
				joined.Add(new KeyValuePair<Rigidbody, Rigidbody>(j.connectedBody, j.rigidbody));
			}

			foreach (HingeJoint h in hinges) {
				Rigidbody c = h.connectedBody;
				float force = Mass(c) * (groups[c].mVelocity - free[c]).magnitude / dt;
				if (force > h.breakForce) {
					h.mBroken = true;
					Messages.SendToObject(h.gameObject, "OnJointBreak", force);
					Object.Destroy(h);
				}
			}

			foreach (Group g in groups.Values.Distinct()) Move(g, g.mVelocity * dt);
			foreach (HingeJoint h in hinges.Where(h => !h.mBroken && h.connectedBody != null)) h.connectedBody.position = h.transform.position + h.mOffset;

			List<Collider> colliders = Colliders();
			Rigidbody[] bodyOf = colliders.Select(c => c.attachedBody).ToArray();
			Collide(colliders, bodyOf, groups, joined);
			foreach (KeyValuePair<Rigidbody, Group> p in groups) p.Key.velocity = p.Value.mVelocity;
			SendContacts(colliders, bodyOf, groups, joined);
		}

		static float Mass(Rigidbody b) { return b.isKinematic ? float.PositiveInfinity : Math.Max(b.mass, 1e-4f); }

		static void Move(Group g, Vector3 delta)
		{
			foreach (Rigidbody b in g.mBodies) b.transform.position += delta;
		}

		static void SolveSprings(SpringJoint[] springs, Dictionary<Rigidbody, Group> groups, float dt)
		{
			for (int it = 0; it < SpringIterations; it++) {
				for (int i = 0; i < springs.Length; i++) {
					SpringJoint s = springs[i];
					Group g1 = groups[s.rigidbody], g2 = groups[s.connectedBody];
					if (g1 == g2) continue;
					Vector3 p1 = s.transform.position, p2 = s.connectedBody.position;
					Vector3 d = p2 + g2.mVelocity * dt - p1 - g1.mVelocity * dt;
					float excess = d.magnitude - s.maxDistance;
					if (excess <= 0) continue;
					Vector3 n = d.normalized;
					float apart = Math.Max(0, Vector3.Dot(g2.mVelocity - g1.mVelocity, n));
					float allowed = (s.spring * excess + s.damper * apart) * dt;
					float hard = excess / dt / (1 / g1.mMass + 1 / g2.mMass);
					float j = Math.Min(hard, allowed);
					g1.mVelocity += n * (j / g1.mMass);
					g2.mVelocity -= n * (j / g2.mMass);
				}
			}
		}

		// How far a must move to leave b (or, for a hollow b, to get back inside it).
		static Vector3 Penetration(Bounds a, Collider other)
		{
			Bounds b = other.bounds;
			Vector3 push = Vector3.zero;
			if (other.Hollow) {
				for (int i = 0; i < 2; i++) {
					if (a.min[i] < b.min[i]) push[i] = b.min[i] - a.min[i];
					else if (a.max[i] > b.max[i]) push[i] = b.max[i] - a.max[i];
				}
				return push;
			}
			float[] overlap = new float[3];
			for (int i = 0; i < 3; i++) {
				overlap[i] = Math.Min(a.max[i] - b.min[i], b.max[i] - a.min[i]);
				if (overlap[i] <= 1e-4f) return push;
			}
			int axis = overlap[0] < overlap[1] ? 0 : 1;
			push[axis] = a.center[axis] < b.center[axis] ? -overlap[axis] : overlap[axis];
			return push;
		}

		// Bodies joined by a joint, or carried together by a hinge, don't collide.
		static bool Joined(Rigidbody ra, Rigidbody rb, Dictionary<Rigidbody, Group> groups, HashSet<KeyValuePair<Rigidbody, Rigidbody>> joined)
		{
			return ra != null && rb != null && (groups[ra] == groups[rb] || joined.Contains(new KeyValuePair<Rigidbody, Rigidbody>(ra, rb)));
		}

		static void Collide(List<Collider> all, Rigidbody[] bodyOf, Dictionary<Rigidbody, Group> groups, HashSet<KeyValuePair<Rigidbody, Rigidbody>> joined)
		{
			Group[] owner = bodyOf.Select(b => b == null || b.isKinematic ? null : groups[b]).ToArray();
			for (int it = 0; it < Iterations; it++) {
				bool moved = false;
				for (int i = 0; i < all.Count; i++) {
					for (int j = 0; j < all.Count; j++) {
						Group ga = owner[i], gb = owner[j];
						if (ga == null || ga == gb || (gb != null && j < i) || all[i].isTrigger || all[j].isTrigger || Joined(bodyOf[i], bodyOf[j], groups, joined)) continue;
						Vector3 push = Penetration(all[i].bounds, all[j]);
						if (push == Vector3.zero) continue;
						moved = true;
						float share = gb == null ? 1 : gb.mMass / (ga.mMass + gb.mMass);
						Move(ga, push * share);
						if (gb != null) Move(gb, -push * (1 - share));
						Vector3 n = push.normalized;
						Vector3 vb = gb == null ? Vector3.zero : gb.mVelocity;
						float closing = Vector3.Dot(ga.mVelocity - vb, n);
						if (closing >= 0) continue;
						Vector3 relative = ga.mVelocity - vb - n * closing;
						Vector3 friction = relative.normalized * Math.Min(relative.magnitude, -closing * Friction);
						ga.mVelocity -= (n * closing + friction) * share;
						if (gb != null) gb.mVelocity += (n * closing + friction) * (1 - share);
					}
				}
				if (!moved) break;
			}
		}

		static bool Touching(Collider a, Collider b)
		{
			Bounds ba = a.bounds, bb = b.bounds;
			if (a.Hollow || b.Hollow) {
				Bounds shell = a.Hollow ? ba : bb, body = a.Hollow ? bb : ba, inner = Shrunk(shell, Margin);
				return body.Intersects(shell) && !(Inside(body.min, inner) && Inside(body.max, inner));
			}
			ba.extents += Vector3.one * Margin;
			return ba.Intersects(bb);
		}

		static void SendContacts(List<Collider> all, Rigidbody[] bodyOf, Dictionary<Rigidbody, Group> groups, HashSet<KeyValuePair<Rigidbody, Rigidbody>> joined)
		{
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					if (bodyOf[i] == bodyOf[j]) continue;
					bool trigger = all[i].isTrigger || all[j].isTrigger;
					if (!trigger && Joined(bodyOf[i], bodyOf[j], groups, joined)) continue;
					if (Touching(all[i], all[j])) now.Add(new KeyValuePair<Collider, Collider>(all[i], all[j]));
				}
			}
			foreach (KeyValuePair<Collider, Collider> p in now.Where(p => !mTouching.Contains(p)).ToList()) Deliver(p, "Enter");
			foreach (KeyValuePair<Collider, Collider> p in mTouching.Where(p => !now.Contains(p)).ToList()) Deliver(p, "Exit");
			mTouching = now;
		}

		static void Deliver(KeyValuePair<Collider, Collider> pair, string phase)
		{
			bool trigger = pair.Key.isTrigger || pair.Value.isTrigger;
			Deliver(pair.Key, pair.Value, (trigger ? "OnTrigger" : "OnCollision") + phase, trigger);
			Deliver(pair.Value, pair.Key, (trigger ? "OnTrigger" : "OnCollision") + phase, trigger);
		}

		static void Deliver(Collider self, Collider other, string message, bool trigger)
		{
			if (self.gameObject.mDestroyed) return;
			object arg = trigger ? (object)other : new Collision(other);
			Messages.SendToObject(self.gameObject, message, arg);
			Rigidbody body = self.attachedBody;
			if (body != null && body.gameObject != self.gameObject) Messages.SendToObject(body.gameObject, message, arg);
		}
	}
}
