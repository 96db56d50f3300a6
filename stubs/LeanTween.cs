// Stands in for LeanTween: a replacement that really tweens, stepped once per engine frame (Engine.TweenStep).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a list of tween descriptors that Engine.TweenStep advances once per frame, after
/// LateUpdate; each LTDescr adds up elapsed time, reads its start value once its delay has passed,
/// eases its place in the current leg and writes it to a transform or a callback, then drops itself
/// and calls onComplete. Engine.WorldReset drops every tween without calling onComplete. The enum
/// holds three ease types, where LeanTween's own LeanTweenType has many more, such as linear and
/// the quad, cubic and sine families.
/// </summary>
public enum LeanTweenType
{
    easeOutQuint,
    easeInOutCirc,
    easeOutElastic,
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Engine.TweenStep += Step;
        Engine.WorldReset += Reset;
    }

    public static LTDescr value(GameObject go, Action<float> onValue, float from, float to, float time)
    {
        var t = Add(new LTDescr(go, LTDescr.Kind.Value, time));
        t.onValue = onValue;
        t.from = new Vector3(from, 0f, 0f);
        t.to = new Vector3(to, 0f, 0f);
        return t;
    }

    public static LTDescr delayedCall(float delay, Action onComplete)
    {
        return delayedCall(null, delay, onComplete);
    }

    public static LTDescr delayedCall(GameObject go, float delay, Action onComplete)
    {
        var t = Add(new LTDescr(go, LTDescr.Kind.Call, delay));
        t.onComplete = onComplete;
        return t;
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        var t = Add(new LTDescr(go, LTDescr.Kind.Scale, time));
        t.to = to;
        return t;
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        var t = Add(new LTDescr(go, LTDescr.Kind.Move, time));
        t.to = to;
        return t;
    }

    public static LTDescr moveY(GameObject go, float to, float time)
    {
        var t = Add(new LTDescr(go, LTDescr.Kind.MoveY, time));
        t.to = new Vector3(to, 0f, 0f);
        return t;
    }

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        var t = Add(new LTDescr(go, LTDescr.Kind.MoveLocalY, time));
        t.to = new Vector3(to, 0f, 0f);
        return t;
    }

    // Drops the object's tweens without calling their onComplete.
    public static void cancel(GameObject go)
    {
        foreach (var t in tweens)
            if (ReferenceEquals(t.go, go))
                t.dead = true;
        tweens.RemoveAll(t => t.dead);
    }

    static LTDescr Add(LTDescr t)
    {
        tweens.Add(t);
        return t;
    }

    internal static void Drop(LTDescr t)
    {
        t.dead = true;
        tweens.Remove(t);
    }

    // Callbacks may start or cancel tweens: walk a copy; new ones start on the next frame.
    static void Step()
    {
        if (tweens.Count == 0)
            return;
        foreach (var t in tweens.ToArray())
            if (!t.dead)
                t.Update();
    }

    static void Reset()
    {
        foreach (var t in tweens)
            t.dead = true;
        tweens.Clear();
    }
}

public class LTDescr
{
    internal enum Kind { Call, Value, Scale, Move, MoveY, MoveLocalY }

    internal readonly GameObject go;
    internal bool dead;
    internal Vector3 from, to;   // one-value tweens use x
    internal Action<float> onValue;
    internal Action onComplete;

    readonly Kind kind;
    readonly bool bound;   // made for an object (a destroyed one ends the tween)
    readonly float time;
    float delay, passed;
    int legs = 1;          // 2 per ping-pong, 0 = forever
    bool unscaled, started;
    Func<float, float> ease = Linear;

    internal LTDescr(GameObject go, Kind kind, float time)
    {
        this.go = go;
        this.kind = kind;
        this.time = time;
        bound = !ReferenceEquals(go, null);
    }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setUseEstimatedTime(bool useEstimatedTime) { unscaled = useEstimatedTime; return this; }
    public LTDescr setLoopPingPong(int loops) { legs = loops > 0 ? loops * 2 : 0; return this; }

