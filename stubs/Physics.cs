// Stands in for the Unity engine (namespace UnityEngine): colliders are boxes centred on their
// transform and sized by its scale; ray casts and character moves test against them.
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine {
	public class Collider : Component {
		public bool isTrigger;

		// Distance along a unit ray to where it enters this box; -1 when it misses or starts inside.
		internal float Hit(N.Vector3 origin, N.Vector3 dir) {
			N.Vector3 c = transform.position, h = (N.Vector3)transform.lossyScale / 2;
			N.Vector3 t1 = (c - h - origin) / dir, t2 = (c + h - origin) / dir, near = N.Vector3.Min(t1, t2), far = N.Vector3.Max(t1, t2);
			float enter = System.MathF.Max(near.X, System.MathF.Max(near.Y, near.Z));
			return enter >= 0 && enter <= System.MathF.Min(far.X, System.MathF.Min(far.Y, far.Z)) ? enter : -1;
		}

		internal bool Overlaps(Collider other, Vector3 at) {
			var gap = N.Vector3.Abs(at - other.transform.position) - (N.Vector3)(transform.lossyScale + other.transform.lossyScale) / 2;
			return gap.X < 0 && gap.Y < 0 && gap.Z < 0;
		}
	}

	public class CharacterController : Collider {
		public Vector3 velocity;
		public bool isGrounded => true;

		public void Move(Vector3 motion) {
			Vector3 from = transform.position, to = from + motion;
			var others = Physics.Colliders().Where(c => c != this).ToArray();
			if(others.Any(c => !c.isTrigger && Overlaps(c, to))) {
				velocity = Vector3.zero;
				return;
			}
			transform.position = to;
			velocity = motion / Time.deltaTime;
			foreach(var c in others)
				if(c.isTrigger && Overlaps(c, to) && !Overlaps(c, from))
					c.gameObject.Send("OnTriggerEnter", this);
		}
	}

	public struct RaycastHit {
		public Collider collider;
		public Transform transform => collider.transform;
	}

	public static class Physics {
		internal static IEnumerable<Collider> Colliders() => Engine.s_objects.Where(o => o.active).SelectMany(o => o.m_components.OfType<Collider>());

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) {
			hit = default;
			foreach(var c in Colliders()) {
				float d = c.Hit(origin, direction.normalized);
				if(d >= 0 && d <= distance) {
					distance = d;
					hit.collider = c;
				}
			}
			return hit.collider;
		}
	}
}
