// A stand-in for Unity's physics, as much as the game's scripts ask of it: Unity is not on these
// machines. Colliders are spheres, the ground is flat at y = 0, and nothing is simulated as a body.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal abstract float Radius { get; }
        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;
        internal Vector3 Center => transform.position;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius;

        /// <summary>Whether the last Move ended on the ground.</summary>
        public bool isGrounded { get; private set; }

        /// <summary>Moves by motion and rests on the ground at y = 0.</summary>
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            Vector3 position = transform.position + motion;
            isGrounded = position.y <= 0f;
            if (isGrounded) position.y = 0f;
            transform.position = position;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // The controller and trigger pairs that overlapped on the last frame.
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        private static IEnumerable<Collider> LiveColliders() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        private static bool Overlap(Collider a, Collider b) => Vector3.Distance(a.Center, b.Center) <= a.Radius + b.Radius;

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            int count = 0;
            foreach (Collider c in LiveColliders())
            {
                if (count == results.Length) break;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                if (Vector3.Distance(position, c.Center) <= radius + c.Radius) results[count++] = c;
            }
            return count;
        }

        /// <summary>
        /// A controller that comes to overlap an enabled trigger, or whose trigger is enabled while
        /// they overlap, sends OnTriggerEnter to the scripts of both objects, once per entry.
        /// </summary>
        internal static void SendTriggers()
        {
            List<Collider> live = LiveColliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (CharacterController controller in live.OfType<CharacterController>())
                foreach (Collider trigger in live.Where(c => c.isTrigger && c.gameObject != controller.gameObject))
                    if (Overlap(controller, trigger)) now.Add((controller, trigger));

            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach ((Collider controller, Collider trigger) in now.Where(p => !before.Contains(p)).ToList())
            {
                if (!controller.Live || !trigger.Live) continue;
                foreach (MonoBehaviour mb in controller.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnTriggerEnter", trigger);
                foreach (MonoBehaviour mb in trigger.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnTriggerEnter", controller);
            }
        }
    }
}
