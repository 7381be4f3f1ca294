// Stand-in for the Unity engine's 2D physics (stubs/): plain bodies that fall and move, axis-aligned
// overlap tests for the contact messages and the queries, no rotation, no bounce and no friction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public bool isKinematic;
        [NonSerialized] internal Vector2 force;

        /// <summary>Applied over the next physics step.</summary>
        public void AddForce(Vector2 force) => this.force += force;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The body on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal Vector2 Center => (Vector2)transform.position + offset;
        internal abstract Vector2 Extents { get; }

        /// <summary>Whether a circle reaches into this collider.</summary>
        internal virtual bool Overlaps(Vector2 point, float radius)
        {
            Vector2 d = point - Center;
            float dx = Math.Max(Math.Abs(d.x) - Extents.x, 0), dy = Math.Max(Math.Abs(d.y) - Extents.y, 0);
            return dx * dx + dy * dy < radius * radius;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>
        /// Half the size, with the transform's scale and rotation ignored; Unity scales a box
        /// collider's size by its transform and turns the box with its rotation.
        /// </summary>
        internal override Vector2 Extents => size / 2;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 Extents => new Vector2(radius, radius);

        internal override bool Overlaps(Vector2 point, float radius)
        {
            Vector2 d = point - Center;
            return d.x * d.x + d.y * d.y < (radius + this.radius) * (radius + this.radius);
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Transform transform => collider?.transform;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        /// <summary>A gap up to this still counts as touching, so a resting body keeps its contact.</summary>
        private const float ContactSlop = 0.01f;
        private static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => contacts.Clear();

        private static List<Collider2D> Colliders(int layerMask) =>
            Engine.Live<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => c.Overlaps(point, radius)).ToArray();

        /// <summary>The nearest collider that the ray meets within distance, one holding the origin at 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D { distance = distance };
            foreach (var c in Colliders(layerMask))
            {
                float near = 0, far = distance;
                for (int axis = 0; axis < 2; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? direction.x : direction.y;
                    // Every collider, circles included, is cast against as its axis-aligned
                    // bounding box here, where Unity casts against the true circle.
                    float min = (axis == 0 ? c.Center.x : c.Center.y) - (axis == 0 ? c.Extents.x : c.Extents.y);
                    float max = min + 2 * (axis == 0 ? c.Extents.x : c.Extents.y);
                    if (Math.Abs(d) < 1e-6f)
                    {
                        if (o < min || o > max) far = -1;
                        continue;
                    }
                    float t1 = (min - o) / d, t2 = (max - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near <= hit.distance)
                {
                    hit = new RaycastHit2D { collider = c, distance = near };
                }
            }
            return hit;
        }

        /// <summary>
        /// Moves the bodies, then tests every pair with a body among them: a new overlap sends the
        /// trigger message to both objects; a solid pair sends the collision message when it starts
        /// touching and the exit message when it stops, and an overlap pushes the body out along the
        /// shallower axis.
        /// </summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var body in Engine.Live<Rigidbody2D>().Where(b => !b.isKinematic))
            {
                body.velocity += (gravity * body.gravityScale + body.force / body.mass) * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
                body.force = Vector2.zero;
            }
            var colliders = Engine.Live<Collider2D>().Where(c => c.enabled).ToList();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            contacts.RemoveWhere(p => !colliders.Contains(p.Item1) || !colliders.Contains(p.Item2));
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = 0; j < colliders.Count && bodies[i] != null; j++)
                {
                    if (i != j && !ReferenceEquals(bodies[i], bodies[j]) && (bodies[j] == null || j > i))
                    {
                        Contact(colliders[i], colliders[j], bodies[i], bodies[j]);
                    }
                }
            }
        }

        private static void Contact(Collider2D a, Collider2D b, Rigidbody2D bodyA, Rigidbody2D bodyB)
        {
            Vector2 d = a.Center - b.Center;
            float overlapX = a.Extents.x + b.Extents.x - Math.Abs(d.x);
            float overlapY = a.Extents.y + b.Extents.y - Math.Abs(d.y);
            bool overlapping = overlapX > 0 && overlapY > 0;
            bool wasTouching = contacts.Contains((a, b));
            if (a.isTrigger || b.isTrigger)
            {
                if (overlapping && !wasTouching)
                {
                    contacts.Add((a, b));
                    a.SendMessage("OnTriggerEnter2D", b);
                    b.SendMessage("OnTriggerEnter2D", a);
                }
                else if (!overlapping)
                {
                    // Leaving a trigger only drops the pair and sends no OnTriggerExit2D, which
                    // Unity sends when a trigger overlap ends.
                    contacts.Remove((a, b));
                }
                return;
            }
            bool touching = overlapX > -ContactSlop && overlapY > -ContactSlop;
            // No OnCollisionStay2D is ever sent, and two kinematic bodies still get collision
            // messages here; Unity sends stay messages each step and by default reports no
            // contacts between kinematic bodies.
            if (touching && !wasTouching)
            {
                contacts.Add((a, b));
                a.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b });
                b.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a });
            }
            else if (!touching && wasTouching)
            {
                contacts.Remove((a, b));
                a.SendMessage("OnCollisionExit2D", new Collision2D { collider = b });
                b.SendMessage("OnCollisionExit2D", new Collision2D { collider = a });
            }
            if (overlapping)
            {
                var body = !bodyA.isKinematic ? bodyA : bodyB != null && !bodyB.isKinematic ? bodyB : null;
                if (body != null)
                {
                    float sign = (body == bodyA ? 1 : -1);
                    if (overlapX < overlapY)
                    {
                        body.transform.position += new Vector3((d.x < 0 ? -1 : 1) * sign * overlapX, 0, 0);
                        body.velocity.x = 0;
                    }
                    else
                    {
                        body.transform.position += new Vector3(0, (d.y < 0 ? -1 : 1) * sign * overlapY, 0);
                        body.velocity.y = 0;
                    }
                }
            }
        }
    }
}
