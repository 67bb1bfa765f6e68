// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, attributes, yield types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }

public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal bool done;
    internal int mode, readyFrame; // mode: 0 next frame, 1 scaled wait, 2 unscaled wait, 3 other coroutine
    internal double wake;
    internal Coroutine wait;
    internal Coroutine() { }
}

public sealed class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
public sealed class WaitForSecondsRealtime { internal readonly float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }

public class Object
{
    static int lastId;
    internal readonly int id = ++lastId;
    internal bool destroyed;
    string objectName = "";

    public virtual string name { get => objectName; set => objectName = value; }
    /// <summary>
    /// The type name lacks its namespace here, while Unity prints the full name, such as
    /// UnityEngine.GameObject.
    /// </summary>
    public override string ToString() => name + " (" + GetType().Name + ")";
    public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
    public override int GetHashCode() => id;

    public static bool operator ==(Object a, Object b)
    {
        bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => o is not null && !o.destroyed;

    public static void Destroy(Object obj, float t = 0f) => EngineHost.QueueDestroy(obj, t);

    public static void DontDestroyOnLoad(Object target)
    {
        GameObject g = target as GameObject ?? (target as Component)?.gameObject;
        // Any object in a hierarchy marks its whole root as persistent here, whereas Unity applies
        // DontDestroyOnLoad only to root objects or components on them and warns for the rest.
        if (g is not null) g.transform.root.gameObject.persistent = true;
    }

    public static T[] FindObjectsOfType<T>() where T : Object
    {
        var found = new List<T>();
        foreach (var g in EngineHost.objects)
        {
            if (g.destroyed || !g.activeInHierarchy) continue;
            if (g is T t) found.Add(t);
            foreach (var c in g.components) if (c is T ct) found.Add(ct);
        }
        return found.ToArray();
    }

    // pose: 0 = the original's world pose, 1 = the given world pose, 2 = the original's local pose under the parent.
    public static T Instantiate<T>(T original) where T : Object => Cloner.Copy(original, null, 0, default, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Copy(original, null, 1, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Cloner.Copy(original, parent, 1, position, rotation);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Copy(original, parent, 2, default, default);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Cloner.Copy(original, parent, worldPositionStays ? 0 : 2, default, default);
}

// Instantiate: a deep copy of the hierarchy; serialised fields copied, references into the copy remapped.
static class Cloner
{
    static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new();

    internal static T Copy<T>(T original, Transform parent, int pose, Vector3 position, Quaternion rotation) where T : Object
    {
        if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject src = original as GameObject ?? (original as Component)?.gameObject;
        // Only GameObjects and components can be cloned in this stub; Unity also instantiates
        // other Object types, such as ScriptableObject assets, which here throw
        // NotSupportedException.
        if (src is null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        var copied = new List<Component>();
        GameObject copy = Tree(src, map, copied);
        copy.name = src.name + "(Clone)";
        foreach (var c in copied) CopyFields(c, map[c], map, 0);
        Transform t = copy.transform, s = src.transform;
        if (parent is not null) { t.parentT = parent; parent.children.Add(t); }
        if (pose == 0) { t.position = s.position; t.rotation = s.rotation; }
        else if (pose == 1) { t.position = position; t.rotation = rotation; }
        EngineHost.AwakeTree(copy);
        return original is GameObject ? (T)(Object)copy : (T)map[original];
    }

    static GameObject Tree(GameObject g, Dictionary<Object, Object> map, List<Component> copied)
    {
        var c = new GameObject(g.name) { layer = g.layer, tag = g.tag, active = g.active };
        if (g.transform is RectTransform) c.ReplaceTransform();
        Transform ct = c.transform, gt = g.transform;
        ct.lp = gt.lp; ct.lr = gt.lr; ct.ls = gt.ls;
        map[g] = c; map[gt] = ct;
        foreach (var comp in g.components)
        {
            if (comp is Transform) continue;
            var n = (Component)Activator.CreateInstance(comp.GetType(), true);
            c.Attach(n);
            map[comp] = n;
            copied.Add(comp);
        }
        foreach (var child in gt.children)
        {
            Transform cc = Tree(child.gameObject, map, copied).transform;
            cc.parentT = ct;
            ct.children.Add(cc);
        }
        return c;
    }

    static List<FieldInfo> Fields(Type type)
    {
        if (fieldCache.TryGetValue(type, out var list)) return list;
        list = new List<FieldInfo>();
        for (Type t = type; t is not null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                    list.Add(f);
        return fieldCache[type] = list;
    }

    static bool Serializable(Type t)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
        if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
        if ((t.Namespace ?? "").StartsWith("System") || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
        return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
    }

    static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
    {
        foreach (var f in Fields(from.GetType())) f.SetValue(to, Value(f.GetValue(from), map, depth));
    }

    static object Value(object v, Dictionary<Object, Object> map, int depth)
    {
        switch (v)
        {
            case null: return null;
            case Object o: return map.TryGetValue(o, out var m) ? m : o;
            case string or ValueType: return v;
            case Array a:
                var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) arr.SetValue(Value(a.GetValue(i), map, depth), i);
                return arr;
            case IList list:
                var l = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) l.Add(Value(e, map, depth));
                return l;
            default:
                if (depth >= 10) return null;
                var n = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, n, map, depth + 1);
                return n;
        }
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true, persistent;
    public int layer;
    public string tag = "Untagged";
    public Transform transform { get; private set; }

    public GameObject() : this("New Game Object") { }
    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { awoken = true };
        Attach(transform);
        EngineHost.objects.Add(this);
    }
    public GameObject(string name, params Type[] components) : this(name)
    {
        foreach (var t in components) AddComponent(t);
    }

    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (active == value) return;
        bool was = activeInHierarchy;
        active = value;
        EngineHost.ActivationChanged(this, was);
    }

    /// <summary>
    /// Any string is simply compared here, whereas Unity reports an error for a tag not defined in
    /// the project's tag list.
    /// </summary>
    public bool CompareTag(string tag) => this.tag == tag;

    public T GetComponent<T>()
    {
        foreach (var c in components) if (c is T t) return t;
        return default;
    }
    public Component GetComponent(Type type)
    {
        foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
        return null;
    }
    public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component is not null; }
    public T[] GetComponents<T>()
    {
        var found = new List<T>();
        foreach (var c in components) if (c is T t) found.Add(t);
        return found.ToArray();
    }
    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        var found = GetComponentsInChildren<T>(includeInactive);
        return found.Length > 0 ? found[0] : default;
    }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var found = new List<T>();
        if (includeInactive || activeInHierarchy) Collect(found, includeInactive);
        return found.ToArray();
    }
    void Collect<T>(List<T> found, bool includeInactive)
    {
        foreach (var c in components) if (c is T t) found.Add(t);
        foreach (var child in transform.children)
            if (includeInactive || child.gameObject.active) child.gameObject.Collect(found, includeInactive);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type componentType)
    {
        if (componentType == typeof(RectTransform)) return ReplaceTransform();
        var c = (Component)Activator.CreateInstance(componentType, true);
        Attach(c);
        if (activeInHierarchy) EngineHost.Awake(c);
        return c;
    }

    internal void Attach(Component c)
    {
        c.gameObject = this;
        components.Add(c);
        EngineHost.Register(c);
    }

    // A RectTransform takes the Transform's place, keeping parent, children and pose.
    internal RectTransform ReplaceTransform()
    {
        if (transform is RectTransform r) return r;
        Transform old = transform;
        var rt = new RectTransform { gameObject = this, lp = old.lp, lr = old.lr, ls = old.ls, parentT = old.parentT, awoken = true };
        rt.children.AddRange(old.children);
        foreach (var child in rt.children) child.parentT = rt;
        if (old.parentT is not null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
        components[0] = rt;
        transform = rt;
        old.destroyed = true;
        return rt;
    }

    public void SendMessage(string methodName, object value = null)
    {
        foreach (var c in components.ToArray())
            if (c is MonoBehaviour b && !b.destroyed) EngineHost.Send(b, methodName, value);
    }

    // Active objects only: a plain name anywhere, or a path "A/B" from a root.
    public static GameObject Find(string name)
    {
        string[] parts = name.Trim('/').Split('/');
        string rest = parts.Length > 1 ? string.Join("/", parts, 1, parts.Length - 1) : null;
        foreach (var g in EngineHost.objects)
        {
            if (g.destroyed || g.name != parts[0] || !g.activeInHierarchy) continue;
            if (rest is null) return g;
            if (g.transform.parentT is not null) continue;
            Transform t = g.transform.Find(rest);
            if (t is not null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        return null;
    }

    public static GameObject FindGameObjectWithTag(string tag)
    {
        foreach (var g in EngineHost.objects)
            if (!g.destroyed && g.tag == tag && g.activeInHierarchy) return g;
        return null;
    }
}

public class Component : Object
{
    internal bool awoken;
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }
    public bool CompareTag(string tag) => gameObject.tag == tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Component GetComponent(Type type) => gameObject.GetComponent(type);
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
}

public class Behaviour : Component
{
    /// <summary>
    /// A plain field here, so setting it calls no OnEnable or OnDisable, unlike Unity's enabled
    /// property.
    /// </summary>
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;
    public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
    public void StopCoroutine(Coroutine routine) { if (routine is not null) routine.done = true; }
    public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
    public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time);
    public void CancelInvoke() => EngineHost.CancelInvoke(this, null);
    public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
}

