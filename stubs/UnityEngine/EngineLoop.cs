// Stand-in for Unity's player loop (not Unity API): the program and the tests call Frame and Reset.
// Runs the lifecycle messages, coroutines, tweens, physics steps and end-of-frame destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine;

public static class EngineLoop
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<MonoBehaviour> behaviours = new();
    internal static readonly List<Collider> colliders = new();
    internal static readonly List<Rigidbody> bodies = new();
    internal static readonly List<Camera> cameras = new();
    static readonly List<(Object obj, double time)> doomed = new();
    static readonly List<Coroutine> routines = new();


    internal enum M { Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnCollisionEnter }
    static readonly string[] names = Enum.GetNames(typeof(M));
    static readonly Dictionary<Type, Action<MonoBehaviour, object>[]> methods = new();
    const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // Messages are private instance methods found by name, compiled once per type.
    static Action<MonoBehaviour, object>[] Methods(Type type)
    {
        if (methods.TryGetValue(type, out var ms)) return ms;
        ms = new Action<MonoBehaviour, object>[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            MethodInfo mi = null;
            for (var t = type; mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
                mi = (i == (int)M.OnCollisionEnter ? t.GetMethod(names[i], Declared, null, new[] { typeof(Collision) }, null) : null)
                    ?? t.GetMethod(names[i], Declared, null, Type.EmptyTypes, null);
            if (mi == null) continue;
            var self = Expression.Parameter(typeof(MonoBehaviour));
            var arg = Expression.Parameter(typeof(object));
            var args = mi.GetParameters().Length == 1 ? new[] { Expression.Convert(arg, typeof(Collision)) } : new Expression[0];
            // The call's return value is dropped, so a message written as an IEnumerator, such as
            // a coroutine Start, is called but its body never runs; Unity starts such a Start as a
            // coroutine.
            ms[i] = Expression.Lambda<Action<MonoBehaviour, object>>(Expression.Call(Expression.Convert(self, mi.DeclaringType), mi, args), self, arg).Compile();
        }
        return methods[type] = ms;
    }

    internal static void Call(MonoBehaviour mb, M m, object arg = null)
    {
        var call = Methods(mb.GetType())[(int)m];
        if (call == null) return;
        try { call(mb, arg); }
        catch (Exception e) { Report(e); }
    }

    // A script's exception is logged and the loop goes on, as in Unity.
    internal static void Report(Exception e) => Console.WriteLine(e);

    static IList Registry(Component c) => c is MonoBehaviour ? behaviours : c is Collider ? colliders : c is Rigidbody ? bodies : c is Camera ? cameras : null;
    internal static void Register(Component c) => Registry(c)?.Add(c);

    // Brings a behaviour in line with its object: Awake once active, then OnEnable/OnDisable.
    internal static void Sync(MonoBehaviour mb)
    {
        if (mb.destroyed) return;
        if (mb.go.activeInHierarchy && !mb.awoken) { mb.awoken = true; Call(mb, M.Awake); }
        bool act = mb.go.activeInHierarchy, on = act && mb.enabled && !mb.destroyed;
        if (on && !mb.running) { mb.running = true; Call(mb, M.OnEnable); }
        else if (!on && mb.running)
        {
            mb.running = false;
            if (!act) StopCoroutines(mb);
            Call(mb, M.OnDisable);
        }
    }

    internal static void Refresh(GameObject go)
    {
        if (go.destroyed) return;
        foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
        foreach (var k in go.tr.kids.ToArray()) Refresh(k.go);
    }

    internal static void Collect(GameObject go, List<GameObject> list)
    {
        list.Add(go);
        foreach (var k in go.tr.kids) Collect(k.go, list);
    }

    internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
    {
        if (routine == null) throw new ArgumentNullException(nameof(routine));
        if (!mb.go.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = mb };
        c.stack.Add(routine);
        routines.Add(c);
        Step(c);
        return c;
    }

    internal static void StopCoroutines(MonoBehaviour mb) { foreach (var c in routines) if (ReferenceEquals(c.owner, mb)) c.done = true; }

    // Runs a coroutine to its next yield; nested enumerators go on an explicit stack, not the call stack.
    static void Step(Coroutine c)
    {
        c.frame = Time.frameCount;
        c.until = -1;
        while (!c.done)
        {
            if (c.stack.Count == 0) { c.done = true; break; }
            var top = c.stack[^1];
            bool more;
            try { more = top.MoveNext(); }
            catch (Exception e) { Report(e); c.done = true; break; }
            if (!more) { c.stack.RemoveAt(c.stack.Count - 1); continue; }
            switch (top.Current)
            {
                case IEnumerator inner: c.stack.Add(inner); continue;
                case WaitForSeconds w: c.until = Time.now + w.seconds; c.real = false; return;
                case WaitForSecondsRealtime r: c.until = Time.unscaledNow + r.seconds; c.real = true; return;
                // Any other yielded value, null included, resumes at the next frame's coroutine
                // pass. Unity instead waits for the end of the frame on WaitForEndOfFrame, for the
                // next fixed step on WaitForFixedUpdate, and for a yielded Coroutine to finish.
                default: return;
            }
        }
    }

    static void RunCoroutines()
    {
        foreach (var c in routines.ToArray())
        {
            if (c.done) continue;
            if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
            if (c.frame == Time.frameCount) continue;
            if ((c.real ? Time.unscaledNow : Time.now) + 1e-6 >= c.until) Step(c);
        }
        routines.RemoveAll(c => c.done);
    }

    internal static void Destroy(Object obj, float t) { if (!Object.Dead(obj)) doomed.Add((obj, Time.now + t)); }

    static void DestroyDue(bool all)
    {
        Predicate<(Object, double time)> due = d => all || d.time <= Time.now + 1e-6;
        for (int pass = 0; pass < 100 && doomed.Exists(due); pass++)
        {
            var now = doomed.FindAll(due);
            doomed.RemoveAll(due);
            foreach (var d in now) DestroyNow(d.obj);
        }
    }

    static void Disable(Component c)
    {
        if (c is MonoBehaviour mb && mb.running) { mb.running = false; Call(mb, M.OnDisable); }
    }

    // OnDestroy reaches only behaviours that were awake, as in Unity (prefabs never were).
    static void Kill(Component c)
    {
        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, M.OnDestroy);
        c.destroyed = true;
        Registry(c)?.Remove(c);
    }

    static void DestroyNow(Object o)
    {
        // Destroying a Transform is skipped without a word, while Unity refuses it with a logged
        // error.
        if (o.destroyed || o is Transform) return;
        if (o is Component c) { Disable(c); Kill(c); c.go.comps.Remove(c); return; }
        if (!(o is GameObject g)) { o.destroyed = true; return; }
        var all = new List<GameObject>();
        Collect(g, all);
        foreach (var x in all) foreach (var k in x.comps.ToArray()) Disable(k);
        foreach (var x in all)
        {
            foreach (var k in x.comps.ToArray()) Kill(k);
            x.destroyed = true;
            objects.Remove(x);
        }
        g.tr.par?.kids.Remove(g.tr);
    }

    static void Each(M m)
    {
        // Behaviours run in the order they were registered, and nothing here stands for Unity's
        // Script Execution Order settings.
        foreach (var mb in behaviours.ToArray()) if (mb.running && mb.started && !mb.destroyed) Call(mb, m);
    }

    static void RunStarts()
    {
        foreach (var mb in behaviours.ToArray())
            if (mb.running && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, M.Start); }
    }

    // One frame: Starts, fixed steps (FixedUpdate + physics), Update, coroutines, tweens, LateUpdate, destroys.
    public static void Frame(float deltaTime)
    {
        Time.frameCount++;
        Time.unscaledDeltaTime = deltaTime;
        Time.frameDelta = deltaTime * Time.timeScale;
        Time.now += Time.frameDelta;
        Time.unscaledNow += deltaTime;
        RunStarts();
        // No cap limits the catch-up: deltaTime 1 with fixedDeltaTime 0.25 runs 4 steps in one
        // frame. Unity clamps a frame's time to Time.maximumDeltaTime, a third of a second by
        // default, which bounds the steps.
        while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-7)
        {
            Time.fixedNow += Time.fixedDeltaTime;
            Time.inFixed = true;
            Each(M.FixedUpdate);
            Physics.Step(Time.fixedDeltaTime);
            Time.inFixed = false;
        }
        RunStarts();
        Each(M.Update);
        RunCoroutines();
        DG.Tweening.DOTween.Step(Time.deltaTime);
        Each(M.LateUpdate);
        DestroyDue(false);
        Input.EndFrame();
    }

    // As quitting: OnApplicationQuit, then every object destroyed at once (OnDisable, OnDestroy);
    // then clears time, input, coroutines and tweens.
    public static void Reset()
    {
        foreach (var mb in behaviours.ToArray()) if (mb.awoken && mb.go.activeInHierarchy) Call(mb, M.OnApplicationQuit);
        for (int pass = 0; pass < 10 && objects.Count > 0; pass++)
            foreach (var g in objects.ToArray()) if (!g.destroyed && g.tr.par is null) DestroyNow(g);
        DestroyDue(true);
        foreach (IList l in new IList[] { objects, behaviours, colliders, bodies, cameras, doomed, routines }) l.Clear();
        DG.Tweening.DOTween.Clear();
        Physics.contacts.Clear();
        Input.Clear();
        Time.Clear();
    }
}

