// Stand-in for Unity's trigger contacts: after each fixed step, every pair of enabled colliders on live objects
// where one is a trigger and one has a Rigidbody (on it or a parent) gets OnTriggerEnter / OnTriggerStay /
// OnTriggerExit (the other collider as argument) by their world boxes overlapping.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Physics
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Step()
        {
            var all = Engine.AllSceneObjects().Where(g => g.Live).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.GetComponentInParent<Rigidbody>(), rb = b.GetComponentInParent<Rigidbody>();
                    if (!(a.isTrigger || b.isTrigger) || (ra == null && rb == null) || (ra != null && ra == rb)) continue;
                    if (a.bounds.Intersects(b.bounds)) now.Add((a, b));
                }
            foreach (var p in now.ToArray()) Tell(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var p in touching.Where(p => !now.Contains(p) && all.Contains(p.Item1) && all.Contains(p.Item2)).ToArray()) Tell(p, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Tell((Collider a, Collider b) p, string message)
        {
            foreach (var (self, other) in new[] { (p.a, p.b), (p.b, p.a) })
            {
                if (self.destroyed || other.destroyed) continue;
                var body = self.GetComponentInParent<Rigidbody>();
                Engine.Send(self.gameObject, message, other);
                if (body != null && body.gameObject != self.gameObject) Engine.Send(body.gameObject, message, other);
            }
        }
    }
}
