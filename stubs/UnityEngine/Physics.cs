// A plain stand-in for the Unity engine: 2D bodies and colliders that overlap by their bounds, the
// collision and trigger messages, push-out, FixedJoint2D, both raycasts and the camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Bodies here have no velocity, mass or gravity and move only by MovePosition or by
        /// push-out in Step, unlike Unity, where a dynamic body falls and is driven by forces.
        /// </summary>
        public RigidbodyType2D bodyType;
        internal Vector2? target;
        public void MovePosition(Vector2 position) => target = position;
        internal bool isDynamic => bodyType == RigidbodyType2D.Dynamic;
    }

    public class FixedJoint2D : Component
    {
        public Rigidbody2D connectedBody;
        internal Vector3? offset;
    }

    public abstract class Collider2D : Component
    {
        public bool isTrigger;
        protected abstract Vector2 size { get; }
        /// <summary>
        /// Bounds ignore the transform's scale and have no collider offset here, unlike Unity,
        /// whose collider bounds scale with the transform.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, size);
        internal Rigidbody2D body => GetComponent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 boxSize = new Vector2(1, 1);
        protected override Vector2 size => boxSize;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        protected override Vector2 size => new Vector2(radius * 2, radius * 2);
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 capsuleSize = new Vector2(1, 1);
        protected override Vector2 size => capsuleSize;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        internal ContactPoint2D contact;
        /// <summary>
        /// The index is ignored and the single stored contact is returned, unlike Unity, which can
        /// report several contacts.
        /// </summary>
        public ContactPoint2D GetContact(int index) => contact;
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> overlaps = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Moves the bodies, keeps joints, then finds new overlaps and sends their messages.</summary>
        internal static void Step()
        {
            var joints = Engine.components.OfType<FixedJoint2D>().Where(j => !j.destroyed && j.connectedBody).ToList();
            foreach (var joint in joints)
            {
                joint.offset ??= joint.transform.position - joint.connectedBody.transform.position;
            }
            foreach (var body in Engine.components.OfType<Rigidbody2D>().Where(b => b.target.HasValue))
            {
                body.transform.position = new Vector3(body.target.Value.x, body.target.Value.y, body.transform.position.z);
                body.target = null;
            }
            foreach (var joint in joints)
            {
                joint.transform.position = joint.connectedBody.transform.position + joint.offset.Value;
            }

            overlaps.RemoveWhere(pair => pair.Item1.destroyed || pair.Item2.destroyed);
            var colliders = Engine.components.OfType<Collider2D>().Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
            var bodies = colliders.Select(c => c.body).ToList();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Touch(colliders[i], colliders[j], bodies[i], bodies[j], joints);
                }
            }
        }

        static void Touch(Collider2D a, Collider2D b, Rigidbody2D bodyA, Rigidbody2D bodyB, List<FixedJoint2D> joints)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            bool dynamic = bodyA && bodyA.isDynamic || bodyB && bodyB.isDynamic;
            if (!bodyA && !bodyB || !trigger && !dynamic || a.gameObject == b.gameObject)
            {
                return;
            }
            Bounds boundsA = a.bounds, boundsB = b.bounds;
            float overlapX = Math.Min(boundsA.max.x, boundsB.max.x) - Math.Max(boundsA.min.x, boundsB.min.x);
            float overlapY = Math.Min(boundsA.max.y, boundsB.max.y) - Math.Max(boundsA.min.y, boundsB.min.y);
            if (overlapX <= 0 || overlapY <= 0)
            {
                overlaps.Remove((a, b));
                return;
            }
            // Only entry messages are sent here. A pair that stays gives nothing, and a pair that
            // separates is only dropped from overlaps. Unity also sends OnCollisionStay2D,
            // OnCollisionExit2D, OnTriggerStay2D and OnTriggerExit2D.
            bool isNew = overlaps.Add((a, b));
            if (joints.Any(j => j.gameObject == a.gameObject && j.connectedBody == bodyB || j.gameObject == b.gameObject && j.connectedBody == bodyA))
            {
                return;
            }
            if (trigger)
            {
                if (isNew)
                {
                    Engine.Send(a.gameObject.components, "OnTriggerEnter2D", b);
                    Engine.Send(b.gameObject.components, "OnTriggerEnter2D", a);
                }
                return;
            }
            // The normal points from the other collider to the one that receives it.
            bool alongX = overlapX < overlapY;
            Vector2 normalA = alongX ? new Vector2(Math.Sign(boundsA.center.x - boundsB.center.x), 0) : new Vector2(0, Math.Sign(boundsA.center.y - boundsB.center.y));
            var point = new Vector2(
                (Math.Min(boundsA.max.x, boundsB.max.x) + Math.Max(boundsA.min.x, boundsB.min.x)) / 2,
                (Math.Min(boundsA.max.y, boundsB.max.y) + Math.Max(boundsA.min.y, boundsB.min.y)) / 2);
            // A dynamic body is pushed out of a collider that has no dynamic body.
            if (bodyA && bodyA.isDynamic && !(bodyB && bodyB.isDynamic))
            {
                a.transform.position += (Vector3)(normalA * (alongX ? overlapX : overlapY));
            }
            else if (bodyB && bodyB.isDynamic && !(bodyA && bodyA.isDynamic))
            {
                b.transform.position -= (Vector3)(normalA * (alongX ? overlapX : overlapY));
            }
            if (isNew)
            {
                var contactA = new ContactPoint2D { point = point, normal = normalA };
                var contactB = new ContactPoint2D { point = point, normal = -normalA };
                Engine.Send(a.gameObject.components, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject, contact = contactA });
                Engine.Send(b.gameObject.components, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject, contact = contactB });
            }
        }

        /// <summary>The nearest bounds on the mask's layers that the ray meets.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            float? t = Slab.Nearest<Collider2D>(origin, direction, distance, layerMask, c => c.bounds);
            return t.HasValue ? new RaycastHit2D { point = origin + direction.normalized * t.Value } : new RaycastHit2D();
        }
    }

    /// <summary>Slab test of a ray against axis-aligned bounds: the distance at which it enters, if any.</summary>
    static class Slab
    {
        /// <summary>The distance to the nearest bounds on the mask's layers that the ray meets, if any.</summary>
        internal static float? Nearest<T>(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Func<T, Bounds> bounds) where T : Component
        {
            float? nearest = null;
            foreach (var collider in Engine.components.OfType<T>().Where(c => !c.destroyed && c.gameObject.activeInHierarchy && (layerMask & 1 << c.gameObject.layer) != 0))
            {
                float? t = Enter(origin, direction.normalized, bounds(collider));
                if (t.HasValue && t.Value <= (nearest ?? maxDistance))
                {
                    nearest = t;
                }
            }
            return nearest;
        }

        internal static float? Enter(Vector3 origin, Vector3 direction, Bounds bounds)
        {
            float enter = 0f, exit = float.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] min = { bounds.min.x, bounds.min.y, bounds.min.z }, max = { bounds.max.x, bounds.max.y, bounds.max.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis]) return null;
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis], t2 = (max[axis] - o[axis]) / d[axis];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter <= exit ? enter : (float?)null;
        }
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // The box size is not scaled by the transform and rotation is ignored here, unlike
            // Unity, where a BoxCollider's world box follows the transform.
            float? t = Slab.Nearest<BoxCollider>(origin, direction, maxDistance, layerMask, box => new Bounds(box.transform.position, box.size));
            hitInfo = new RaycastHit { point = t.HasValue ? origin + direction.normalized * t.Value : Vector3.zero };
            return t.HasValue;
        }
    }

    /// <summary>Looks along +z from its position, with no rotation.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        /// <summary>
        /// These sizes are fixed, settable fields in this stub, unlike Unity, where pixelWidth and
        /// pixelHeight are read-only and follow the screen or target texture.
        /// </summary>
        public int pixelWidth = 800;
        public int pixelHeight = 600;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>Plain perspective: z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float halfHeight = screen.z * Mathf.Sin(fieldOfView * Mathf.PI / 360f) / Mathf.Cos(fieldOfView * Mathf.PI / 360f);
            float halfWidth = halfHeight * pixelWidth / pixelHeight;
            return transform.position + new Vector3(
                (screen.x / pixelWidth * 2f - 1f) * halfWidth,
                (screen.y / pixelHeight * 2f - 1f) * halfHeight,
                screen.z);
        }
    }
}
