// Stand-in for the Unity engine's physics: axis-aligned box colliders (rotation ignored),
// rigid bodies with gravity, forces and push-out from solid colliders, trigger enter and stay
// messages, and ray casts against the boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// An axis-aligned box at the object's position that ignores rotation and scale, whereas
        /// Unity's bounds enclose the rotated and scaled collider.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position + center, size); } }
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r) return r; }
                return null;
            }
        }
        internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        /// <summary>A box added beside a mesh takes the mesh's bounds.</summary>
        internal override void Attached()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter && filter.mesh)
            {
                Bounds b = filter.mesh.bounds;
                center = b.center;
                size = b.size;
            }
        }
    }

    public class Collision
    {
        public Collider collider;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
        public Transform transform { get { return collider ? collider.transform : null; } }
    }

    public class Rigidbody : Component
    {
        private Vector3 bodyVelocity, movedVelocity, lastPosition;
        private float lastTime = -1;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1;
        public RigidbodyInterpolation interpolation;

        /// <summary>A kinematic body reports the speed it is moved at.</summary>
        public Vector3 velocity { get { return isKinematic ? movedVelocity : bodyVelocity; } set { bodyVelocity = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: bodyVelocity += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: bodyVelocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: bodyVelocity += force / mass; break;
                default: bodyVelocity += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }

        /// <summary>Pushes away from the point, less with distance, none beyond the radius.</summary>
        public void AddExplosionForce(float force, Vector3 position, float radius)
        {
            Vector3 away = transform.position - position;
            float falloff = 1 - away.magnitude / radius;
            // Applied as an impulse, whereas Unity's AddExplosionForce defaults to ForceMode.Force
            // and also takes an upward modifier.
            if (falloff > 0) AddForce((away == Vector3.zero ? Vector3.up : away.normalized) * force * falloff, ForceMode.Impulse);
        }

        internal void Step(float dt, List<Collider> solids)
        {
            if (isKinematic)
            {
                // Moved by scripts once a frame: the speed is measured from frame to frame.
                if (Time.time > lastTime)
                {
                    movedVelocity = lastTime >= 0 ? (transform.position - lastPosition) / (Time.time - lastTime) : Vector3.zero;
                    lastPosition = transform.position;
                    lastTime = Time.time;
                }
                return;
            }
            transform.position += bodyVelocity * dt;
            Collider own = GetComponent<Collider>();
            if (own && own.Live && !own.isTrigger)
                foreach (Collider other in solids)
                    if (other.Live && other.attachedRigidbody != this) PushOut(own, other, dt);
            // Gravity is fixed at 9.81 downward, whereas Unity uses Physics.gravity.
            if (useGravity) bodyVelocity.y -= 9.81f * dt;
        }

        /// <summary>Moves the body out of the other box along the shallowest axis.</summary>
        private void PushOut(Collider own, Collider other, float dt)
        {
            Bounds a = own.bounds, b = other.bounds;
            if (!a.Intersects(b)) return;
            float[] depth = {
                Mathf.Min(a.max.x - b.min.x, b.max.x - a.min.x),
                Mathf.Min(a.max.y - b.min.y, b.max.y - a.min.y),
                Mathf.Min(a.max.z - b.min.z, b.max.z - a.min.z) };
            int axis = depth[0] < depth[1] ? (depth[0] < depth[2] ? 0 : 2) : (depth[1] < depth[2] ? 1 : 2);
            float sign = (axis == 0 ? a.center.x - b.center.x : axis == 1 ? a.center.y - b.center.y : a.center.z - b.center.z) >= 0 ? 1 : -1;
            Vector3 n = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
            transform.position += n * (sign * depth[axis]);
            if (axis == 0 && bodyVelocity.x * sign < 0) bodyVelocity.x = 0;
            if (axis == 1 && bodyVelocity.y * sign < 0) bodyVelocity.y = 0;
            // Friction: a body resting on a moving kinematic body is carried along.
            Rigidbody carrier = other.attachedRigidbody;
            if (axis == 1 && sign > 0 && carrier && carrier.isKinematic)
                transform.position += new Vector3(carrier.velocity.x, 0, carrier.velocity.z) * dt;
            if (axis == 2 && bodyVelocity.z * sign < 0) bodyVelocity.z = 0;
            // Sends OnCollisionStay on every overlapping step, even the first. Unity sends
            // OnCollisionEnter first and OnCollisionExit when contact ends.
            gameObject.SendMessage("OnCollisionStay", new Collision { collider = other });
            if (other) other.gameObject.SendMessage("OnCollisionStay", new Collision { collider = own });
        }
    }

    public static class LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Enemy", "Wall" };
        public static int NameToLayer(string name) { return System.Array.IndexOf(names, name); }
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { touching.Clear(); }

        private static List<Collider> Live()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject g in Engine.objects.ToArray())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components) if (c is Collider && ((Collider)c).Live) list.Add((Collider)c);
            return list;
        }

        internal static void Step(float dt)
        {
            List<Collider> colliders = Live();
            List<Collider> solids = colliders.Where(c => !c.isTrigger).ToList();
            foreach (GameObject g in Engine.objects.ToArray())
            {
                Rigidbody body = g.activeInHierarchy ? g.GetComponent<Rigidbody>() : null;
                if (body) body.Step(dt, solids);
            }

            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || !a.Live || !b.Live) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((!ra && !rb) || ra == rb || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                    a.gameObject.SendMessage(message, b);
                    if (b) b.gameObject.SendMessage(message, a);
                }
            // Pairs that stop touching are dropped without a message. Unity sends OnTriggerExit
            // for them.
            touching = now;
        }

        /// <summary>The nearest box along the ray; a box that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = distance;
            bool found = false;
            // Tests every live collider, including triggers and objects on the Ignore Raycast
            // layer. Unity's default raycast skips that layer.
            foreach (Collider c in Live())
            {
                Bounds b = c.bounds;
                if (b.Contains(origin)) continue;
                float tMin = 0, tMax = best;
                Vector3 normal = Vector3.zero;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                    float v = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                    float lo = axis == 0 ? b.min.x : axis == 1 ? b.min.y : b.min.z;
                    float hi = axis == 0 ? b.max.x : axis == 1 ? b.max.y : b.max.z;
                    if (Mathf.Abs(v) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > tMin)
                    {
                        tMin = t1;
                        Vector3 axisVector = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
                        normal = v > 0 ? -axisVector : axisVector;
                    }
                    tMax = Mathf.Min(tMax, t2);
                    miss = tMin > tMax;
                }
                if (miss || tMin > best) continue;
                best = tMin;
                found = true;
                hitInfo = new RaycastHit { collider = c, distance = tMin, point = origin + d * tMin, normal = normal };
            }
            return found;
        }
    }
}
