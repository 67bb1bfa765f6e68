// Stand-in for the Unity engine: 2D rigidbodies, box and circle colliders sending trigger messages, raycasts, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Rigidbody2D : Component
{
    internal bool moving;
    internal Vector2 target;
    public Vector2 linearVelocity { get; set; }
    public Vector2 position
    {
        get => transform.position;
        set => transform.position = new Vector3(value.x, value.y, transform.position.z);
    }
    public void MovePosition(Vector2 position) { target = position; moving = true; }
}

public class Collider2D : Behaviour { public Vector2 offset; }

public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }
public class CircleCollider2D : Collider2D { public float radius = 0.5f; }

public struct RaycastHit2D { public Collider2D collider; public Vector2 point; public float distance; }

public struct LayerMask
{
    /// <summary>
    /// Only Default is predefined, so a name such as UI gets the next free index instead of Unity's
    /// built-in layer 5.
    /// </summary>
    static readonly List<string> names = new List<string> { "Default" };
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };

    // Names get the next free layer on first use.
    public static int NameToLayer(string layerName)
    {
        // Unity returns -1 for a name not defined in the project; here an unknown name is
        // registered and given a layer.
        int i = names.IndexOf(layerName);
        if (i >= 0) return i;
        if (string.IsNullOrEmpty(layerName) || names.Count >= 32) return -1;
        names.Add(layerName);
        return names.Count - 1;
    }

    public static int GetMask(params string[] layerNames)
    {
        int mask = 0;
        foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
        return mask;
    }
}

public static class Physics2D
{
    struct Shape { public Collider2D c; public GameObject g; public float x, y, hx, hy, r; public bool circle; }
    sealed class Contact { public long key; public Collider2D a, b; public int stamp; }

    static Shape[] shapes = new Shape[64];
    static readonly Dictionary<long, Contact> contacts = new();
    static readonly List<Contact> enters = new(), stays = new(), exits = new();
    static int stamp;

    /// <summary>
    /// The default mask of -1 hits every layer, while Unity's default skips the Ignore Raycast
    /// layer.
    /// </summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
    {
        var hit = new RaycastHit2D();
        Vector2 d = direction.normalized;
        if (d.sqrMagnitude == 0f) return hit;
        float best = float.PositiveInfinity;
        int n = Gather(layerMask);
        for (int i = 0; i < n; i++)
        {
            float t = Cast(in shapes[i], origin, d, distance);
            if (t >= 0f && t < best) { best = t; hit.collider = shapes[i].c; }
        }
        if (hit.collider is not null) { hit.distance = best; hit.point = origin + d * best; }
        return hit;
    }

