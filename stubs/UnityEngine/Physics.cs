// Stand-in for the Unity engine, not the engine: plain sphere and box physics (raycasts, rigidbodies
// moved by velocity and gravity, OnCollisionEnter when colliders start to overlap) and the camera's rays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    /// <summary>
    /// Imitates Unity physics with sphere and box colliders. Step moves rigidbodies by velocity and
    /// gravity, checks each body's path for new overlaps, and sends OnCollisionEnter to both sides.
    /// Raycast tests every enabled non-trigger collider, and Camera turns screen points into rays.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct Ray {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class ContactPoint {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision {
        public ContactPoint[] contacts { get; internal set; }
        public Collider collider { get { return contacts[0].otherCollider; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public abstract class Collider : Component {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; }
                return null;
            }
        }
        internal abstract Vector3 ClosestPoint(Vector3 p);
        internal abstract bool Raycast(Ray ray, out float distance);
        internal abstract float extent { get; }
    }

    public class SphereCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f;
        private Vector3 worldCenter { get { return transform.TransformPoint(center); } }
        private float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
        internal override float extent { get { return worldRadius; } }
        internal override Vector3 ClosestPoint(Vector3 p) {
            Vector3 d = p - worldCenter;
            return d.magnitude <= worldRadius ? p : worldCenter + d.normalized * worldRadius;
        }
        internal override bool Raycast(Ray ray, out float distance) {
            Vector3 oc = ray.origin - worldCenter;
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - worldRadius * worldRadius;
            float disc = b * b - c;
            distance = 0;
            if (disc < 0) return false;
            distance = -b - Mathf.Sqrt(disc);
            if (distance < 0) distance = -b + Mathf.Sqrt(disc);
            return distance >= 0;
        }
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        private Vector3 half { get { return Vector3.Scale(size * 0.5f, transform.lossyScale); } }
        internal override float extent { get { Vector3 h = half; return Mathf.Min(Mathf.Abs(h.x), Mathf.Abs(h.y), Mathf.Abs(h.z)); } }
        private Vector3 ToLocal(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - transform.TransformPoint(center)); }
        internal override Vector3 ClosestPoint(Vector3 p) {
            Vector3 l = ToLocal(p), h = half;
            l = new Vector3(Mathf.Clamp(l.x, -Mathf.Abs(h.x), Mathf.Abs(h.x)), Mathf.Clamp(l.y, -Mathf.Abs(h.y), Mathf.Abs(h.y)), Mathf.Clamp(l.z, -Mathf.Abs(h.z), Mathf.Abs(h.z)));
            return transform.TransformPoint(center) + transform.rotation * l;
        }
        internal override bool Raycast(Ray ray, out float distance) {
            Vector3 o = ToLocal(ray.origin), d = Quaternion.Inverse(transform.rotation) * ray.direction, h = half;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            distance = 0;
            for (int i = 0; i < 3; i++) {
                float e = Mathf.Abs(h[i]);
                if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < -e || o[i] > e) return false; continue; }
                float t1 = (-e - o[i]) / d[i], t2 = (e - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || far < 0) return false;
            distance = near >= 0 ? near : far;
            return true;
        }
    }

    public class Rigidbody : Component {
        public Vector3 velocity;
        public bool useGravity = true, isKinematic;
        public float mass = 1f;
        [NonSerialized] internal Vector3 lastPosition;
        [NonSerialized] internal bool moved;

        public void AddForce(Vector3 force, ForceMode mode) {
            velocity += mode == ForceMode.Impulse ? force / mass : mode == ForceMode.VelocityChange ? force : force * Time.fixedDeltaTime / (mode == ForceMode.Force ? mass : 1f);
        }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = transform.position - from;
            float distance = dir.magnitude;
            if (explosionRadius > 0 && distance > explosionRadius) return;
            float falloff = explosionRadius > 0 ? 1f - distance / explosionRadius : 1f;
            AddForce((distance > 0 ? dir / distance : Vector3.up) * explosionForce * falloff, mode);
        }
    }

    public static class Physics {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) {
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }

        private static IEnumerable<Collider> Live() {
            return EngineHost.LiveComponents<Collider>().Where(c => c.enabled);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
            hitInfo = new RaycastHit();
            float best = distance;
            bool found = false;
            foreach (Collider c in Live()) {
                float d;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.isTrigger || !c.Raycast(ray, out d) || d > best) continue;
                best = d;
                found = true;
                Vector3 point = ray.GetPoint(d);
                // The normal is the reversed ray direction here, unlike Unity, which reports the
                // surface normal at the hit point.
                hitInfo = new RaycastHit { point = point, distance = d, collider = c, normal = -ray.direction };
            }
            return found;
        }

        private static bool Overlap(Collider a, Collider b, out Vector3 point) {
            Vector3 ca = a.ClosestPoint(b.transform.position);
            point = b.ClosestPoint(ca);
            return (a.ClosestPoint(point) - point).sqrMagnitude < 1e-6f;
        }

        // One fixed step: moves the bodies, then reports the pairs that started to overlap.
        internal static void Step(float dt) {
            Rigidbody[] bodies = EngineHost.LiveComponents<Rigidbody>().ToArray();
            foreach (Rigidbody r in bodies) {
                if (!r.moved) { r.lastPosition = r.transform.position; r.moved = true; }
                if (r.isKinematic) continue;
                if (r.useGravity) r.velocity += gravity * dt;
                // Bodies only move here and never bounce off or push each other, unlike Unity,
                // which resolves contacts and rotates bodies.
                r.transform.position += r.velocity * dt;
            }
            Collider[] colliders = Live().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            var events = new List<(Collider, Collider, Vector3)>();
            foreach (Rigidbody r in bodies) {
                Vector3 end = r.transform.position, start = r.lastPosition;
                Collider[] own = colliders.Where(c => c.attachedRigidbody == r).ToArray();
                if (own.Length == 0) continue;
                float step = Mathf.Max(0.05f, own.Min(c => c.extent) * 0.5f);
                int samples = Mathf.Clamp(Mathf.CeilToInt((end - start).magnitude / step), 1, 50);
                for (int s = 1; s <= samples; s++) {
                    r.transform.position = Vector3.Lerp(start, end, (float)s / samples);
                    foreach (Collider a in own)
                        foreach (Collider b in colliders) {
                            // Trigger colliders report nothing here, unlike Unity, which sends
                            // OnTriggerEnter. OnCollisionStay and OnCollisionExit are never sent
                            // either.
                            if (b.attachedRigidbody == r || a.isTrigger || b.isTrigger || ignored.Contains((a, b)) || now.Contains((a, b))) continue;
                            Vector3 point;
                            if (!Overlap(a, b, out point)) continue;
                            now.Add((a, b)); now.Add((b, a));
                            if (!touching.Contains((a, b))) events.Add((a, b, point));
                        }
                }
                r.transform.position = end;
                r.lastPosition = end;
            }
            touching = now;
            foreach ((Collider a, Collider b, Vector3 point) in events) {
                Vector3 normal = (a.transform.position - point).normalized;
                Report(a, b, point, normal);
                Report(b, a, point, -normal);
            }
        }
        private static void Report(Collider self, Collider other, Vector3 point, Vector3 normal) {
            if (self.destroyed) return;
            var collision = new Collision { contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } } };
            EngineHost.SendAll(self.gameObject, "OnCollisionEnter", collision);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) EngineHost.SendAll(body.gameObject, "OnCollisionEnter", collision);
        }
    }

    public class Camera : Behaviour {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, orthographicSize = 5f;
        public bool orthographic;

        public static Camera main {
            get {
                GameObject go = EngineHost.SceneObjects().FirstOrDefault(o => o.active && o.tag == "MainCamera" && o.camera != null && o.camera.enabled);
                return go == null ? null : go.camera;
            }
        }

        private float aspect { get { return (float)Screen.width / Screen.height; } }

        // The point at the screen position (pixels, origin bottom left) on the plane screenPoint.z in front.
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            return transform.position + transform.rotation * ViewOffset(position, position.z);
        }
        public Ray ScreenPointToRay(Vector3 position) {
            if (orthographic) {
                Vector3 o = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            Vector3 dir = transform.rotation * ViewOffset(position, 1f);
            // The ray starts at the camera position here, unlike Unity, whose ray starts on the
            // near clip plane.
            return new Ray(transform.position, dir);
        }
        private Vector3 ViewOffset(Vector3 position, float z) {
            float nx = position.x / Screen.width * 2f - 1f, ny = position.y / Screen.height * 2f - 1f;
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector3(nx * halfHeight * aspect, ny * halfHeight, z);
        }
    }
}
