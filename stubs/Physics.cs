// Stand-in for Unity's physics: upright capsule and axis-aligned box colliders, ray and overlap
// queries, and rigid bodies that fall under gravity until they meet a solid collider.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Ray, overlap and fall queries run against the live colliders in the host's list, with each
    /// shape measured through its distance functions; each query scans the whole list.
    /// </summary>
    public struct RaycastHit {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public struct ContactPoint {
        public Vector3 point, normal;
    }

    public class Collision {
        public ContactPoint[] contacts;
    }

    public abstract class Collider : Behaviour {
        public Vector3 center;
        public bool isTrigger;

        internal Vector3 WorldCenter {
            get { return transform.position + transform.rotation * center; }
        }

        /// <summary>Distance from a point to the shape, 0 inside.</summary>
        internal abstract float Distance(Vector3 p);
        internal abstract Vector3 ClosestPoint(Vector3 p);
        internal abstract bool RayHit(Vector3 origin, Vector3 dir, out float t, out Vector3 normal);

        /// <summary>Distance from the segment a-b to the shape.</summary>
        internal float Distance(Vector3 a, Vector3 b) {
            return Nearest(a, b, Distance);
        }

        /// <summary>The least of a convex distance along the segment a-b, by ternary search.</summary>
        internal static float Nearest(Vector3 a, Vector3 b, Func<Vector3, float> distance) {
            float lo = 0, hi = 1;
            for (int i = 0; i < 40; i++) {
                float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (distance(Vector3.Lerp(a, b, m1)) <= distance(Vector3.Lerp(a, b, m2))) hi = m2; else lo = m1;
            }
            return distance(Vector3.Lerp(a, b, lo));
        }

        internal bool Live {
            get { return enabled && gameObject.Live; }
        }
    }

    public class CapsuleCollider : Collider {
        public float radius = 0.5f, height = 2f;

        internal void Segment(out Vector3 a, out Vector3 b) {
            // The capsule always stands along world up, from the collider's center turned by the
            // transform but not scaled, while Unity uses the collider's direction axis and the
            // transform's rotation and scale.
            float half = Math.Max(height / 2 - radius, 0);
            a = WorldCenter + Vector3.up * half;
            b = WorldCenter - Vector3.up * half;
        }

        internal static Vector3 OnSegment(Vector3 p, Vector3 a, Vector3 b) {
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp(Vector3.Dot(p - a, ab) / ab.sqrMagnitude, 0, 1);
            return a + ab * t;
        }

        internal override float Distance(Vector3 p) {
            Segment(out Vector3 a, out Vector3 b);
            return Math.Max(Vector3.Distance(p, OnSegment(p, a, b)) - radius, 0);
        }

        internal override Vector3 ClosestPoint(Vector3 p) {
            Segment(out Vector3 a, out Vector3 b);
            Vector3 s = OnSegment(p, a, b);
            return Distance(p) == 0 ? p : s + (p - s).normalized * radius;
        }

        internal override bool RayHit(Vector3 o, Vector3 d, out float t, out Vector3 normal) {
            Segment(out Vector3 a, out Vector3 b);
            t = float.MaxValue;
            // The side: a circle in the horizontal plane, between the two end points.
            float qa = d.x * d.x + d.z * d.z;
            Vector3 m = o - b;
            if (qa > 1e-9f) {
                float qb = 2 * (m.x * d.x + m.z * d.z), qc = m.x * m.x + m.z * m.z - radius * radius, disc = qb * qb - 4 * qa * qc;
                if (disc >= 0) {
                    float s = (-qb - (float)Math.Sqrt(disc)) / (2 * qa), y = o.y + d.y * s;
                    if (s >= 0 && y >= b.y && y <= a.y) t = s;
                }
            }
            // The two end spheres.
            foreach (Vector3 c in new[] { a, b }) {
                Vector3 oc = o - c;
                float hb = Vector3.Dot(oc, d), hc = oc.sqrMagnitude - radius * radius, h = hb * hb - hc;
                if (h >= 0) {
                    float s = -hb - (float)Math.Sqrt(h);
                    if (s >= 0 && s < t) t = s;
                }
            }
            Vector3 hit = o + d * t;
            normal = (hit - OnSegment(hit, a, b)).normalized;
            return t < float.MaxValue;
        }
    }

    public class BoxCollider : Collider {
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Box bounds ignore the transform's rotation and scale, while Unity's box turns and scales
        /// with its transform.
        /// </summary>
        Vector3 Min { get { return transform.position + center - size / 2; } }
        Vector3 Max { get { return transform.position + center + size / 2; } }

        internal override Vector3 ClosestPoint(Vector3 p) {
            Vector3 min = Min, max = Max;
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }

        internal override float Distance(Vector3 p) {
            return Vector3.Distance(p, ClosestPoint(p));
        }

        internal override bool RayHit(Vector3 o, Vector3 d, out float t, out Vector3 normal) {
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z };
            Vector3 min = Min, max = Max;
            float[] mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            float near = 0, far = float.MaxValue;
            int axis = 0;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(ds[i]) < 1e-9f) {
                    if (os[i] < mins[i] || os[i] > maxs[i]) { t = 0; return false; }
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                if (Math.Min(t1, t2) > near) {
                    near = Math.Min(t1, t2);
                    axis = i;
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            t = near;
            float[] n = new float[3];
            n[axis] = ds[axis] > 0 ? -1 : 1;
            normal = new Vector3(n[0], n[1], n[2]);
            return near <= far;
        }
    }

    public static class Physics {
        static IEnumerable<Collider> Live() {
            return Host.colliders.Where(c => c.Live).ToList();
        }

        /// <summary>The nearest collider along the ray, skipping one that holds the origin.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            Vector3 dir = direction.normalized;
            // Every layer is tested here, while Unity's Raycast without a layer mask skips the
            // Ignore Raycast layer.
            foreach (Collider c in Live()) {
                if (c.Distance(origin) == 0) continue;
                if (c.RayHit(origin, dir, out float t, out Vector3 normal) && t <= maxDistance && t < hitInfo.distance)
                    hitInfo = new RaycastHit { point = origin + dir * t, normal = normal, distance = t, collider = c };
            }
            return hitInfo.collider != null;
        }

        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask) {
            return Fill(results, layerMask, c => c is CapsuleCollider cap ? SegmentToCapsule(point0, point1, cap) <= radius : c.Distance(point0, point1) <= radius);
        }

        /// <summary>The box turned by its orientation: capsules are tested in the box's own frame.</summary>
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask) {
            Quaternion inverse = Quaternion.Inverse(orientation);
            return Fill(results, layerMask, c => {
                // A collider other than a capsule is reduced to its center point, so a box
                // collider counts only when its center lies in the overlap box, while Unity tests
                // the whole shape.
                Vector3 a = c.WorldCenter, b = a;
                float r = 0;
                if (c is CapsuleCollider cap) {
                    cap.Segment(out a, out b);
                    r = cap.radius;
                }
                a = inverse * (a - center);
                b = inverse * (b - center);
                return new Box(halfExtents).Distance(a, b) <= r;
            });
        }

        static int Fill(Collider[] results, int layerMask, Func<Collider, bool> meets) {
            int count = 0;
            foreach (Collider c in Live()) {
                if (count >= results.Length) break;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && meets(c)) results[count++] = c;
            }
            return count;
        }

        static float SegmentToCapsule(Vector3 a, Vector3 b, CapsuleCollider cap) {
            cap.Segment(out Vector3 c, out Vector3 d);
            return Math.Max(Collider.Nearest(a, b, p => Vector3.Distance(p, CapsuleCollider.OnSegment(p, c, d))) - cap.radius, 0);
        }

        internal static bool Meets(Collider a, Collider b) {
            if (a is CapsuleCollider cap) {
                cap.Segment(out Vector3 p, out Vector3 q);
                return (b is CapsuleCollider other ? SegmentToCapsule(p, q, other) : b.Distance(p, q)) <= cap.radius;
            }
            return b is CapsuleCollider ? Meets(b, a) : a.Distance(b.ClosestPoint(a.WorldCenter)) == 0;
        }

        /// <summary>A box around the origin, for the turned overlap box.</summary>
        class Box : BoxCollider {
            Vector3 half;

            public Box(Vector3 half) {
                this.half = half;
            }

            internal override Vector3 ClosestPoint(Vector3 p) {
                return new Vector3(Mathf.Clamp(p.x, -half.x, half.x), Mathf.Clamp(p.y, -half.y, half.y), Mathf.Clamp(p.z, -half.z, half.z));
            }
        }
    }

    public class Rigidbody : Component {
        public bool isKinematic, useGravity = true;
        private Vector3 velocity;
        private bool touching;

        /// <summary>One fixed step: falls, and stops at the first solid collider, which it reports once.</summary>
        internal void Step(float dt) {
            Collider own = GetComponent<Collider>();
            if (isKinematic || !useGravity || own == null) return;
            Vector3 from = transform.position;
            velocity += Vector3.down * 9.81f * dt;
            transform.position = from + velocity * dt;
            Collider hit = Host.colliders.FirstOrDefault(c => c.Live && !c.isTrigger && c.gameObject != gameObject && Physics.Meets(own, c));
            if (hit == null) {
                touching = false;
                return;
            }
            transform.position = from;
            velocity = Vector3.zero;
            if (touching) return;
            touching = true;
            // The contact normal is always up and the body halts at its previous position, while
            // Unity reports the surface normal and resolves the contact rather than stopping the
            // fall.
            Collision collision = new Collision { contacts = new[] { new ContactPoint { point = hit.ClosestPoint(from), normal = Vector3.up } } };
            gameObject.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
        }
    }
}
