// Stand-in for the Unity engine: 2D physics with boxes only (gravity, drag, impulses, trigger
// enter, raycasts by layer), written from what the game's scripts call. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public float gravityScale = 1;
        Vector2 _force;

        /// <summary>A body of mass 1: an impulse changes the velocity at once, a force over the
        /// next step.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += force;
            else _force += force;
        }

        internal void Step(float dt)
        {
            velocity += (Physics2D.gravity * gravityScale + _force) * dt;
            velocity *= 1 / (1 + drag * dt);
            _force = Vector2.zero;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    /// <summary>A box of the given size, centred on its object.</summary>
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;

        public Bounds bounds => new Bounds
        {
            min = transform.position - (Vector3)(size / 2),
            max = transform.position + (Vector3)(size / 2),
        };
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        static Collider2D[] Colliders(GameObject[] active) => active.SelectMany(go => go._components.OfType<Collider2D>()).ToArray();

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;

        /// <summary>Moves the bodies, then tells both objects of each trigger pair that starts to
        /// overlap.</summary>
        internal static void Step(float dt)
        {
            var active = Engine.Active();
            foreach (var go in active)
                go.GetComponent<Rigidbody2D>()?.Step(dt);

            var colliders = Colliders(active);
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null) continue;
                    if (Overlap(a.bounds, b.bounds)) touching.Add((a, b));
                }
            foreach (var (a, b) in touching.Except(_touching).ToArray())
            {
                if (a.gameObject.activeInHierarchy) a.gameObject.SendMessage("OnTriggerEnter2D", b);
                if (b.gameObject.activeInHierarchy) b.gameObject.SendMessage("OnTriggerEnter2D", a);
            }
            _touching = touching;
        }

        /// <summary>The nearest box on a layer in the mask that the ray meets within distance.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            direction = direction.normalized;
            float nearest = distance;
            foreach (var c in Colliders(Engine.Active()).Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                // Slab test: the ray's entry and exit along each axis.
                var b = c.bounds;
                float enter = 0, exit = distance;
                foreach (var (o, d, min, max) in new[] { (origin.x, direction.x, b.min.x, b.max.x), (origin.y, direction.y, b.min.y, b.max.y) })
                {
                    if (Math.Abs(d) < 1e-6f)
                    {
                        if (o < min || o > max) exit = -1;
                        continue;
                    }
                    float t1 = (min - o) / d, t2 = (max - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= exit && enter <= nearest)
                {
                    nearest = enter;
                    hit.collider = c;
                }
            }
            return hit;
        }
    }
}
