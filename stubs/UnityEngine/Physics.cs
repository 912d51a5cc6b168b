// Stand-in for the Unity engine's physics and input (UnityEngine): a plain one, not a physics engine. Boxes do not turn;
// wheels push their body along its heading against a drag; bodies fall and rest on the box below; touching boxes send
// OnCollisionEnter/Stay and OnTriggerEnter to the scripts of both sides. The host sets the touches and keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() is Rigidbody body) return body;
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal Vector3 Min { get { return transform.position + center - size / 2; } }
		internal Vector3 Max { get { return transform.position + center + size / 2; } }
	}

	public class WheelCollider : Collider
	{
		public float steerAngle, motorTorque, brakeTorque, rpm;
	}

	public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

	public class Rigidbody : Component
	{
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;
		public Vector3 centerOfMass, velocity;
		/// <summary>
		/// Velocity changes by force times the fixed step whatever the body's mass, unlike Unity's
		/// default force mode, which also divides by the mass.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force * Physics.step_; }
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public struct RaycastHit { }

	public static class Physics
	{
		internal const float step_ = 0.02f;
		const float drag_ = 1f, push_ = 0.05f, rpmPerSpeed_ = 19.1f, touch_ = 0.02f;
		static HashSet<(Collider, Collider)> touching_ = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Vector3 origin, Vector3 direction) { return Cast(new Ray(origin, direction), float.PositiveInfinity); }
		/// <summary>
		/// The hit is always returned empty, unlike Unity, which fills in the point, normal,
		/// distance and collider of the nearest hit.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			return Cast(ray, maxDistance);
		}

		static List<BoxCollider> Boxes()
		{
			return Engine.Active<BoxCollider>().Where(b => b.enabled).ToList();
		}

		static bool Cast(Ray ray, float maxDistance)
		{
			// Only box colliders are tested and trigger boxes are never hit, whereas Unity's
			// raycasts hit triggers by default.
			return Boxes().Any(b => !b.isTrigger && Distance(b, ray) <= maxDistance);
		}

		// How far along the ray it enters the box; a ray that starts inside the box does not hit it.
		static float Distance(BoxCollider box, Ray ray)
		{
			Vector3 min = box.Min, max = box.Max;
			float near = 0, far = float.PositiveInfinity;
			bool inside = true;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				inside &= o > min[i] && o < max[i];
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < min[i] || o > max[i]) return float.PositiveInfinity;
					continue;
				}
				float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return inside || near > far ? float.PositiveInfinity : near;
		}

		static bool Overlap(BoxCollider a, BoxCollider b, bool vertical)
		{
			Vector3 amin = a.Min, amax = a.Max, bmin = b.Min, bmax = b.Max;
			for (int i = 0; i < 3; i++)
				if ((vertical || i != 1) && (amin[i] > bmax[i] + touch_ || bmin[i] > amax[i] + touch_)) return false;
			return true;
		}

		internal static void Step(float dt)
		{
			List<BoxCollider> boxes = Boxes();
			foreach (Rigidbody body in Engine.Active<Rigidbody>())
			{
				if (body.isKinematic) continue;
				if (body.constraints == RigidbodyConstraints.FreezeAll)
				{
					body.velocity = Vector3.zero;
					continue;
				}
				Transform t = body.transform;
				float fall = body.velocity.y - (body.useGravity ? 9.81f * dt : 0);
				List<WheelCollider> wheels = Wheels(t);
				if (wheels.Count > 0)
				{
					Vector3 ahead = new Vector3(t.forward.x, 0, t.forward.z).normalized;
					float speed = Vector3.Dot(body.velocity, ahead);
					speed += (wheels.Sum(w => w.motorTorque) * push_ - speed * drag_) * dt;
					body.velocity = ahead * speed;
					foreach (WheelCollider w in wheels) w.rpm = speed * rpmPerSpeed_;
				}
				body.velocity = new Vector3(body.velocity.x, fall, body.velocity.z);
				BoxCollider box = body.GetComponent<BoxCollider>();
				float bottom = box != null ? box.Min.y : 0;
				t.position += body.velocity * dt;
				if (box != null) Land(body, box, bottom, boxes);
			}
			Contacts(boxes);
		}

		static List<WheelCollider> Wheels(Transform t)
		{
			var found = new List<WheelCollider>();
			foreach (Transform child in t.children_.Where(c => c.gameObject.activeSelf))
			{
				if (child.GetComponent<WheelCollider>() is WheelCollider w) found.Add(w);
				found.AddRange(Wheels(child));
			}
			return found;
		}

		// A falling body rests on top of the highest box below it.
		static void Land(Rigidbody body, BoxCollider box, float bottom, List<BoxCollider> boxes)
		{
			float top = float.NegativeInfinity, min = box.Min.y;
			foreach (BoxCollider o in boxes)
				if (!o.isTrigger && o.Max.y <= bottom + touch_ && o.Max.y > min && o.attachedRigidbody != body && Overlap(box, o, false))
					top = Math.Max(top, o.Max.y);
			if (float.IsNegativeInfinity(top)) return;
			body.transform.position += Vector3.up * (top - min);
			if (body.velocity.y < 0) body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
		}

		/// <summary>
		/// Only OnTriggerEnter, OnCollisionEnter and OnCollisionStay are ever sent, unlike Unity,
		/// which also sends OnTriggerStay, OnTriggerExit and OnCollisionExit.
		/// </summary>
		static void Contacts(List<BoxCollider> boxes)
		{
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
				{
					BoxCollider a = boxes[i], b = boxes[j];
					if (!a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy || !Overlap(a, b, true)) continue;
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					bool trigger = a.isTrigger || b.isTrigger;
					if (ra == rb || (trigger ? ra == null && rb == null : !Free(ra) && !Free(rb))) continue;
					now.Add((a, b));
					bool stay = touching_.Contains((a, b));
					if (trigger && !stay)
					{
						Engine.Send(a.gameObject, "OnTriggerEnter", b);
						Engine.Send(b.gameObject, "OnTriggerEnter", a);
					}
					else if (!trigger)
					{
						string message = stay ? "OnCollisionStay" : "OnCollisionEnter";
						Engine.Send(a.gameObject, message, new Collision { collider = b });
						Engine.Send(b.gameObject, message, new Collision { collider = a });
					}
				}
			touching_ = now;
		}

		static bool Free(Rigidbody body) { return body != null && !body.isKinematic; }
	}

	public struct Touch { public Vector2 position; }
	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static Touch[] touches_ = new Touch[0];
		static readonly HashSet<KeyCode> down_ = new HashSet<KeyCode>();

		public static int touchCount { get { return touches_.Length; } }
		public static Touch GetTouch(int index) { return touches_[index]; }
		public static bool GetKeyDown(KeyCode key) { return down_.Contains(key); }

		// Set by the host from its typed commands: touches are held until changed, a key is down for one frame.
		public static void SetTouches(params Vector2[] points) { touches_ = points.Select(p => new Touch { position = p }).ToArray(); }
		public static void PressKey(KeyCode key) { down_.Add(key); }
		internal static void EndFrame() { down_.Clear(); }
		internal static void Clear()
		{
			touches_ = new Touch[0];
			down_.Clear();
		}
	}
}