    // One physics step: move rigidbodies, then find overlapping collider pairs and send trigger messages.
    internal static void Simulate()
    {
        // Bodies move only by MovePosition or by velocity here; Unity also applies gravity, drag
        // and collision response.
        float dt = Time.fixedDeltaTime;
        foreach (var rb in EngineHost.bodies)
        {
            if (rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
            if (rb.moving) { rb.moving = false; rb.position = rb.target; }
            else if (rb.linearVelocity != Vector2.zero) rb.position += rb.linearVelocity * dt;
        }
        int n = Gather(-1);
        stamp++;
        enters.Clear(); stays.Clear(); exits.Clear();
        // Every overlapping pair gets trigger messages here, with no isTrigger or Rigidbody2D
        // check, whereas Unity needs a trigger collider and a rigidbody on at least one side, and
        // sends collision messages otherwise.
        for (int i = 0; i < n; i++)
            for (int j = i + 1; j < n; j++)
            {
                if (ReferenceEquals(shapes[i].g, shapes[j].g) || !Overlap(in shapes[i], in shapes[j])) continue;
                Collider2D a = shapes[i].c, b = shapes[j].c;
                if (a.id > b.id) (a, b) = (b, a);
                long key = ((long)a.id << 32) | (uint)b.id;
                if (contacts.TryGetValue(key, out var ct)) { ct.stamp = stamp; stays.Add(ct); }
                else { contacts.Add(key, ct = new Contact { key = key, a = a, b = b, stamp = stamp }); enters.Add(ct); }
            }
        foreach (var ct in contacts.Values) if (ct.stamp != stamp) exits.Add(ct);
        foreach (var ct in exits) contacts.Remove(ct.key);
        Dispatch(enters, "OnTriggerEnter2D");
        Dispatch(stays, "OnTriggerStay2D");
        Dispatch(exits, "OnTriggerExit2D");
    }

    internal static void Clear() => contacts.Clear();

    static void Dispatch(List<Contact> list, string message)
    {
        foreach (var ct in list)
        {
            if (ct.a.destroyed || ct.b.destroyed) continue;
            Notify(ct.a.gameObject, message, ct.b);
            Notify(ct.b.gameObject, message, ct.a);
        }
    }

    static void Notify(GameObject g, string message, Collider2D other)
    {
        var comps = g.components;
        for (int i = 0; i < comps.Count; i++)
            if (comps[i] is MonoBehaviour b && !b.destroyed) EngineHost.Send(b, message, other);
    }

    // World shapes of the enabled colliders on active objects in the mask (rotation ignored, scale applied).
    static int Gather(int mask)
    {
        int n = 0;
        foreach (var c in EngineHost.colliders)
        {
            if (c.destroyed || !c.enabled || (mask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.activeInHierarchy) continue;
            if (n == shapes.Length) Array.Resize(ref shapes, n * 2);
            Transform t = c.transform;
            Vector3 s = t.lossyScale, p = t.position;
            ref Shape sh = ref shapes[n++];
            sh.c = c;
            sh.g = c.gameObject;
            sh.x = p.x + c.offset.x * s.x;
            sh.y = p.y + c.offset.y * s.y;
            if (c is CircleCollider2D cc) { sh.circle = true; sh.r = cc.radius * MathF.Max(MathF.Abs(s.x), MathF.Abs(s.y)); }
            else if (c is BoxCollider2D bc) { sh.circle = false; sh.hx = bc.size.x * MathF.Abs(s.x) / 2f; sh.hy = bc.size.y * MathF.Abs(s.y) / 2f; }
            else n--;
        }
        return n;
    }

    static bool Overlap(in Shape a, in Shape b)
    {
        if (!a.circle && !b.circle) return MathF.Abs(a.x - b.x) < a.hx + b.hx && MathF.Abs(a.y - b.y) < a.hy + b.hy;
        float dx = a.x - b.x, dy = a.y - b.y;
        if (a.circle && b.circle) { float r = a.r + b.r; return dx * dx + dy * dy < r * r; }
        return a.circle ? CircleBox(in a, in b) : CircleBox(in b, in a);
    }

    static bool CircleBox(in Shape c, in Shape box)
    {
        float dx = c.x - Math.Clamp(c.x, box.x - box.hx, box.x + box.hx), dy = c.y - Math.Clamp(c.y, box.y - box.hy, box.y + box.hy);
        return dx * dx + dy * dy < c.r * c.r;
    }

    // Distance along the ray to the shape, 0 when the origin is inside, -1 when missed.
    static float Cast(in Shape s, Vector2 o, Vector2 d, float max)
    {
        if (s.circle)
        {
            float mx = o.x - s.x, my = o.y - s.y, b = mx * d.x + my * d.y, c = mx * mx + my * my - s.r * s.r;
            if (c <= 0f) return 0f;
            float disc = b * b - c;
            if (b > 0f || disc < 0f) return -1f;
            float t = -b - MathF.Sqrt(disc);
            return t <= max ? t : -1f;
        }
        float lo = 0f, hi = max;
        return Slab(o.x, d.x, s.x - s.hx, s.x + s.hx, ref lo, ref hi) && Slab(o.y, d.y, s.y - s.hy, s.y + s.hy, ref lo, ref hi) ? lo : -1f;
    }

    static bool Slab(float o, float d, float min, float max, ref float lo, ref float hi)
    {
        if (MathF.Abs(d) < 1e-9f) return o >= min && o <= max;
        float t1 = (min - o) / d, t2 = (max - o) / d;
        if (t1 > t2) (t1, t2) = (t2, t1);
        lo = MathF.Max(lo, t1);
        hi = MathF.Min(hi, t2);
        return lo <= hi;
    }
}
