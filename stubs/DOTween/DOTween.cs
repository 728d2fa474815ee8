// Stand-in for DOTween (DG.Tweening): tweens advanced by the engine's loop after Update, frame by frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

public enum Ease { Linear, InOutSine, OutQuint, OutExpo, InBack }
public enum RotateMode { Fast }

public class Tween
{
    internal UnityEngine.Object target;
    internal float duration, elapsed;
    /// <summary>
    /// The default ease is Linear here, whereas DOTween's default ease type is OutQuad.
    /// </summary>
    internal Ease ease = Ease.Linear;
    internal bool relative, begun, dead;
    internal Action<Tween> begin;
    internal Action<float> apply;

    // Start and end values are read at the first update, so SetRelative after creation counts.
    internal void Begin()
    {
        if (begun) return;
        begun = true;
        begin(this);
    }

    internal void Complete()
    {
        Begin();
        apply(1);
        dead = true;
    }

    internal static float Eased(Ease e, float t)
    {
        switch (e)
        {
            case Ease.InOutSine: return -(float)(Math.Cos(Math.PI * t) - 1) / 2;
            case Ease.OutQuint: return 1 - (float)Math.Pow(1 - t, 5);
            case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
            case Ease.InBack: return 2.70158f * t * t * t - 1.70158f * t * t;
            default: return t;
        }
    }
}

public class Tweener : Tween { }

public static class DOTween
{
    static readonly List<Tween> tweens = new();

    internal static Tweener Make(UnityEngine.Object target, float duration, Action<Tween> begin, Action<float> apply)
    {
        var tw = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
        if (duration <= 0) tw.Complete();
        else tweens.Add(tw);
        return tw;
    }

    public static int Kill(object target, bool complete = false)
    {
        int n = 0;
        foreach (var tw in tweens.ToArray())
            if (!tw.dead && ReferenceEquals(tw.target, target))
            {
                if (complete) tw.Complete();
                tw.dead = true;
                n++;
            }
        tweens.RemoveAll(t => t.dead);
        return n;
    }

    internal static void Step(float dt)
    {
        foreach (var tw in tweens.ToArray())
        {
            if (tw.dead || !tw.target) { tw.dead = true; continue; }
            try
            {
                tw.Begin();
                tw.elapsed += dt;
                float k = tw.elapsed >= tw.duration ? 1 : tw.elapsed / tw.duration;
                tw.apply(Tween.Eased(tw.ease, k));
                if (k >= 1) tw.dead = true;
            }
            catch (Exception e) { tw.dead = true; EngineLoop.Report(e); }
        }
        tweens.RemoveAll(t => t.dead);
    }

    internal static void Clear() => tweens.Clear();
}

public static class TweenSettingsExtensions
{
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
}

public static class ShortcutExtensions
{
    static Vector3 Lerp(Vector3 a, Vector3 b, float k) => a + (b - a) * k;

    // An offset that swings vibrato times, fading out, and is back at zero at the end.
    static float Punch(float k, int vibrato, float elasticity)
    {
        if (k >= 1) return 0;
        float f = (float)Math.Sin(k * Math.PI * 2 * Math.Max(1, vibrato)) * (1 - k);
        return f < 0 ? f * elasticity : f;
    }

    public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
    {
        Vector3 s = default, e = default;
        // The mode argument is ignored and Euler angles are interpolated directly. Going from 350
        // to 10 degrees therefore turns 340 degrees backwards, where DOTween's Fast mode takes the
        // shortest 20-degree route.
        return DOTween.Make(t, duration, tw => { s = t.localEulerAngles; e = tw.relative ? s + endValue : endValue; },
            k => t.localEulerAngles = Lerp(s, e, k));
    }

    public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
    {
        Vector3 s = default, e = default;
        return DOTween.Make(t, duration, tw => { s = t.localScale; e = tw.relative ? s + endValue : endValue; },
            k => t.localScale = Lerp(s, e, k));
    }

    public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
    {
        Vector3 s = default;
        return DOTween.Make(t, duration, tw => s = t.localPosition,
            k => t.localPosition = s + punch * Punch(k, vibrato, elasticity));
    }

    public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
    {
        Quaternion s = default;
        return DOTween.Make(t, duration, tw => s = t.localRotation,
            k => t.localRotation = s * Quaternion.Euler(punch * Punch(k, vibrato, elasticity)));
    }

    public static Tweener DOFade(this Graphic g, float endValue, float duration)
    {
        float s = 0, e = 0;
        return DOTween.Make(g, duration, tw => { s = g.color.a; e = tw.relative ? s + endValue : endValue; },
            k => { var c = g.color; c.a = s + (e - s) * k; g.color = c; });
    }

    public static int DOKill(this Transform t, bool complete = false) => DOTween.Kill(t, complete);
    public static int DOKill(this Graphic g, bool complete = false) => DOTween.Kill(g, complete);
}