// Instantiate: clones an object with its children and components, pointing inner references at the clones.
static class Cloner
{
    static readonly Dictionary<Type, FieldInfo[]> fields = new();
    static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

    internal static Object Clone(Object orig, Transform parent, bool pose, Vector3 pos, Quaternion rot)
    {
        if (Object.Dead(orig)) throw new ArgumentException("The Object you want to instantiate is null.");
        if (!(orig is GameObject) && !(orig is Component)) return orig.RawClone();
        var src = orig as GameObject ?? ((Component)orig).go;
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var gos = new List<GameObject>();
        EngineLoop.Collect(src, gos);
        var made = new List<Object>();
        foreach (var g in gos)
        {
            made.Add((Object)(map[g] = g.RawClone()));
            foreach (var c in g.comps) made.Add((Object)(map[c] = c.RawClone()));
        }
        foreach (var o in made) RemapFields(o, map);
        var root = (GameObject)map[src];
        var rt = root.tr;
        rt.par = parent;
        parent?.kids.Add(rt);
        if (pose) { rt.position = pos; rt.rotation = rot; }
        else if (parent is null) { rt.position = src.tr.position; rt.rotation = src.tr.rotation; }
        root.name = src.name + "(Clone)";
        foreach (var o in made)
        {
            if (o is GameObject g) { EngineLoop.objects.Add(g); continue; }
            if (o is MonoBehaviour mb) mb.awoken = mb.started = mb.running = false;
            EngineLoop.Register((Component)o);
        }
        EngineLoop.Refresh(root);
        return (Object)map[orig];
    }

