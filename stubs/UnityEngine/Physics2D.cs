// Stand-in for Unity's 2D physics (UnityEngine): box colliders, bodies that keep a velocity, point raycasts and overlap contacts. Nothing integrates motion.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public bool simulated { get; set; } = true;
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;

        /// <summary>Only an impulse changes anything: it adds force / mass to the velocity.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // The Force mode changes nothing here; Unity applies such a force over the following
            // physics steps.
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
        }
    }

    /// <summary>One collider class, a box: size and offset, scaled by the lossy scale.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body) return body;
                return null;
            }
        }

        internal Vector2 Center => transform.position + Vector3.Scale(transform.lossyScale, offset);
        /// <summary>
        /// The box ignores rotation, unlike Unity's box collider, which turns with its transform.
        /// </summary>
        internal Vector2 Half
        {
            get
            {
                var s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
            }
        }

        internal bool Holds(Vector2 p) => Math.Abs(p.x - Center.x) <= Half.x && Math.Abs(p.y - Center.y) <= Half.y;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Vector2 relativeVelocity;
        public ContactPoint2D[] contacts;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        private static IEnumerable<Collider2D> Colliders() =>
            EngineHost.objects.Where(g => g.InScene && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled);

        /// <summary>
        /// Only the zero direction a screen ray gives is modelled: the first enabled collider on a layer
        /// in the mask whose box holds the origin.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = Colliders().FirstOrDefault(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Holds(origin));
            return new RaycastHit2D { collider = hit, point = origin };
        }

        private static bool Simulated(Rigidbody2D body) => body != null && body.simulated;

        /// <summary>
        /// Every pair of overlapping boxes with at least one simulated body: triggers get Enter on the
        /// first frame and Stay on each; two solid colliders with a Dynamic body get one CollisionEnter.
        /// </summary>
        internal static void Step()
        {
            var all = Colliders().ToList();
            var bodies = all.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider2D, Collider2D)>();
            var messages = new List<Action>();
            for (int i = 0; i < all.Count; i++)
            {
                var a = all[i];
                if (!Simulated(bodies[a])) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    var b = all[j];
                    if (j == i || (Simulated(bodies[b]) && j < i) || bodies[a] == bodies[b]) continue;
                    Vector2 ca = a.Center, cb = b.Center, ha = a.Half, hb = b.Half;
                    if (Math.Abs(ca.x - cb.x) >= ha.x + hb.x || Math.Abs(ca.y - cb.y) >= ha.y + hb.y) continue;
                    now.Add((a, b));
                    bool first = !contacts.Contains((a, b)) && !contacts.Contains((b, a));
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (first) messages.Add(() => Send("OnTriggerEnter2D", a, b));
                        messages.Add(() => Send("OnTriggerStay2D", a, b));
                    }
                    else if (first && (Dynamic(bodies[a]) || Dynamic(bodies[b])))
                    {
                        var va = bodies[a]?.velocity ?? Vector2.zero;
                        var vb = bodies[b]?.velocity ?? Vector2.zero;
                        var lo = new Vector2(Math.Max(ca.x - ha.x, cb.x - hb.x), Math.Max(ca.y - ha.y, cb.y - hb.y));
                        var hi = new Vector2(Math.Min(ca.x + ha.x, cb.x + hb.x), Math.Min(ca.y + ha.y, cb.y + hb.y));
                        var contact = new[] { new ContactPoint2D { point = (lo + hi) / 2 } };
                        messages.Add(() => a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b, relativeVelocity = va - vb, contacts = contact }));
                        messages.Add(() => b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a, relativeVelocity = vb - va, contacts = contact }));
                    }
                }
            }
            // Pairs that stop overlapping are just dropped, and no OnTriggerExit2D,
            // OnCollisionStay2D or OnCollisionExit2D is sent, though Unity sends all three.
            contacts.Clear();
            contacts.UnionWith(now);
            foreach (var m in messages) m();
        }

        private static bool Dynamic(Rigidbody2D body) => Simulated(body) && body.bodyType == RigidbodyType2D.Dynamic;

        private static void Send(string message, Collider2D a, Collider2D b)
        {
            a.gameObject.SendMessage(message, b);
            b.gameObject.SendMessage(message, a);
        }
    }
}
