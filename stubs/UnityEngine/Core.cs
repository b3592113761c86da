// Stand-in for the Unity engine (core: Object, GameObject, components, coroutine types, attributes, Time,
// Application, Debug), not the engine itself: written for this project. Messages and frames: EngineLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public class Object
{
    [NonSerialized] private string objectName = "";
    [NonSerialized] internal bool destroyed, destroying;

    public virtual string name { get => objectName; set => objectName = value; }

    public override string ToString() => name;
    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

    // A destroyed object compares equal to null, as in Unity.
    private static bool IsNull(Object o) => o is null || o.destroyed;
    public static implicit operator bool(Object o) => !IsNull(o);
    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T Instantiate<T>(T original) where T : Object => EngineLoop.Instantiate(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => EngineLoop.Instantiate(original, parent);
    public static void Destroy(Object obj) => EngineLoop.Destroy(obj);
    public static T FindObjectOfType<T>() where T : Object => EngineLoop.FindAll<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => EngineLoop.FindAll<T>().ToArray();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true, asset;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, Type.EmptyTypes) { }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
        EngineLoop.Register(this);
        foreach (var type in components)
            AddComponent(type);
    }

    public Transform transform { get; private set; }
    public bool activeSelf => active;
    public bool activeInHierarchy => !destroyed && ActiveUp(true);
    internal bool IsAsset => transform.parent is null ? asset : transform.parent.gameObject.IsAsset;

    private bool ActiveUp(bool sceneOnly) => active && (transform.parent is null ? !sceneOnly || !asset : transform.parent.gameObject.ActiveUp(sceneOnly));

    public void SetActive(bool value)
    {
        if (active == value || destroyed) return;
        bool was = activeInHierarchy;
        active = value;
        EngineLoop.ActiveChanged(this, was);
    }

    internal void Attach(Component c)
    {
        c.gameObject = this;
        components.Add(c);
        if (c is Transform t)
            transform = t;
    }

    // Swaps a plain Transform for a RectTransform, keeping parent, children and local values.
    internal RectTransform EnsureRect()
    {
        if (transform is RectTransform rect) return rect;
        var old = transform;
        rect = new RectTransform { gameObject = this };
        rect.TakeOver(old);
        components[components.IndexOf(old)] = transform = rect;
        old.destroyed = true;
        return rect;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        if (typeof(Transform).IsAssignableFrom(componentType))
            return componentType == typeof(RectTransform) ? EnsureRect() : transform;
        var c = (Component)Activator.CreateInstance(componentType, true);
        Attach(c);
        if (c is UI.Graphic)
            EnsureRect();
        EngineLoop.Added(c);
        return c;
    }

    public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
    public T GetComponentInChildren<T>() => ActiveUp(false) ? FindDown<T>(this) : default;

    private static T FindDown<T>(GameObject go)
    {
        var found = go.GetComponent<T>();
        for (int i = 0; found == null && i < go.transform.childCount; i++)
        {
            var child = go.transform.GetChild(i).gameObject;
            if (child.active)
                found = FindDown<T>(child);
        }
        return found;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject?.transform;

    public override string name
    {
        get => gameObject is null ? base.name : gameObject.name;
        set
        {
            if (gameObject is null)
                base.name = value;
            else
                gameObject.name = value;
        }
    }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
}

public class Behaviour : Component
{
    [SerializeField] private bool m_Enabled = true;
    [NonSerialized] internal bool awoken, enabledSent, started;

    public bool enabled
    {
        get => m_Enabled;
        set
        {
            if (m_Enabled == value) return;
            m_Enabled = value;
            EngineLoop.EnabledChanged(this);
        }
    }

    public bool isActiveAndEnabled => m_Enabled && gameObject is not null && gameObject.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    [NonSerialized] internal readonly List<Coroutine> routines = new List<Coroutine>();

    public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartRoutine(this, routine);
    public void StopAllCoroutines() => EngineLoop.StopRoutines(this);
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public sealed class WaitForEndOfFrame : YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour owner;
    internal readonly IEnumerator routine;
    internal bool done;
    internal object waitFor;
    internal int frame;
    internal float until;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) => (this.owner, this.routine) = (owner, routine);
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HeaderAttribute : Attribute
{
    public readonly string header;

    public HeaderAttribute(string header) => this.header = header;
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : Attribute
{
    public readonly float min, max;

    public RangeAttribute(float min, float max) => (this.min, this.max) = (min, max);
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class TextAreaAttribute : Attribute { }

public static class Time
{
    /// <summary>
    /// In this stub the value starts at a fixed 1/90 s and changes only when the stub's loop sets
    /// it. Unity measures it from real frame times.
    /// </summary>
    public static float deltaTime { get; internal set; } = 1f / 90f;
    public static float time { get; internal set; }
    public static float timeSinceLevelLoad { get; internal set; }
    public static int frameCount { get; internal set; }
}

public static class Application
{
    public static int targetFrameRate { get; set; } = -1;

    /// <summary>
    /// Comes from the UNITY_DATA_PATH variable, or else from a Data folder under the working
    /// directory. In Unity, it is the player's or the project's data folder.
    /// </summary>
    public static string dataPath
    {
        get
        {
            string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
            return string.IsNullOrEmpty(path) ? Path.Combine(Directory.GetCurrentDirectory(), "Data") : path;
        }
    }

    /// <summary>
    /// Only sets EngineLoop.QuitRequested. Unity's Quit closes the player.
    /// </summary>
    public static void Quit() => EngineLoop.QuitRequested = true;
}

public static class Debug
{
    /// <summary>
    /// Log and LogWarning both print to standard output, so a warning looks the same as a message.
    /// Unity records each entry with its level in its own console and log.
    /// </summary>
    public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
    public static void LogWarning(object message) => Console.Out.WriteLine(message ?? "Null");
    public static void LogError(object message) => Console.Out.WriteLine("Error: " + (message ?? "Null"));
}