    /// <summary>
    /// Every reference field is visited, private or public, serialized or not, whereas Unity's
    /// Instantiate copies only serialized fields.
    /// </summary>
    static FieldInfo[] Fields(Type type)
    {
        if (fields.TryGetValue(type, out var fs)) return fs;
        var list = new List<FieldInfo>();
        for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.FieldType.IsValueType || f.FieldType == typeof(object)) list.Add(f);
        return fields[type] = list.ToArray();
    }

    static void RemapFields(object o, Dictionary<object, object> map)
    {
        foreach (var f in Fields(o.GetType()))
        {
            var v = f.GetValue(o);
            var n = Remap(v, map);
            if (!ReferenceEquals(n, v)) f.SetValue(o, n);
        }
    }

    static bool IsClosure(Type t) => t.Name.Contains("DisplayClass");

    // Objects inside the original map to their clones; arrays, lists and closures are copied;
    // anything else (assets, outside objects) is kept.
    static object Remap(object v, Dictionary<object, object> map)
    {
        if (v == null || v is Object && !map.ContainsKey(v) || v is string) return v;
        if (map.TryGetValue(v, out var m)) return m;
        if (v is Delegate d) return RemapDelegate(d, map);
        var t = v.GetType();
        if (v is Array a)
        {
            var c = (Array)a.Clone();
            map[v] = c;
            if (a.Rank == 1 && !t.GetElementType().IsValueType)
                for (int i = 0; i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), map), i);
            return c;
        }
        var def = t.IsGenericType ? t.GetGenericTypeDefinition() : null;
        if (def == typeof(List<>))
        {
            var l = (IList)(map[v] = Activator.CreateInstance(t));
            foreach (var e in (IList)v) l.Add(Remap(e, map));
            return l;
        }
        if (!IsClosure(t)) return v;
        var copy = map[v] = memberwise.Invoke(v, null);
        RemapFields(copy, map);
        return copy;
    }

    // Listeners bound to objects inside the original (directly or through a closure) move to the clones.
    static object RemapDelegate(Delegate d, Dictionary<object, object> map)
    {
        var list = d.GetInvocationList();
        bool changed = false;
        for (int i = 0; i < list.Length; i++)
        {
            var target = list[i].Target;
            var n = target == null || map.ContainsKey(target) || IsClosure(target.GetType()) ? Remap(target, map) : target;
            if (ReferenceEquals(n, target)) continue;
            list[i] = Delegate.CreateDelegate(list[i].GetType(), n, list[i].Method);
            changed = true;
        }
        return changed ? Delegate.Combine(list) : d;
    }
}
