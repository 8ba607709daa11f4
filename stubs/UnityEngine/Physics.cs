// Stand-in for Unity's 2D physics (Rigidbody2D, Collider2D, BoxCollider2D, Physics2D, Collision2D):
// plain boxes with no rotation. Dynamic bodies fall and are stopped, axis by axis, by the solid cells of
// tilemaps that carry a TilemapCollider2D; overlapping colliders get the scripts' collision and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType;
        public float gravityScale = 1;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal bool listed;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb;
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal Bounds Box()
        {
            Vector3 s = transform.lossyScale;
            return new Bounds(transform.position + Vector3.Scale(offset, s), Vector3.Scale(size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 1)));
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        internal Collision2D(Collider2D other) { collider = other; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float Skin = 1e-4f;
        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly List<TilemapCollider2D> tileColliders = new List<TilemapCollider2D>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Register(Component c)
        {
            if (!(c is Collider2D col) || col.listed) return;
            col.listed = true;
            colliders.Add(col);
            if (col is TilemapCollider2D tiles) tileColliders.Add(tiles);
        }
        internal static void Clear()
        {
            colliders.Clear();
            tileColliders.Clear();
            contacts.Clear();
        }
        static bool Live(Collider2D c) => c.enabled && c.gameObject.activeInHierarchy;

        /// <summary>The first collider on the mask's layers that the circle touches: a solid tile cell or a box.</summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            for (int x = (int)Math.Floor(point.x - radius); x <= (int)Math.Floor(point.x + radius); x++)
                for (int y = (int)Math.Floor(point.y - radius); y <= (int)Math.Floor(point.y + radius); y++)
                    if (Touches(point, radius, new Bounds(new Vector3(x + 0.5f, y + 0.5f, 0), Vector3.one)) && Solid(x, y, layerMask) is Collider2D cell)
                        return cell;
            return colliders.OfType<BoxCollider2D>().FirstOrDefault(b => !b.destroyed && Live(b) && (layerMask & 1 << b.gameObject.layer) != 0
                && Touches(point, radius, b.Box()));
        }
        static bool Touches(Vector2 p, float r, Bounds box)
        {
            float dx = p.x - Math.Clamp(p.x, box.min.x, box.max.x), dy = p.y - Math.Clamp(p.y, box.min.y, box.max.y);
            return dx * dx + dy * dy < r * r;
        }
        static TilemapCollider2D Solid(int x, int y, int layerMask)
        {
            foreach (TilemapCollider2D c in tileColliders)
            {
                if (c.destroyed || !Live(c) || (layerMask & 1 << c.gameObject.layer) == 0) continue;
                Vector3 o = c.transform.position;
                if (c.GetComponent<Tilemap>().GetTile(new Vector3Int(x - (int)Math.Floor(o.x), y - (int)Math.Floor(o.y), 0)) != null) return c;
            }
            return null;
        }

        internal static void Step(float dt)
        {
            colliders.RemoveAll(c => c.destroyed);
            tileColliders.RemoveAll(c => c.destroyed);
            foreach (Rigidbody2D rb in colliders.Select(c => c.attachedRigidbody).Where(rb => rb != null).Distinct().ToList())
                if (rb.bodyType == RigidbodyType2D.Dynamic && rb.gameObject.activeInHierarchy) Move(rb, dt);
            Contacts();
        }

        /// <summary>Moves a body under gravity, y then x in short steps, and stops it at solid cells.</summary>
        static void Move(Rigidbody2D rb, float dt)
        {
            // Only the y part of gravity is applied, while Unity applies gravity's x part too.
            rb.velocity.y += gravity.y * rb.gravityScale * dt;
            BoxCollider2D box = rb.GetComponent<BoxCollider2D>();
            Vector2 d = rb.velocity * dt;
            int steps = Math.Max(1, (int)Math.Ceiling(Math.Max(Math.Abs(d.x), Math.Abs(d.y)) / 0.4f));
            for (int i = 0; i < steps; i++)
            {
                if (MoveAxis(rb, box, 0, d.y / steps)) { rb.velocity.y = 0; d.y = 0; }
                if (MoveAxis(rb, box, d.x / steps, 0)) { rb.velocity.x = 0; d.x = 0; }
            }
        }
        static bool MoveAxis(Rigidbody2D rb, BoxCollider2D box, float dx, float dy)
        {
            if (dx == 0 && dy == 0) return false;
            rb.transform.position += new Vector3(dx, dy, 0);
            if (box == null || box.isTrigger) return false;
            Bounds b = box.Box();
            float push = 0;
            bool hit = false;
            for (int x = (int)Math.Floor(b.min.x + Skin); x <= (int)Math.Floor(b.max.x - Skin); x++)
                for (int y = (int)Math.Floor(b.min.y + Skin); y <= (int)Math.Floor(b.max.y - Skin); y++)
                {
                    // Bodies are stopped only by tile cells, on every layer: boxes pass through
                    // one another, and the layer collision matrix that Unity uses is ignored.
                    if (Solid(x, y, ~0) == null) continue;
                    float p = dy < 0 ? y + 1 - b.min.y : dy > 0 ? y - b.max.y : dx > 0 ? x - b.max.x : x + 1 - b.min.x;
                    push = !hit ? p : dy < 0 || dx < 0 ? Math.Max(push, p) : Math.Min(push, p);
                    hit = true;
                }
            if (hit) rb.transform.position += dx != 0 ? new Vector3(push, 0, 0) : new Vector3(0, push, 0);
            return hit;
        }

        static bool Overlap(Bounds a, Bounds b) => a.min.x < b.max.x - Skin && a.max.x > b.min.x + Skin && a.min.y < b.max.y - Skin && a.max.y > b.min.y + Skin;

        /// <summary>Boxes of a body against every other box, not of the same body: Enter the first step they overlap, then Stay.</summary>
        static void Contacts()
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            // Tilemap colliders get no messages here, unlike in Unity.
            List<BoxCollider2D> live = colliders.OfType<BoxCollider2D>().Where(Live).ToList();
            Rigidbody2D[] bodies = live.Select(c => c.attachedRigidbody).ToArray();
            Bounds[] boxes = live.Select(c => c.Box()).ToArray();
            for (int i = 0; i < live.Count; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    if (bodies[j] == bodies[i] || (bodies[j] != null && j < i) || !Overlap(boxes[i], boxes[j])) continue;
                    var pair = (live[i], live[j]);
                    now.Add(pair);
                    string message = (live[i].isTrigger || live[j].isTrigger ? "OnTrigger" : "OnCollision") + (contacts.Contains(pair) ? "Stay2D" : "Enter2D");
                    Notify(live[i], live[j], message);
                    Notify(live[j], live[i], message);
                }
            }
            // No OnCollisionExit2D or OnTriggerExit2D is ever sent; a pair that stops overlapping
            // just leaves the set, while Unity sends the Exit message.
            contacts = now;
        }
        static void Notify(Collider2D self, Collider2D other, string message)
        {
            object arg = message.StartsWith("OnTrigger") ? other : new Collision2D(other);
            var targets = new List<GameObject> { self.gameObject };
            if (self.attachedRigidbody is Rigidbody2D rb && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject g in targets)
                foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList())
                    Engine.Send(m, message, arg);
        }
    }
}
