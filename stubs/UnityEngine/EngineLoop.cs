// Stand-in for the Unity engine (scene, messages, coroutines, Instantiate/Destroy, frame loop), not the engine
// itself: written for this project. EngineLoop is the stand-in's own driver; Unity has no such class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public static class EngineLoop
{
    private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    private static readonly List<GameObject> all = new(), pendingLoad = new();
    private static readonly List<Coroutine> running = new();
    private static readonly List<Object> pendingDestroy = new();
    private static readonly Dictionary<(Type, string), MethodInfo> messages = new();
    private static bool loading, inFrame, unloading;
    private static double clock;

    // Raised each frame before Start/Update; device stand-ins read their input here.
    public static event Action BeforeUpdate;

    public static bool QuitRequested { get; internal set; }

    public static void BeginLoad() => loading = true;

    public static void EndLoad()
    {
        loading = false;
        var created = pendingLoad.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).ToList();
        pendingLoad.Clear();
        created.ForEach(Wake);
    }

    public static GameObject MakePrefab(GameObject root)
    {
        root.transform.Link(null);
        root.asset = true;
        Behaviours(Tree(root)).OfType<MonoBehaviour>().ToList().ForEach(StopRoutines);
        return root;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n && !QuitRequested; i++)
            Frame();
    }

    public static void Frame()
    {
        if (inFrame)
            throw new InvalidOperationException("EngineLoop.Frame() called from inside a frame.");
        inFrame = true;
        try
        {
            Time.frameCount++;
            // Every frame advances game time by exactly 1/90 s, unlike Unity, where deltaTime is
            // the measured length of the previous frame; so Time.time and WaitForSeconds here
            // depend only on how many frames have run.
            Time.deltaTime = 1f / 90f;
            Time.time = Time.timeSinceLevelLoad = (float)(clock += Time.deltaTime);
            BeforeUpdate?.Invoke();
            foreach (var b in Behaviours(all).Where(b => !b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled))
            {
                b.started = true;
                Send(b, "Start");
            }
            // Only Start and Update are sent each frame; unlike Unity, this loop sends no
            // FixedUpdate or LateUpdate.
            foreach (var b in Behaviours(all).Where(b => b.started && !b.destroyed && b.isActiveAndEnabled))
                Send(b, "Update");
            foreach (var c in running.ToList().Where(c => !c.done && Due(c)))
                Step(c);
            foreach (var c in running.Where(c => c.waitFor is WaitForEndOfFrame).ToList().Where(c => !c.done && c.waitFor is WaitForEndOfFrame))
                Step(c);
        }
        finally
        {
            inFrame = false;
            var doomed = pendingDestroy.ToList();
            pendingDestroy.Clear();
            doomed.ForEach(DestroyNow);
        }
    }

    public static void Unload()
    {
        unloading = true;
        inFrame = false;
        try
        {
            all.Where(g => g.transform.parent is null && !g.asset).ToList().ForEach(DestroyNow);
            foreach (var o in all.Where(g => !g.IsAsset).SelectMany(g => g.components.Append<Object>(g)))
                o.destroyed = true;
        }
        finally
        {
            running.ToList().ForEach(c => StopRoutines(c.owner));
            unloading = loading = QuitRequested = false;
            all.Clear();
            pendingLoad.Clear();
            pendingDestroy.Clear();
            clock = Time.frameCount = 0;
            Time.time = Time.timeSinceLevelLoad = 0;
            Time.deltaTime = 1f / 90f;
            AudioSource.PlayedClips.Clear();
        }
    }

    // Sets or gets an instance field by name (any visibility, base types searched), as scene loading does.
    public static void SetField(object target, string fieldName, object value) => FindField(target, fieldName).SetValue(target, value);

    public static object GetField(object target, string fieldName) => FindField(target, fieldName).GetValue(target);

    private static FieldInfo FindField(object target, string fieldName)
    {
        var t = target.GetType();
        while (t != null && t.GetField(fieldName, Declared) == null)
            t = t.BaseType;
        return t?.GetField(fieldName, Declared) ?? throw new MissingFieldException(target.GetType().FullName + " has no field '" + fieldName + "'.");
    }

    internal static void Register(GameObject go)
    {
        all.Add(go);
        if (loading)
            pendingLoad.Add(go);
    }

    // Active scene objects and their components, in creation order.
    internal static List<T> FindAll<T>()
        => all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.Where(c => !c.destroyed).Prepend<Object>(g)).OfType<T>().ToList();

    // Depth first: the object, then each child's subtree.
    private static List<GameObject> Tree(GameObject go) => Children(go).SelectMany(Tree).Prepend(go).ToList();
    private static List<GameObject> Children(GameObject go) => Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject).ToList();
    private static List<Behaviour> Behaviours(IEnumerable<GameObject> objects) => objects.SelectMany(g => g.components).OfType<Behaviour>().ToList();

    // Messages are found by name, most derived declaration first, any visibility, no parameters.
    private static void Send(Behaviour b, string message)
    {
        var key = (b.GetType(), message);
        if (!messages.TryGetValue(key, out var method))
        {
            for (var t = key.Item1; t != null && method == null; t = t.BaseType)
                method = t.GetMethod(message, Declared, null, Type.EmptyTypes, null);
            messages[key] = method;
        }
        // Outside Unload, an exception from a message escapes Send and ends the whole Frame,
        // though its finally block still runs the pending destroys; Unity instead logs the
        // exception and goes on to the next script.
        try
        {
            if (method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator routine && b is MonoBehaviour mb)
                StartRoutine(mb, routine);
        }
        catch (Exception e) when (unloading)
        {
            Debug.LogError(e);
        }
    }

    private static void Wake(Behaviour b)
    {
        if (b.destroyed || !b.gameObject.activeInHierarchy) return;
        if (!b.awoken)
        {
            b.awoken = true;
            Send(b, "Awake");
        }
        if (b.enabled && !b.enabledSent && !b.destroyed && b.gameObject.activeInHierarchy)
        {
            b.enabledSent = true;
            Send(b, "OnEnable");
        }
    }

    private static void ActivateTree(GameObject go)
    {
        if (loading)
        {
            pendingLoad.AddRange(Tree(go).Except(pendingLoad));
        }
        else if (go.activeInHierarchy)
        {
            go.components.OfType<Behaviour>().ToList().ForEach(Wake);
            Children(go).Where(g => g.activeSelf).ToList().ForEach(ActivateTree);
        }
    }

    private static void Disable(Behaviour b, bool message, bool stopCoroutines = true)
    {
        if (b.enabledSent)
        {
            b.enabledSent = false;
            if (message)
                Send(b, "OnDisable");
        }
        if (b is MonoBehaviour mb && stopCoroutines)
            StopRoutines(mb);
    }

    internal static void ActiveChanged(GameObject go, bool wasActive)
    {
        if (go.activeInHierarchy && !wasActive)
            ActivateTree(go);
        else if (wasActive && !go.activeInHierarchy)
            Behaviours(Tree(go)).ForEach(b => Disable(b, true));
    }

    // Disabling sends OnDisable but, as in Unity, leaves coroutines running.
    internal static void EnabledChanged(Behaviour b)
    {
        if (b.destroyed || b.gameObject is null || !b.gameObject.activeInHierarchy) return;
        if (b.enabled)
            Added(b);
        else
            Disable(b, true, false);
    }

    internal static void Added(Component c)
    {
        if (c is Behaviour b && c.gameObject.activeInHierarchy)
        {
            if (loading)
                ActivateTree(c.gameObject);
            else
                Wake(b);
        }
    }

    internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (!owner.gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var c = new Coroutine(owner, routine ?? throw new ArgumentNullException(nameof(routine)));
        running.Add(c);
        owner.routines.Add(c);
        Step(c);
        return c;
    }

    internal static void StopRoutines(MonoBehaviour mb)
    {
        running.RemoveAll(mb.routines.Contains);
        mb.routines.ForEach(c => c.done = true);
        mb.routines.Clear();
    }

    private static bool Due(Coroutine c) => c.waitFor switch
    {
        WaitForEndOfFrame => false,
        Coroutine nested => nested.done,
        WaitForSeconds => Time.frameCount > c.frame && Time.time >= c.until,
        _ => Time.frameCount > c.frame
    };

    // Runs a coroutine to its next yield and records what it waits for.
    private static void Step(Coroutine c)
    {
        bool more = false;
        try
        {
            // If the coroutine throws, more stays false, so the finally block marks it done and
            // removes it before the exception propagates to the caller; Unity logs such an
            // exception and keeps the frame going.
            more = c.routine.MoveNext();
        }
        finally
        {
            if (!more && !c.done)
            {
                c.done = true;
                running.Remove(c);
                c.owner.routines.Remove(c);
            }
        }
        if (c.done) return;
        object yielded = c.routine.Current;
        c.frame = Time.frameCount;
        c.waitFor = yielded is IEnumerator nested ? StartRoutine(c.owner, nested) : yielded;
        c.until = Time.time + (yielded as WaitForSeconds)?.seconds ?? 0;
    }

    // Deferred to the end of the frame inside Frame(), immediate otherwise.
    internal static void Destroy(Object o)
    {
        // Unlike Unity, where Destroy always takes effect later in the frame, a call made outside
        // Frame destroys the object at once.
        if (o is not null && !inFrame)
            DestroyNow(o);
        else if (o is not null && !pendingDestroy.Contains(o))
            pendingDestroy.Add(o);
    }

    private static void DestroyNow(Object o)
    {
        // Destroying a Transform is ignored without a message here; Unity also refuses it but logs
        // an error.
        if (o.destroyed || o.destroying || o is Transform) return;
        o.destroying = true;
        var go = o as GameObject ?? (o as Component)?.gameObject;
        var tree = o is GameObject ? Tree(go) : new List<GameObject>();
        var behaviours = o is Behaviour one ? new List<Behaviour> { one } : Behaviours(tree);
        bool message = go is not null && !go.IsAsset;
        behaviours.ForEach(b => Disable(b, message));
        foreach (var b in behaviours.Where(b => message && b.awoken && !b.destroyed))
            Send(b, "OnDestroy");
        go?.components.Remove(o as Component);
        if (o is GameObject)
            go.transform.Link(null);
        foreach (var x in tree.SelectMany(g => g.components.Append<Object>(g)).Append(o))
            x.destroyed = true;
        all.RemoveAll(tree.Contains);
        pendingLoad.RemoveAll(tree.Contains);
    }

    internal static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        var source = original as GameObject ?? (original as Component)?.gameObject;
        if (!source)
            throw new ArgumentException("Instantiate needs a live GameObject or component.");
        var map = new Dictionary<Object, Object>();
        var root = CloneTree(source, map);
        root.name = source.name + "(Clone)";
        foreach (var pair in map.Where(p => p.Key is Component))
            CopyFields(pair.Key, pair.Value, map, 0);
        root.transform.Link(parent);
        if (parent is null)
            (root.transform.localPosition, root.transform.localRotation) = (source.transform.position, source.transform.rotation);
        if (root.activeInHierarchy)
            ActivateTree(root);
        return (T)map[original];
    }

    private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
    {
        Transform st = source.transform;
        var go = new GameObject(source.name, st is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { active = source.active };
        (go.transform.localPosition, go.transform.localRotation, go.transform.localScale) = (st.localPosition, st.localRotation, st.localScale);
        (map[source], map[st]) = (go, go.transform);
        foreach (var c in source.components.Where(c => c is not Transform && !c.destroyed))
        {
            var copy = (Component)Activator.CreateInstance(c.GetType(), true);
            go.Attach(copy);
            map[c] = copy;
        }
        Children(source).ForEach(child => CloneTree(child, map).transform.Link(go.transform));
        return go;
    }

    // Unity's rule: public or [SerializeField]; never static, readonly, [NonSerialized] or delegates.
    private static bool IsSerialized(FieldInfo f)
        => !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

    // Walks the type hierarchy below Component (or object, for [Serializable] classes).
    private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
    {
        for (var t = source.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
        {
            foreach (var f in t.GetFields(Declared).Where(IsSerialized))
            {
                if (TryCopy(f.GetValue(source), map, depth, out var value))
                    f.SetValue(target, value);
            }
        }
    }

    private static bool TryCopy(object value, Dictionary<Object, Object> map, int depth, out object copy)
    {
        var type = value?.GetType();
        copy = value is Object o && map.TryGetValue(o, out var counterpart) ? counterpart : value;
        if (value is null || value is string || value is Object || type.IsValueType) return true;
        bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        if (depth < 10 && (type.IsArray || isList))
        {
            var items = ((IList)value).Cast<object>().Select(item => TryCopy(item, map, depth + 1, out var e) ? e : null).ToArray();
            var array = Array.CreateInstance(isList ? type.GetGenericArguments()[0] : type.GetElementType(), items.Length);
            Array.Copy(items, array, items.Length);
            copy = isList ? Activator.CreateInstance(type, array) : array;
            return true;
        }
        if (depth >= 10 || !type.IsClass || type.IsAbstract || !type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace?.StartsWith("System") == true)
            return false;
        copy = type.GetConstructor(Declared, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        CopyFields(value, copy, map, depth + 1);
        return true;
    }
}
