// Stand-in for the Unity engine's physics, kept plain: world-axis boxes, rigidbodies that move
// and are pushed out of static boxes, trigger enter and exit messages, and raycasts.
using System.Collections.Generic;

namespace UnityEngine
{
    public class PhysicMaterial : Object { }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public PhysicMaterial material;

        public abstract Bounds bounds { get; }

        // The body this collider moves with: the nearest rigidbody on it or above it.
        internal Rigidbody attachedRigidbody
        {
            get
            {
                Rigidbody body = null;
                for (Transform t = transform; body == null && t != null; t = t.parent)
                    body = t.GetComponent<Rigidbody>();
                return body;
            }
        }
    }

    public class BoxCollider : Collider
    {
        /// <summary>
        /// The box is centred on the transform's position and sized by its lossy scale, with
        /// rotation ignored and no center or size of its own; in Unity, a BoxCollider's center and
        /// size fields set the box, and its bounds enclose the box after rotation.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, freezeRotation;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += mode == ForceMode.Force ? force * (Time.fixedDeltaTime / mass) : force;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }

        public void AddTorque(Vector3 torque)
        {
            // Torque is divided by mass alone, while Unity divides it by the body's inertia
            // tensor, so turning here does not depend on the body's shape.
            angularVelocity += torque * (Time.fixedDeltaTime / mass);
        }
    }

    public static class Physics
    {
        private const float kGravity = -9.81f, kFriction = 0.6f, kMaxAngularVelocity = 7f;
        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { _touching.Clear(); }

        private static List<Collider> ActiveColliders()
        {
            return new List<Object>(Object.FindObjectsOfType(typeof(Collider))).ConvertAll(o => (Collider)o);
        }

        internal static void Step(float dt)
        {
            List<Collider> colliders = ActiveColliders();
            Dictionary<Collider, Rigidbody> bodyOf = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in colliders) bodyOf[c] = c.attachedRigidbody;

            foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody)))
            {
                if (body.useGravity) body.velocity += new Vector3(0, kGravity * dt, 0);
                body.velocity *= Mathf.Max(0f, 1f - body.drag * dt);
                body.angularVelocity *= Mathf.Max(0f, 1f - body.angularDrag * dt);
                if (body.angularVelocity.magnitude > kMaxAngularVelocity) body.angularVelocity = body.angularVelocity.normalized * kMaxAngularVelocity;
                body.transform.position += body.velocity * dt;
                if (!body.freezeRotation && body.angularVelocity.magnitude > 0)
                    body.transform.rotation = Quaternion.AngleAxis(body.angularVelocity.magnitude * dt * Mathf.Rad2Deg, body.angularVelocity) * body.transform.rotation;

                // Only colliders with no body push a body out, so two bodies pass through each
                // other here, while Unity's non-trigger rigidbodies collide with one another.
                foreach (Collider box in colliders)
                    if (!box.isTrigger && bodyOf[box] == body)
                        foreach (Collider wall in colliders)
                            if (!wall.isTrigger && bodyOf[wall] == null) PushOut(body, box, wall, dt);
            }

            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && bodyOf[a] != bodyOf[b] && a.bounds.Intersects(b.bounds))
                        touching.Add((a, b));
                }

            HashSet<(Collider, Collider)> before = _touching;
            _touching = touching;
            foreach ((Collider a, Collider b) in touching)
                if (!before.Contains((a, b))) Message(a, b, "OnTriggerEnter");
            foreach ((Collider a, Collider b) in before)
                if (!touching.Contains((a, b)) && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                    Message(a, b, "OnTriggerExit");
        }

        private static void Message(Collider a, Collider b, string method)
        {
            a.gameObject.SendMessage(method, b, SendMessageOptions.DontRequireReceiver);
            b.gameObject.SendMessage(method, a, SendMessageOptions.DontRequireReceiver);
        }

        // Moves the body out of a static box along the axis of least overlap; resting on top of
        // one, its sliding is slowed by friction.
        private static void PushOut(Rigidbody body, Collider box, Collider wall, float dt)
        {
            Bounds a = box.bounds, s = wall.bounds;
            if (!a.Intersects(s)) return;
            int axis = 0;
            float depth = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float d = Mathf.Min(a.max[i] - s.min[i], s.max[i] - a.min[i]);
                if (d < depth) { depth = d; axis = i; }
            }
            float sign = a.center[axis] < s.center[axis] ? -1f : 1f;
            Vector3 move = Vector3.zero, v = body.velocity;
            move[axis] = sign * depth;
            body.transform.position += move;
            if (v[axis] * sign < 0) v[axis] = 0;
            if (axis == 1 && sign > 0)
            {
                Vector3 slide = new Vector3(v.x, 0, v.z);
                float speed = slide.magnitude;
                slide = speed > 0 ? slide * (Mathf.Max(0f, speed + kGravity * kFriction * dt) / speed) : slide;
                v = new Vector3(slide.x, v.y, slide.z);
            }
            body.velocity = v;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float nearest = distance;
            foreach (Collider c in ActiveColliders())
            {
                Bounds b = c.bounds;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || b.Contains(ray.origin)) continue;
                float enter = 0f, exit = float.MaxValue;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (ray.direction[i] == 0)
                    {
                        if (ray.origin[i] < b.min[i] || ray.origin[i] > b.max[i]) exit = -1f;
                        continue;
                    }
                    float t1 = (b.min[i] - ray.origin[i]) / ray.direction[i], t2 = (b.max[i] - ray.origin[i]) / ray.direction[i];
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (enter <= exit && enter <= nearest)
                {
                    nearest = enter;
                    hitInfo = new RaycastHit { collider = c, distance = enter, point = ray.origin + ray.direction * enter };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
