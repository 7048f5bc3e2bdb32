// Stand-in for UnityEngine's 2D physics: Rigidbody2D, Collider2D (circle, box), DistanceJoint2D, trigger messages (Unity is not on this machine).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public bool simulated = true;
        public bool freezeRotation;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.m_parent) { var rb = t.gameObject.GetComponent<Rigidbody2D>(); if (rb != null) return rb; } return null; }
        }
        internal override void EngineDisable() => Physics2DWorld.ColliderGone(this);
    }
    public sealed class CircleCollider2D : Collider2D { public float radius = 0.5f; }
    public sealed class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; public float edgeRadius; }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }
    public class AnchoredJoint2D : Joint2D
    {
        Vector2 m_connectedAnchor;
        public Vector2 anchor;
        public Vector2 connectedAnchor { get => m_connectedAnchor; set { m_connectedAnchor = value; AnchorSet(); } }
        internal virtual void AnchorSet() { }
    }
    /// <summary>Holds the body on a circle around the connected anchor; the distance is taken from the current one when the joint is enabled or its anchor is set.</summary>
    public sealed class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance = 1f;
        public bool maxDistanceOnly;
        internal Vector2 ConnectedWorld() => connectedBody != null ? (Vector2)connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;
        internal Vector2 AnchorWorld() => transform.TransformPoint(anchor);
        /// <summary>
        /// There is no autoConfigureDistance switch here, so distance is always overwritten with
        /// the current anchor gap when the joint is enabled or connectedAnchor is set, and a
        /// distance assigned before either of those is lost. Unity lets autoConfigureDistance be
        /// turned off to keep a chosen distance.
        /// </summary>
        internal void Configure() { if (gameObject != null) distance = Vector2.Distance(AnchorWorld(), ConnectedWorld()); }
        internal override void AnchorSet() => Configure();
        internal override void EngineEnable() => Configure();
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>The plain 2D physics: bodies move by velocity, distance joints hold their circle, trigger overlaps raise messages.</summary>
    internal static class Physics2DWorld
    {
        static readonly HashSet<(Collider2D, Collider2D)> s_pairs = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => s_pairs.Clear();

        static bool IsLive(Collider2D c) => Object.IsAlive(c) && c.enabled && c.gameObject.activeInHierarchy && (c is CircleCollider2D || c is BoxCollider2D);

        /// <summary>
        /// Bodies here move only by velocity and angular velocity, with no gravity, mass, drag or
        /// collision response. In Unity, a dynamic Rigidbody2D falls under gravity and solid
        /// colliders push each other apart.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var rb in Engine.All<Rigidbody2D>())
            {
                if (!Object.IsAlive(rb) || !rb.simulated || !rb.gameObject.activeInHierarchy) continue;
                if (rb.bodyType == RigidbodyType2D.Static) continue;
                var v = rb.velocity;
                if (v.x != 0 || v.y != 0) { var p = rb.transform.position; rb.transform.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z); }
                if (rb.angularVelocity != 0 && !rb.freezeRotation)
                    rb.transform.Rotate(0, 0, rb.angularVelocity * dt, Space.World);
            }
            foreach (var j in Engine.All<DistanceJoint2D>())
            {
                if (!Object.IsAlive(j) || !j.isActiveAndEnabled) continue;
                var rb = j.attachedRigidbody;
                if (rb == null || !rb.simulated || rb.bodyType == RigidbodyType2D.Static) continue;
                Vector2 c = j.ConnectedWorld(), a = j.AnchorWorld();
                var d = a - c; float len = d.magnitude;
                if (len < 1e-6f) continue;
                if (j.maxDistanceOnly && len <= j.distance) continue;
                var dir = d / len;
                var shift = dir * (j.distance - len);
                var p = rb.transform.position; rb.transform.position = new Vector3(p.x + shift.x, p.y + shift.y, p.z);
                var v = rb.velocity; float speed = v.magnitude;
                var tangent = v - Vector2.Dot(v, dir) * dir;
                if (tangent.sqrMagnitude > 1e-12f) rb.velocity = tangent.normalized * speed;
            }
            Triggers();
        }

        static void Triggers()
        {
            var cols = Engine.All<Collider2D>().Where(IsLive).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Length; i++)
                for (int k = i + 1; k < cols.Length; k++)
                {
                    Collider2D a = cols[i], b = cols[k];
                    var ra = a.attachedRigidbody; var rb = b.attachedRigidbody;
                    if ((ra == null || ra.bodyType == RigidbodyType2D.Static) && (rb == null || rb.bodyType == RigidbodyType2D.Static)) continue;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    if (ra != null && !ra.simulated || rb != null && !rb.simulated) continue;
                    // Any two touching colliders form a pair here whether or not either has
                    // isTrigger set, so solid pairs also raise OnTriggerEnter2D and
                    // OnTriggerExit2D, and OnTriggerStay2D is never sent. In Unity, at least one
                    // collider must be a trigger, solid pairs get OnCollisionEnter2D and its
                    // related messages instead, and stay messages arrive each step while the
                    // overlap lasts.
                    if (Touching(a, b)) now.Add(Key(a, b));
                }
            var exits = s_pairs.Where(p => !now.Contains(p)).ToArray();
            var enters = now.Where(p => !s_pairs.Contains(p)).ToArray();
            s_pairs.Clear(); foreach (var p in now) s_pairs.Add(p);
            foreach (var (a, b) in exits) { Raise(a, b, Engine.Msg.OnTriggerExit2D); Raise(b, a, Engine.Msg.OnTriggerExit2D); }
            foreach (var (a, b) in enters)
            {
                if (!IsLive(a) || !IsLive(b)) continue;
                // both sides hear of the contact, even when the first handler hides its own object
                Raise(a, b, Engine.Msg.OnTriggerEnter2D);
                Raise(b, a, Engine.Msg.OnTriggerEnter2D);
            }
        }
        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.m_id < b.m_id ? (a, b) : (b, a);

        // messages go to the scripts on the collider's object and on its rigidbody's object
        static void Raise(Collider2D self, Collider2D other, Engine.Msg msg)
        {
            if (!Object.IsAlive(self) || !self.gameObject.activeInHierarchy) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    if (Object.IsAlive(mb) && mb.gameObject.activeInHierarchy) Engine.Send(mb, msg, other);
        }

        /// <summary>A collider was disabled or its object deactivated: its pairs end with exit messages.</summary>
        internal static void ColliderGone(Collider2D c)
        {
            foreach (var p in s_pairs.Where(p => ReferenceEquals(p.Item1, c) || ReferenceEquals(p.Item2, c)).ToArray())
            {
                s_pairs.Remove(p);
                var other = ReferenceEquals(p.Item1, c) ? p.Item2 : p.Item1;
                Raise(other, c, Engine.Msg.OnTriggerExit2D);
                Raise(c, other, Engine.Msg.OnTriggerExit2D);
            }
        }

        // ---- shapes in world space ----
        struct Shape { public bool circle; public Vector2 c; public float r; public Vector2 he; public float ang; }
        static Shape Get(Collider2D col)
        {
            var t = col.transform; var s = t.lossyScale;
            var center = (Vector2)t.TransformPoint(col.offset);
            if (col is CircleCollider2D cc) return new Shape { circle = true, c = center, r = cc.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
            var size = col is BoxCollider2D bc ? bc.size : Vector2.one;
            var rad = col is BoxCollider2D b2 ? b2.edgeRadius : 0f;
            return new Shape { c = center, he = new Vector2(Math.Abs(size.x * s.x) / 2 + rad, Math.Abs(size.y * s.y) / 2 + rad), ang = t.eulerAngles.z * Mathf.Deg2Rad };
        }
        static Vector2 ToBox(Shape b, Vector2 p) { var d = p - b.c; float cs = MathF.Cos(-b.ang), sn = MathF.Sin(-b.ang); return new Vector2(d.x * cs - d.y * sn, d.x * sn + d.y * cs); }
        static bool CircleBox(Shape c, Shape b)
        {
            var l = ToBox(b, c.c);
            var q = new Vector2(Mathf.Clamp(l.x, -b.he.x, b.he.x), Mathf.Clamp(l.y, -b.he.y, b.he.y));
            return (l - q).sqrMagnitude <= c.r * c.r;
        }
        static Vector2[] Corners(Shape b)
        {
            float cs = MathF.Cos(b.ang), sn = MathF.Sin(b.ang);
            Vector2 ax = new Vector2(cs, sn) * b.he.x, ay = new Vector2(-sn, cs) * b.he.y;
            return new[] { b.c + ax + ay, b.c - ax + ay, b.c - ax - ay, b.c + ax - ay };
        }
        static bool BoxBox(Shape a, Shape b)
        {
            var ca = Corners(a); var cb = Corners(b);
            foreach (var ang in new[] { a.ang, b.ang })
                foreach (var axis in new[] { new Vector2(MathF.Cos(ang), MathF.Sin(ang)), new Vector2(-MathF.Sin(ang), MathF.Cos(ang)) })
                {
                    float amin = float.MaxValue, amax = float.MinValue, bmin = float.MaxValue, bmax = float.MinValue;
                    foreach (var p in ca) { var d = Vector2.Dot(p, axis); amin = Math.Min(amin, d); amax = Math.Max(amax, d); }
                    foreach (var p in cb) { var d = Vector2.Dot(p, axis); bmin = Math.Min(bmin, d); bmax = Math.Max(bmax, d); }
                    if (amax < bmin || bmax < amin) return false;
                }
            return true;
        }
        internal static bool Touching(Collider2D a, Collider2D b)
        {
            if (!IsLive(a) || !IsLive(b)) return false;
            var sa = Get(a); var sb = Get(b);
            if (sa.circle && sb.circle) { float r = sa.r + sb.r; return (sa.c - sb.c).sqrMagnitude <= r * r; }
            if (sa.circle) return CircleBox(sa, sb);
            if (sb.circle) return CircleBox(sb, sa);
            return BoxBox(sa, sb);
        }
    }
}
