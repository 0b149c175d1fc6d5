// Stand-in for Unity (UnityEngine): a plain 2D physics step. Bodies move by their velocity (and gravity);
// each body's collider is checked against the other active colliders as axis-aligned boxes, and
// OnCollisionEnter2D / OnTriggerEnter2D / OnTriggerExit2D are sent. No bounce, no push-out.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1;

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		// Degrees counter-clockwise from +x, kept equal to the transform's z angle.
		public float rotation
		{
			get { return transform.angle; }
			set { transform.angle = value; }
		}

		public void AddForce(Vector2 force)
		{
			// Mass is taken as 1 here, whereas Unity divides the force by the body's mass.
			velocity += force * Time.fixedDeltaTime;
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;

		internal virtual Vector2 HalfSize() { return Vector2.zero; }
		internal virtual Vector2 Center() { return transform.position; }

		public bool OverlapPoint(Vector2 point)
		{
			Vector2 c = Center();
			Vector2 h = HalfSize();
			return Mathf.Abs(point.x - c.x) <= h.x && Mathf.Abs(point.y - c.y) <= h.y;
		}

		internal bool Overlaps(Collider2D other)
		{
			Vector2 d = Center() - other.Center();
			Vector2 h = HalfSize() + other.HalfSize();
			return Mathf.Abs(d.x) < h.x && Mathf.Abs(d.y) < h.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public Vector2 offset;

		internal override Vector2 HalfSize() { return size / 2f; }
		internal override Vector2 Center() { return (Vector2)transform.position + offset; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);

		internal static HashSet<long> ignoredLayers = new HashSet<long>();
		private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			long key = LayerKey(layer1, layer2);
			if (ignore) {
				ignoredLayers.Add(key);
			} else {
				ignoredLayers.Remove(key);
			}
		}

		private static long LayerKey(int a, int b)
		{
			return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
		}

		private static bool Live(Collider2D c)
		{
			return c && c.enabled && c.gameObject.activeInHierarchy && !c.gameObject.isAsset;
		}

		internal static void Reset()
		{
			ignoredLayers.Clear();
			contacts.Clear();
		}

		internal static void Step()
		{
			List<Collider2D> live = new List<Collider2D>();
			foreach (Collider2D c in Host.colliders) {
				if (Live(c)) {
					live.Add(c);
				}
			}

			List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			foreach (Rigidbody2D body in Host.bodies.ToArray()) {
				if (!body || !body.gameObject.activeInHierarchy || body.gameObject.isAsset) {
					continue;
				}
				body.velocity += gravity * body.gravityScale * Time.fixedDeltaTime;
				body.position += body.velocity * Time.fixedDeltaTime;

				foreach (Component component in body.gameObject.components) {
					Collider2D own = component as Collider2D;
					if (own == null || !Live(own)) {
						continue;
					}
					foreach (Collider2D other in live) {
						if (other.gameObject == body.gameObject || ignoredLayers.Contains(LayerKey(body.gameObject.layer, other.gameObject.layer))) {
							continue;
						}
						if (own.Overlaps(other)) {
							var pair = own.GetHashCode() < other.GetHashCode() ? (own, other) : (other, own);
							if (now.Add(pair) && !contacts.Contains(pair)) {
								entered.Add(pair);
							}
						}
					}
				}
			}

			foreach (var pair in contacts) {
				if (!now.Contains(pair) && (pair.Item1.isTrigger || pair.Item2.isTrigger)) {
					Send(pair.Item1, pair.Item2, "OnTriggerExit2D");
				}
			}
			contacts = now;

			// OnCollisionExit2D and the Stay messages are never sent, although Unity sends them.
			foreach (var pair in entered) {
				if (pair.Item1.isTrigger || pair.Item2.isTrigger) {
					Send(pair.Item1, pair.Item2, "OnTriggerEnter2D");
				} else {
					Send(pair.Item1, pair.Item2, "OnCollisionEnter2D");
				}
			}
		}

		private static void Send(Collider2D a, Collider2D b, string message)
		{
			bool trigger = message != "OnCollisionEnter2D";
			Host.SendMessage(a.gameObject, message, trigger ? (object)b : new Collision2D() { collider = b });
			Host.SendMessage(b.gameObject, message, trigger ? (object)a : new Collision2D() { collider = a });
		}
	}
}