    public LTDescr setEase(LeanTweenType type)
    {
        switch (type)
        {
            case LeanTweenType.easeOutQuint: ease = OutQuint; break;
            case LeanTweenType.easeInOutCirc: ease = InOutCirc; break;
            case LeanTweenType.easeOutElastic: ease = OutElastic; break;
        }
        return this;
    }

    public LTDescr setEasePunch() { ease = Punch; return this; }
    public LTDescr setEaseShake() { ease = Shake; return this; }
    public LTDescr setEaseOutCubic() { ease = OutCubic; return this; }
    public LTDescr setEaseInOutSine() { ease = InOutSine; return this; }

    internal void Update()
    {
        if (bound && go == null)
        {
            LeanTween.Drop(this);
            return;
        }
        passed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (passed < delay)
            return;
        if (!started)
        {
            started = true;
            Begin();
        }

        float a = passed - delay;
        bool done = legs > 0 && a >= time * legs;
        float r;
        if (done)
            r = legs % 2 == 0 ? 0f : 1f;
        else if (time <= 0f)
            r = 1f;
        else
        {
            int leg = (int)(a / time);
            float u = a / time - leg;
            r = leg % 2 == 0 ? u : 1f - u;
        }
        if (kind != Kind.Call)
            Apply(ease(r));

        if (done && !dead)
        {
            LeanTween.Drop(this);
            if (onComplete != null)
                onComplete();
        }
    }

    // Start values of object tweens are read when the tween starts (after its delay).
    void Begin()
    {
        switch (kind)
        {
            case Kind.Scale: from = go.transform.localScale; break;
            case Kind.Move: from = go.transform.position; break;
            case Kind.MoveY: from.x = go.transform.position.y; break;
            case Kind.MoveLocalY: from.x = go.transform.localPosition.y; break;
        }
    }

    void Apply(float e)
    {
        Vector3 v = from + (to - from) * e;
        Transform tr = kind == Kind.Value ? null : go.transform;
        switch (kind)
        {
            case Kind.Value:
                onValue(v.x);
                break;
            case Kind.Scale:
                tr.localScale = v;
                break;
            case Kind.Move:
                tr.position = v;
                break;
            case Kind.MoveY:
                Vector3 p = tr.position;
                p.y = v.x;
                tr.position = p;
                break;
            case Kind.MoveLocalY:
                Vector3 lp = tr.localPosition;
                lp.y = v.x;
                tr.localPosition = lp;
                break;
        }
    }

    static float Linear(float t) => t;
    static float OutCubic(float t) => 1f - (1f - t) * (1f - t) * (1f - t);
    static float OutQuint(float t) => 1f - MathF.Pow(1f - t, 5f);
    static float InOutSine(float t) => (1f - MathF.Cos(MathF.PI * t)) / 2f;

    static float InOutCirc(float t)
    {
        return t < 0.5f
            ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f
            : (1f + MathF.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t))) / 2f;
    }

    static float OutElastic(float t)
    {
        if (t <= 0f) return 0f;
        if (t >= 1f) return 1f;
        return MathF.Pow(2f, -10f * t) * MathF.Sin((10f * t - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
    }

    // Out to the target quickly, then dying swings back to the start: 0 at both ends, 1 at the peak.
    static float Punch(float t)
    {
        const float peak = 0.12f;
        if (t <= 0f || t >= 1f) return 0f;
        if (t < peak) return MathF.Sin(t / peak * MathF.PI / 2f);
        float u = (t - peak) / (1f - peak);
        return (1f - u) * (1f - u) * (1f - u) * MathF.Cos(2.5f * MathF.PI * u);
    }

    // Two dying swings to the target side and the opposite side, back at the start at the end.
    static float Shake(float t)
    {
        if (t <= 0f || t >= 1f) return 0f;
        return MathF.Sin(4f * MathF.PI * t) * (1f - t);
    }
}
