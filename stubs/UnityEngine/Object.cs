// Stand-in for Unity's engine (UnityEngine): objects, game objects, components, behaviours, coroutine handles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    static int lastId;
    internal int id = ++lastId;
    internal bool destroyed;
    string objName = "";
    public virtual string name { get => objName; set => objName = value; }
    public int GetInstanceID() => id;
    public override string ToString() => name + " (" + GetType().FullName + ")";
    public override bool Equals(object o) => base.Equals(o);
    public override int GetHashCode() => base.GetHashCode();

    // A destroyed object compares equal to null, as in Unity.
    internal static bool Dead(Object o) => o is null || o.destroyed;
    public static implicit operator bool(Object o) => !Dead(o);
    public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    internal Object RawClone()
    {
        var c = (Object)MemberwiseClone();
        c.id = ++lastId;
        return c;
    }

    public static void Destroy(Object obj, float t = 0f) => EngineLoop.Destroy(obj, t);

    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, default, default);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, default, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);
    public static Object Instantiate(Object original) => Instantiate<Object>(original);
    public static Object Instantiate(Object original, Transform parent) => Instantiate<Object>(original, parent);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Instantiate<Object>(original, position, rotation);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Instantiate<Object>(original, position, rotation, parent);

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object =>
        EngineLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.Prepend<Object>(g)).OfType<T>().ToArray();
}

public sealed class GameObject : Object
{
    internal List<Component> comps = new();
    internal Transform tr;
    bool selfActive = true;
    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }

    public GameObject() : this("New Game Object") { }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        tr = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
        tr.go = this;
        comps.Add(tr);
        EngineLoop.objects.Add(this);
        foreach (var t in components) AddComponent(t);
    }

    public Transform transform => tr;
    public bool activeSelf => selfActive;
    public bool activeInHierarchy => !destroyed && selfActive && (tr.par is null || tr.par.go.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (selfActive == value || destroyed) return;
        selfActive = value;
        EngineLoop.Refresh(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type)) return type.IsInstanceOfType(tr) ? tr : null;
        var c = (Component)Activator.CreateInstance(type, true);
        c.go = this;
        comps.Add(c);
        EngineLoop.Register(c);
        if (c is MonoBehaviour mb) EngineLoop.Sync(mb);
        return c;
    }

    public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
    /// <summary>
    /// Compares the whole name only, so a path such as "Parent/Child" finds nothing unless an
    /// object's name is that exact text; Unity treats a name containing '/' as a path through the
    /// hierarchy.
    /// </summary>
    public static GameObject Find(string name) => EngineLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
}

public class Component : Object
{
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go?.tr;
    public override string name { get => go.name; set => go.name = value; }
    public string tag { get => go.tag; set => go.tag = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
    public T[] GetComponents<T>() => go.GetComponents<T>();
}

public class Behaviour : Component
{
    bool on = true;
    public bool enabled
    {
        get => on;
        set
        {
            if (on == value) return;
            on = value;
            if (this is MonoBehaviour mb && go != null) EngineLoop.Sync(mb);
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started, running;
    public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
    public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);
    public static void print(object message) => Debug.Log(message);
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
}

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal readonly List<IEnumerator> stack = new();
    internal double until = -1;
    internal bool real, done;
    internal int frame;
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForSecondsRealtime : YieldInstruction
{
    internal float seconds;
    public WaitForSecondsRealtime(float time) { seconds = time; }
}
