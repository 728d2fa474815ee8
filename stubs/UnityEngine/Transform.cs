// Stand-in for Unity's engine (UnityEngine): the transform hierarchy and UI rect transforms.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    internal Transform par;
    internal List<Transform> kids = new();
    Vector3 lp, ls = Vector3.one;
    Quaternion lr = Quaternion.identity;

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

    public Vector3 position
    {
        get => par is null ? lp : par.TransformPoint(lp);
        set => lp = par is null ? value : par.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => par is null ? lr : par.rotation * lr;
        set => lr = par is null ? value : Quaternion.Inverse(par.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => par is null ? ls : Vector3.Scale(par.lossyScale, ls);

    public Vector3 forward
    {
        get => rotation * Vector3.forward;
        set { if (value.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(value); }
    }

    public Vector3 up
    {
        get => rotation * Vector3.up;
        set { if (value.sqrMagnitude > 1e-12f) rotation = Quaternion.FromToRotation(Vector3.up, value); }
    }

    public Vector3 right => rotation * Vector3.right;

    public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

    public Vector3 TransformPoint(Vector3 p)
    {
        var w = lp + lr * Vector3.Scale(ls, p);
        return par is null ? w : par.TransformPoint(w);
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
        if (!(par is null)) p = par.InverseTransformPoint(p);
        var v = Quaternion.Inverse(lr) * (p - lp);
        return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
    }

    static float Div(float a, float b) => b == 0 ? 0 : a / b;

    public Vector3 TransformDirection(Vector3 d) => rotation * d;
    public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

    public Transform parent { get => par; set => SetParent(value); }
    public int childCount => kids.Count;
    public Transform GetChild(int index) => kids[index];
    public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        if (ReferenceEquals(p, par)) return;
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        par?.kids.Remove(this);
        par = p;
        p?.kids.Add(this);
        if (worldPositionStays)
        {
            position = wp;
            rotation = wr;
            var s = p is null ? Vector3.one : p.lossyScale;
            ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
        }
        EngineLoop.Refresh(go);
    }
}

public sealed class RectTransform : Transform
{
    Vector2 size = new Vector2(100, 100);
    public Vector2 pivot = new Vector2(0.5f, 0.5f);

    public Vector2 sizeDelta
    {
        get => size;
        set
        {
            if (size == value) return;
            size = value;
            foreach (var g in GetComponents<UI.Graphic>()) g.DimensionsChanged();
        }
    }

    /// <summary>
    /// This stub takes the rect's size straight from sizeDelta and ignores anchors, unlike Unity,
    /// where sizeDelta is the size relative to the distance between the anchors and equals the rect
    /// size only when the anchors meet.
    /// </summary>
    public Rect rect => new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
}
