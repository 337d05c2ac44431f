/******************************************************************************
 * Engine stand-in (not Unity): plain physics. Box and sphere colliders from
 * their transforms (a mesh collider counts as its transform's box, a capsule
 * is bounded as a capsule); Physics.Raycast against them (hits triggers,
 * skips layer 2 "Ignore Raycast", not from inside); Rigidbody.velocity moves
 * the body each fixed step; OnTriggerEnter/Exit and OnCollisionEnter (with
 * contact normals) between a Rigidbody's collider and the others.
 *****************************************************************************/
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		internal Collider hitCollider;

		public Collider collider { get { return hitCollider; } }
		public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 normal;
	}

	public class Collision
	{
		public ContactPoint[] contacts;
	}

	public class Collider : Component
	{
		private bool isEnabled = true;
		public bool isTrigger;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		internal bool Active { get { return isEnabled == true && destroyed == false && gameObject.activeInHierarchy == true && gameObject.isAsset == false; } }

		// The collider as an oriented box: centre, rotation, half sizes.
		internal virtual void GetBox(out Vector3 center, out Quaternion rotation, out Vector3 halfSize)
		{
			center = transform.position;
			rotation = transform.rotation;
			Vector3 s = transform.lossyScale;
			halfSize = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
		}

		internal virtual bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			Vector3 center, half;
			Quaternion rotation;
			GetBox(out center, out rotation, out half);
			Quaternion inverse = Quaternion.Inverse(rotation);
			Vector3 origin = inverse * (ray.origin - center);
			Vector3 direction = inverse * ray.direction;
			hit = new RaycastHit();
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axisHit = -1;
			float sign = 0f;
			for(int axis = 0; axis < 3; axis++)
			{
				if(Math.Abs(direction[axis]) < 1E-8f)
				{
					if(origin[axis] < -half[axis] || origin[axis] > half[axis]) return false;
					continue;
				}
				float t1 = (-half[axis] - origin[axis]) / direction[axis];
				float t2 = (half[axis] - origin[axis]) / direction[axis];
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if(near > tMin)
				{
					tMin = near;
					axisHit = axis;
					sign = direction[axis] > 0f ? -1f : 1f;
				}
				tMax = Math.Min(tMax, far);
				if(tMin > tMax) return false;
			}
			// Not from inside, nor behind.
			if(tMin < 0f || axisHit < 0 || tMin > maxDistance) return false;
			Vector3 localNormal = Vector3.zero;
			localNormal[axisHit] = sign;
			hit.distance = tMin;
			hit.point = ray.origin + ray.direction * tMin;
			hit.normal = rotation * localNormal;
			hit.hitCollider = this;
			return true;
		}

		// The world axis-aligned bounds, for overlap tests.
		public virtual Bounds bounds
		{
			get
			{
				Vector3 center, half;
				Quaternion rotation;
				GetBox(out center, out rotation, out half);
				Bounds b = new Bounds(center, Vector3.zero);
				for(int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
					b.Encapsulate(center + rotation * corner);
				}
				return b;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override void GetBox(out Vector3 c, out Quaternion rotation, out Vector3 halfSize)
		{
			c = transform.TransformPoint(center);
			rotation = transform.rotation;
			Vector3 s = Vector3.Scale(transform.lossyScale, size);
			halfSize = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
		}
	}

	public class MeshCollider : Collider { }

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override void GetBox(out Vector3 c, out Quaternion rotation, out Vector3 halfSize)
		{
			c = transform.TransformPoint(center);
			rotation = Quaternion.identity;
			float r = WorldRadius;
			halfSize = new Vector3(r, r, r);
		}

		internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius;
			Vector3 m = ray.origin - c;
			float b = Vector3.Dot(m, ray.direction);
			float cc = Vector3.Dot(m, m) - r * r;
			if(cc <= 0f) return false;
			if(b > 0f) return false;
			float discriminant = b * b - cc;
			if(discriminant < 0f) return false;
			float t = -b - (float)Math.Sqrt(discriminant);
			if(t > maxDistance) return false;
			hit.distance = t;
			hit.point = ray.origin + ray.direction * t;
			hit.normal = (hit.point - c).normalized;
			hit.hitCollider = this;
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;

		/// <summary>
		/// Raycasts also use this box, because CapsuleCollider has no Raycast of its own. A ray can
		/// therefore hit the box corners beyond the rounded ends, which a Unity capsule would miss.
		/// The capsule's axis here is always local Y.
		/// </summary>
		internal override void GetBox(out Vector3 c, out Quaternion rotation, out Vector3 halfSize)
		{
			c = transform.TransformPoint(center);
			rotation = transform.rotation;
			Vector3 s = transform.lossyScale;
			halfSize = new Vector3(radius * Math.Abs(s.x), height * 0.5f * Math.Abs(s.y), radius * Math.Abs(s.z));
		}

		// As a capsule along the object's up direction: on each world axis, the axis' share of the
		// straight part plus the radius, so an upright capsule keeps its radius as it turns.
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
				float straight = Math.Max(height * 0.5f * Math.Abs(s.y) - r, 0f);
				Vector3 axis = transform.up;
				Vector3 half = new Vector3(Math.Abs(axis.x) * straight + r, Math.Abs(axis.y) * straight + r, Math.Abs(axis.z) * straight + r);
				return new Bounds(transform.TransformPoint(center), half * 2f);
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;

		public Quaternion rotation { get { return transform.rotation; } }

		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		public void AddForce(Vector3 force)
		{
			if(isKinematic == true) return;
			velocity += force / mass * Time.fixedDeltaTime;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 2;
		public const int DefaultRaycastLayers = ~(1 << IgnoreRaycastLayer);
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		private static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static void Reset() { touching.Clear(); }

		internal static void Forget(GameObject gameObject)
		{
			touching.RemoveWhere(p => p.Key == null || p.Value == null || p.Key.gameObject == gameObject || p.Value.gameObject == gameObject);
		}

		private static List<Collider> Colliders()
		{
			return Engine.ActiveComponents<Collider>().FindAll(collider => collider.Active == true);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			if(direction.sqrMagnitude < 1E-12f) return false;
			Ray ray = new Ray(origin, direction);
			bool found = false;
			foreach(Collider collider in Colliders())
			{
				if((layerMask & (1 << collider.gameObject.layer)) == 0) continue;
				RaycastHit hit;
				if(collider.Raycast(ray, maxDistance, out hit) == true && (found == false || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		// One fixed step: move the bodies, then report the contacts.
		internal static void Simulate(float step)
		{
			List<Collider> colliders = Colliders();
			foreach(Rigidbody body in Engine.ActiveComponents<Rigidbody>())
			{
				if(body.isKinematic == true) continue;
				if(body.useGravity == true) body.velocity += gravity * step;
				Vector3 move = body.velocity * step;
				body.transform.position = body.transform.position + move;
				Collider own = body.GetComponent<Collider>();
				if(own != null && own.isTrigger == false) Resolve(body, own, colliders);
			}

			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach(Collider own in colliders)
			{
				Rigidbody body = own.attachedRigidbody;
				if(body == null) continue;
				foreach(Collider other in colliders)
				{
					if(other == own || other.transform.IsChildOf(own.transform.root) == true) continue;
					if(Overlap(own, other) == false) continue;
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(own, other);
					now.Add(pair);
					if(touching.Contains(pair) == true) continue;
					if(own.isTrigger == true || other.isTrigger == true)
					{
						if(other.isTrigger == true) Notify(own.gameObject, "OnTriggerEnter", other);
						if(own.isTrigger == true || other.attachedRigidbody == null) Notify(other.gameObject, "OnTriggerEnter", own);
					}
					else
					{
						Notify(own.gameObject, "OnCollisionEnter", MakeCollision(own, other));
						if(other.attachedRigidbody == null) Notify(other.gameObject, "OnCollisionEnter", MakeCollision(other, own));
					}
				}
			}
			foreach(KeyValuePair<Collider, Collider> pair in touching)
			{
				if(now.Contains(pair) == true || pair.Key == null || pair.Value == null) continue;
				if(pair.Key.isTrigger == true || pair.Value.isTrigger == true)
				{
					if(pair.Value.isTrigger == true) Notify(pair.Key.gameObject, "OnTriggerExit", pair.Value);
					if(pair.Key.isTrigger == true || pair.Value.attachedRigidbody == null) Notify(pair.Value.gameObject, "OnTriggerExit", pair.Key);
				}
			}
			touching = now;
		}

		private static void Notify(GameObject target, string message, object argument)
		{
			if(target == null || target.activeInHierarchy == false) return;
			foreach(Component component in target.Components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				// Disabled behaviours get no message here, whereas Unity sends collision and
				// trigger messages to disabled MonoBehaviours as well.
				if(behaviour != null && behaviour.destroyed == false && behaviour.enabled == true) Engine.Send(behaviour, message, argument);
			}
		}

		private static bool Overlap(Collider a, Collider b)
		{
			Bounds ba = a.bounds, bb = b.bounds;
			Vector3 amin = ba.min, amax = ba.max, bmin = bb.min, bmax = bb.max;
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		// The normal on the body from the other collider: the axis of least overlap.
		private static Vector3 ContactNormal(Collider own, Collider other, out float depth)
		{
			Bounds ba = own.bounds, bb = other.bounds;
			depth = float.PositiveInfinity;
			Vector3 normal = Vector3.up;
			for(int axis = 0; axis < 3; axis++)
			{
				float up = bb.max[axis] - ba.min[axis];
				float down = ba.max[axis] - bb.min[axis];
				if(up < depth) { depth = up; normal = Vector3.zero; normal[axis] = 1f; }
				if(down < depth) { depth = down; normal = Vector3.zero; normal[axis] = -1f; }
			}
			return normal;
		}

		private static Collision MakeCollision(Collider own, Collider other)
		{
			float depth;
			Collision collision = new Collision();
			ContactPoint contact = new ContactPoint();
			contact.normal = ContactNormal(own, other, out depth);
			collision.contacts = new ContactPoint[] { contact };
			return collision;
		}

		// Keeps a solid body out of the solid colliders it moved into.
		private static void Resolve(Rigidbody body, Collider own, List<Collider> colliders)
		{
			foreach(Collider other in colliders)
			{
				if(other == own || other.isTrigger == true || other.transform.IsChildOf(own.transform.root) == true) continue;
				if(Overlap(own, other) == false) continue;
				float depth;
				Vector3 normal = ContactNormal(own, other, out depth);
				if(depth <= 0f || float.IsInfinity(depth)) continue;
				// Only the moving body is pushed, along one world axis and by the overlap of the
				// axis-aligned bounds. The other collider stays where it is even if it has a
				// Rigidbody of its own, and mass, bounce and friction play no part, unlike in
				// Unity's solver.
				body.transform.position = body.transform.position + normal * depth;
				float into = Vector3.Dot(body.velocity, normal);
				if(into < 0f) body.velocity -= normal * into;
			}
		}
	}
}
