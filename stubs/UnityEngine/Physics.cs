// Stand-in for Unity's physics (UnityEngine): axis-aligned colliders (rotation ignored), rigidbodies,
// push-out of overlaps, OnCollisionEnter once per new contact, raycasts and sphere queries by layer mask.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public struct Bounds
{
    public Vector3 center, size;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    public Vector3 extents => size * 0.5f;
    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
    public bool Contains(Vector3 p) => (p - Clamp(p)).sqrMagnitude == 0;
    internal Vector3 Clamp(Vector3 p) => new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
}

public class Collider : Component
{
    public bool enabled = true, isTrigger;
    public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

    public Rigidbody attachedRigidbody
    {
        get
        {
            for (var t = transform; !(t is null); t = t.par) if (t.go.TryGetComponent(out Rigidbody rb)) return rb;
            return null;
        }
    }

    internal bool Live => !destroyed && enabled && go.activeInHierarchy;
    internal virtual bool Holds(Vector3 p) => bounds.Contains(p);

    internal virtual float Gap(Vector3 p) => (p - bounds.Clamp(p)).magnitude;

    internal virtual float Hit(Vector3 o, Vector3 d, float max)
    {
        Bounds b = bounds;
        Vector3 lo = b.min, hi = b.max;
        float tmin = 0, tmax = max;
        for (int i = 0; i < 3; i++)
        {
            if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return -1; continue; }
            float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
            if (t1 > t2) (t1, t2) = (t2, t1);
            tmin = Math.Max(tmin, t1);
            tmax = Math.Min(tmax, t2);
            if (tmin > tmax) return -1;
        }
        return tmin;
    }
}

public class BoxCollider : Collider
{
    public Vector3 center, size = Vector3.one;
    public override Bounds bounds
    {
        get
        {
            var s = Vector3.Scale(size, transform.lossyScale);
            return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
        }
    }
}

public class SphereCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f;

    float R => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Max(Math.Abs(transform.lossyScale.y), Math.Abs(transform.lossyScale.z)));

    Vector3 C => transform.TransformPoint(center);
    public override Bounds bounds => new Bounds(C, Vector3.one * (2 * R));
    internal override bool Holds(Vector3 p) => (p - C).magnitude <= R;
    internal override float Gap(Vector3 p) => Math.Max(0, (p - C).magnitude - R);

    internal override float Hit(Vector3 o, Vector3 d, float max)
    {
        var oc = o - C;
        float b = Vector3.Dot(oc, d), disc = b * b - (oc.sqrMagnitude - R * R);
        if (disc < 0) return -1;
        float t = -b - (float)Math.Sqrt(disc);
        return t >= 0 && t <= max ? t : -1;
    }
}

public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

public class Rigidbody : Component
{
    public Vector3 velocity, angularVelocity;
    public float mass = 1, maxAngularVelocity = 7;
    public bool useGravity = true, isKinematic;
    internal Vector3 acc, dv, tacc, tdv;

    static void Add(ref Vector3 perSecond, ref Vector3 once, Vector3 v, ForceMode mode, float mass)
    {
        if (mode == ForceMode.Force) perSecond += v / mass;
        else if (mode == ForceMode.Acceleration) perSecond += v;
        else if (mode == ForceMode.Impulse) once += v / mass;
        else once += v;
    }

    // Forces are gathered and applied at the next physics step.
    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => Add(ref acc, ref dv, force, mode, mass);
    /// <summary>
    /// In Force and Impulse modes the torque is divided by mass here; Unity divides torque by the
    /// body's inertia tensor instead.
    /// </summary>
    public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => Add(ref tacc, ref tdv, torque, mode, mass);
    public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);
}

public class Collision
{
    public Collider collider { get; }
    public Rigidbody rigidbody { get; }
    public Transform transform { get; }
    public GameObject gameObject => transform.gameObject;

    internal Collision(Collider other)
    {
        collider = other;
        rigidbody = other.attachedRigidbody;
        transform = rigidbody != null ? rigidbody.transform : other.transform;
    }
}

public struct RaycastHit
{
    public Vector3 point;
    public float distance;
    public Collider collider;
    public Transform transform => collider?.transform;
}

public static class Physics
{
    public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    internal static HashSet<(int, int)> contacts = new();
    const float Touch = 0.01f;

    static List<Collider> Live(int mask)
    {
        var list = new List<Collider>();
        foreach (var c in EngineLoop.colliders) if (c.Live && (mask & (1 << c.go.layer)) != 0) list.Add(c);
        return list;
    }

    /// <summary>
    /// The default mask of -1 includes every layer, so objects on Unity's "Ignore Raycast" layer
    /// are hit; Unity's default mask excludes that layer.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
    {
        hitInfo = default;
        var d = direction.normalized;
        if (d == Vector3.zero) return false;
        float best = float.PositiveInfinity;
        foreach (var c in Live(layerMask))
        {
            if (c.Holds(origin)) continue;
            float t = c.Hit(origin, d, maxDistance);
            if (t >= 0 && t < best)
            {
                best = t;
                hitInfo = new RaycastHit { point = origin + d * t, distance = t, collider = c };
            }
        }
        return hitInfo.collider != null;
    }