public class Transform : Component, IEnumerable
{
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr = Quaternion.identity;
    internal Transform parentT;
    internal readonly List<Transform> children = new List<Transform>();
    internal Transform() { }

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 lossyScale => parentT is null ? ls : Vector3.Scale(parentT.lossyScale, ls);

    public Vector3 position
    {
        // World position composes the parent's position, rotation and lossy scale, so the skew
        // Unity produces for rotated children under non-uniformly scaled parents is not
        // reproduced.
        get => parentT is null ? lp : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, lp);
        set => lp = parentT is null ? value : Unscale(Quaternion.Inverse(parentT.rotation) * (value - parentT.position), parentT.lossyScale);
    }
    public Quaternion rotation
    {
        get => parentT is null ? lr : parentT.rotation * lr;
        set => lr = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
    }
    public Vector3 right => rotation * Vector3.right;
    public Transform parent { get => parentT; set => SetParent(value, true); }
    public Transform root { get { Transform t = this; while (t.parentT is not null) t = t.parentT; return t; } }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
    public void SetParent(Transform parent) => SetParent(parent, true);
    public void SetParent(Transform parent, bool worldPositionStays)
    {
        GameObject g = gameObject;
        bool was = g.activeInHierarchy;
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        if (parent is null) g.persistent = root.gameObject.persistent; // it stays in the scene it was in
        parentT?.children.Remove(this);
        parentT = parent;
        parent?.children.Add(this);
        if (worldPositionStays)
        {
            position = wp;
            rotation = wr;
            ls = parent is null ? ws : Unscale(ws, parent.lossyScale);
        }
        EngineHost.ActivationChanged(g, was);
    }

    // Finds a child by name or path "a/b", inactive ones too.
    public Transform Find(string path)
    {
        Transform t = this;
        foreach (var part in path.Split('/'))
        {
            Transform next = null;
            foreach (var c in t.children) if (c.name == part) { next = c; break; }
            if (next is null) return null;
            t = next;
        }
        return t;
    }

    static Vector3 Unscale(Vector3 v, Vector3 s) =>
        new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
}

public sealed class RectTransform : Transform { internal RectTransform() { } }
