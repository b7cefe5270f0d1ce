// Stand-in for the Unity engine: 2D box colliders, Physics2D.Raycast and OnTriggerEnter2D on overlap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        internal bool Contains(Vector2 p, Vector2 half)
        {
            Vector3 c = transform.position;
            Vector2 h = Half;
            // Unity's BoxCollider2D rotates with its transform and has its own size and offset;
            // this stub ignores rotation and always sizes the box from the lossy scale alone.
            return Math.Abs(p.x - c.x) <= h.x + half.x && Math.Abs(p.y - c.y) <= h.y + half.y;
        }
        internal Vector2 Half { get { Vector3 s = transform.Lossy; return new Vector2(Math.Abs(s.x) / 2, Math.Abs(s.y) / 2); } }
    }

    public class BoxCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Active() => EngineHost.objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled && !c.destroyed).ToList();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) =>
            new RaycastHit2D { collider = Active().FirstOrDefault(c => c.Contains(origin, Vector2.zero)) };

        internal static void Simulate()
        {
            List<Collider2D> all = Active();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var enter = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    // Unity sends OnTriggerEnter2D only when a trigger collider and a Rigidbody2D
                    // are involved; this stub sends it for any overlapping pair, and nothing is
                    // ever sent on exit.
                    if (a.gameObject == b.gameObject || !a.Contains(b.transform.position, b.Half)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) enter.Add((a, b));
                }
            touching = now;
            foreach (var (a, b) in enter)
            {
                Tell(a, b);
                Tell(b, a);
            }
        }

        static void Tell(Collider2D self, Collider2D other)
        {
            if (!self || !other) return;
            foreach (MonoBehaviour mb in self.gameObject.components.OfType<MonoBehaviour>().ToList()) EngineHost.Send(mb, "OnTriggerEnter2D", other);
        }
    }
}
