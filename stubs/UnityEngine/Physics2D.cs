// Stand-in for the Unity engine: the small 2D physics (moving bodies, trigger and collision
// messages; nothing bounces unless a script makes it).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        public bool isKinematic { get; set; }

        public bool simulated { get; set; } = true;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        internal bool Moving
        {
            get
            {
                var body = GetComponent<Rigidbody2D>();
                return body != null && body.simulated && !body.isKinematic;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float Radius
        {
            get { return radius * Mathf.Max(Mathf.Abs(transform.localScale.x), Mathf.Abs(transform.localScale.y)); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }

        public Collider2D collider { get; internal set; }

        public ContactPoint2D[] contacts { get; internal set; }
    }

    static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Clear()
        {
            _touching.Clear();
        }

        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body.simulated && !body.isKinematic)
                {
                    // Only the velocity moves the body here; Unity also applies gravity.
                    body.transform.position += (Vector3)(body.velocity * deltaTime);
                }
            }
            Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!Live(a) || !Live(b) || !(a.Moving || b.Moving) || !Overlap(a, b, out Vector2 normal))
                    {
                        continue;
                    }
                    touching.Add((a, b));
                    if (_touching.Contains((a, b)))
                    {
                        continue;
                    }
                    // Only the enter messages are sent here; Unity also sends Stay and Exit
                    // messages.
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
                        Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Engine.Send(a.gameObject, "OnCollisionEnter2D", Hit(b, normal));
                        Engine.Send(b.gameObject, "OnCollisionEnter2D", Hit(a, -normal));
                    }
                }
            }
            _touching = touching;
        }

        static bool Live(Collider2D collider)
        {
            return collider != null && collider.enabled && collider.gameObject.activeInHierarchy;
        }

        static Collision2D Hit(Collider2D other, Vector2 normal)
        {
            return new Collision2D { gameObject = other.gameObject, collider = other, contacts = new[] { new ContactPoint2D { normal = normal } } };
        }

        // The normal points from b towards a.
        static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal)
        {
            normal = Vector2.zero;
            var circle = a as CircleCollider2D;
            if (circle == null)
            {
                bool hit = Overlap(b, a, out normal);
                normal = -normal;
                return hit;
            }
            Vector2 centre = circle.transform.position;
            Vector2 closest = centre;
            var box = b as BoxCollider2D;
            if (box != null)
            {
                Vector2 half = new Vector2(box.size.x * box.transform.localScale.x, box.size.y * box.transform.localScale.y) * 0.5f;
                Vector2 boxCentre = box.transform.position;
                closest = new Vector2(Mathf.Clamp(centre.x, boxCentre.x - half.x, boxCentre.x + half.x), Mathf.Clamp(centre.y, boxCentre.y - half.y, boxCentre.y + half.y));
                if (closest == centre)
                {
                    // Inside the box: out through the nearer side.
                    Vector2 d = centre - boxCentre;
                    normal = half.x - Mathf.Abs(d.x) < half.y - Mathf.Abs(d.y) ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y));
                    return true;
                }
            }
            else if (b is CircleCollider2D other)
            {
                closest = other.transform.position;
                Vector2 d = centre - closest;
                normal = d.magnitude > 0 ? d.normalized : Vector2.up;
                return d.magnitude < circle.Radius + other.Radius;
            }
            else
            {
                // Two boxes never touch here, while Unity detects box against box.
                return false;
            }
            normal = (centre - closest).normalized;
            return (centre - closest).magnitude < circle.Radius;
        }
    }
}
