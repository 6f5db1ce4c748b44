// Stand-in for the Unity engine: 2D physics with circle colliders and named layers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Imitates Unity's 2D physics, with circle colliders only.
    /// </summary>
    public class Collider2D : Component { }

    /// <summary>A circle of the given radius at its object's position.</summary>
    public class CircleCollider2D : Collider2D {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D {
        public Collider2D collider;
    }

    public struct LayerMask {
        /// <summary>
        /// Only these three names exist, at indices 0 to 2; in Unity, indices 1 and 2 are built-in
        /// layers.
        /// </summary>
        private static readonly string[] _layers = { "Default", "Player", "Enemy" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(_layers, layerName);
    }

    public static class Physics2D {
        private static IEnumerable<CircleCollider2D> Colliders(int layerMask) =>
            Engine.ActiveComponents<CircleCollider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);

        private static bool Overlap(CircleCollider2D c, Vector2 point, float radius) =>
            ((Vector2)c.transform.position - point).magnitude <= c.radius + radius;

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => Overlap(c, point, radius)).ToArray();

        /// <summary>The nearest collider that the segment from origin along direction meets.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
            Vector2 d = direction.normalized;
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (CircleCollider2D c in Colliders(layerMask)) {
                Vector2 f = origin - (Vector2)c.transform.position;
                float b = f.x * d.x + f.y * d.y, inside = f.x * f.x + f.y * f.y - c.radius * c.radius;
                float disc = b * b - inside;
                float t = inside <= 0 ? 0 : disc < 0 ? -1 : -b - MathF.Sqrt(disc);
                if (t >= 0 && t <= distance && t < nearest) {
                    nearest = t;
                    hit.collider = c;
                }
            }
            return hit;
        }

        /// <summary>Calls OnTriggerStay2D of each active behaviour for every other collider that overlaps its own.</summary>
        internal static void SendTriggers() {
            foreach (MonoBehaviour b in Engine.Behaviours()) {
                MethodInfo m = Engine.Method(b.GetType(), "OnTriggerStay2D", typeof(Collider2D));
                if (m == null) {
                    continue;
                }
                foreach (CircleCollider2D own in b.gameObject.components.OfType<CircleCollider2D>().ToList()) {
                    foreach (CircleCollider2D other in Colliders(~0).Where(o => o.gameObject != b.gameObject).ToList()) {
                        if (b.gameObject.activeInHierarchy && other.gameObject.activeInHierarchy && Overlap(other, own.transform.position, own.radius)) {
                            m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, new object[] { other }, null);
                        }
                    }
                }
            }
        }
    }
}