    public static bool CheckSphere(Vector3 position, float radius, int layerMask = -1) => OverlapSphere(position, radius, layerMask).Length > 0;

    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) =>
        Live(layerMask).FindAll(c => c.Gap(position) <= radius).ToArray();

    static bool Overlap(Bounds a, Bounds b, float pad, out Vector3 depth)
    {
        depth = default;
        for (int i = 0; i < 3; i++)
        {
            depth[i] = Math.Min(a.max[i], b.max[i]) - Math.Max(a.min[i], b.min[i]);
            if (depth[i] < -pad) return false;
        }
        return true;
    }

    static (int, int) Key(Collider a, Collider b) => a.id < b.id ? (a.id, b.id) : (b.id, a.id);

    internal static void Step(float dt)
    {
        var solid = Live(-1).FindAll(c => !c.isTrigger);
        var box = solid.ConvertAll(c => c.bounds);
        var owner = solid.ConvertAll(c => c.attachedRigidbody);
        var now = new HashSet<(int, int)>();
        var fresh = new List<(Collider, Collider)>();
        foreach (var rb in EngineLoop.bodies.ToArray())
        {
            if (rb.destroyed || !rb.go.activeInHierarchy) continue;
            Vector3 acc = rb.acc, dv = rb.dv, tacc = rb.tacc, tdv = rb.tdv;
            rb.acc = rb.dv = rb.tacc = rb.tdv = Vector3.zero;
            if (rb.isKinematic) continue;
            if (rb.useGravity) rb.velocity += gravity * dt;
            rb.velocity += acc * dt + dv;
            // No drag or angular drag is applied, so spin keeps its speed until the
            // maxAngularVelocity cap; a Unity rigidbody has an angular drag of 0.05 by default and
            // slows down.
            rb.angularVelocity += tacc * dt + tdv;
            if (rb.angularVelocity.magnitude > rb.maxAngularVelocity)
                rb.angularVelocity = rb.angularVelocity.normalized * rb.maxAngularVelocity;
            var tr = rb.transform;
            tr.position += rb.velocity * dt;
            float w = rb.angularVelocity.magnitude;
            if (w > 0) tr.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity) * tr.rotation;
            var mine = new List<int>();
            for (int i = 0; i < solid.Count; i++) if (ReferenceEquals(owner[i], rb)) { mine.Add(i); box[i] = solid[i].bounds; }
            // Pushed out along the axis of least penetration; the velocity into the other collider is cleared.
            foreach (int i in mine)
                for (int j = 0; j < solid.Count; j++)
                {
                    if (ReferenceEquals(owner[j], rb) || !Overlap(box[i], box[j], 0, out var depth) || Math.Min(depth.x, Math.Min(depth.y, depth.z)) <= 0) continue;
                    int axis = depth.x <= depth.y && depth.x <= depth.z ? 0 : depth.y <= depth.z ? 1 : 2;
                    float sign = box[i].center[axis] < box[j].center[axis] ? -1 : 1;
                    var push = Vector3.zero;
                    push[axis] = sign * depth[axis];
                    tr.position += push;
                    foreach (int k in mine) box[k] = new Bounds(box[k].center + push, box[k].size);
                    var v = rb.velocity;
                    if (v[axis] * sign < 0) { v[axis] = 0; rb.velocity = v; }
                }
            foreach (int i in mine)
                for (int j = 0; j < solid.Count; j++)
                    if (!ReferenceEquals(owner[j], rb) && Overlap(box[i], box[j], Touch, out _) && now.Add(Key(solid[i], solid[j])) && !contacts.Contains(Key(solid[i], solid[j])))
                        fresh.Add((solid[i], solid[j]));
        }
        contacts = now;
        // Only OnCollisionEnter is ever sent; there is no OnCollisionStay or OnCollisionExit, and
        // because triggers are left out of the solid list, no OnTriggerEnter either, unlike Unity,
        // which sends all of these.
        foreach (var (a, b) in fresh) { Tell(a, b); Tell(b, a); }
    }

    // OnCollisionEnter goes to scripts on the collider's object and on its rigidbody's object.
    static void Tell(Collider self, Collider other)
    {
        var hit = new Collision(other);
        var rb = self.attachedRigidbody;
        foreach (var g in rb == null || ReferenceEquals(rb.go, self.go) ? new[] { self.go } : new[] { self.go, rb.go })
            if (g.activeInHierarchy)
                foreach (var c in g.comps.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) EngineLoop.Call(mb, EngineLoop.M.OnCollisionEnter, hit);
    }
}
