// Replaces the LeanTween tweening library: LeanTween, LTDescr and the LeanTweenExt extension methods
// the game scripts call. Tweens really interpolate; they are advanced by Time.deltaTime once per
// frame from UnityEngine.EngineLoop.AfterUpdate. A tween whose GameObject was destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    public int id;
    public int uniqueId => id;

    internal GameObject target;
    internal bool hasTarget, started, alive = true, isCallback;
    internal float time, delay, elapsed;
    internal int repeatsLeft;             // further plays after the current one; -1 = forever
    internal Func<float, float> ease = LeanTween.Linear;
    internal Action onStart;              // captures the start values when the tween begins (after its delay)
    internal Action<float> apply;         // applies the eased ratio
    internal Action onLoop;               // called when a new loop begins
    internal Action onComplete;

    public LTDescr setOnComplete(Action a) { onComplete = a; return this; }
    public LTDescr setDelay(float d) { delay = d; return this; }
    /// <summary>n plays in all; -1 = forever. Each new play starts again from the start values.</summary>
    public LTDescr setRepeat(int n) { repeatsLeft = n < 0 ? -1 : Math.Max(0, n - 1); return this; }
    /// <summary>Restart from the start at each loop end; loops forever unless a repeat count was set.</summary>
    public LTDescr setLoopClamp() { if (repeatsLeft == 0) repeatsLeft = -1; return this; }

    public LTDescr setEaseInBack() { ease = LeanTween.InBack; return this; }
    public LTDescr setEaseInOutBounce() { ease = LeanTween.InOutBounce; return this; }
    public LTDescr setEaseInOutElastic() { ease = LeanTween.InOutElastic; return this; }
    public LTDescr setEaseInOutExpo() { ease = LeanTween.InOutExpo; return this; }
    public LTDescr setEaseInOutSine() { ease = LeanTween.InOutSine; return this; }
    public LTDescr setEaseOutQuart() { ease = LeanTween.OutQuart; return this; }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int nextId;

    static LeanTween() { EngineLoop.AfterUpdate += Update; }

    // ---- easing curves: ratio 0..1 -> eased ratio (may overshoot) ----
    internal static float Linear(float t) => t;
    internal static float InBack(float t) { const float s = 1.70158f; return t * t * ((s + 1) * t - s); }
    internal static float InOutSine(float t) => -(MathF.Cos(MathF.PI * t) - 1) / 2;
    internal static float OutQuart(float t) => 1 - MathF.Pow(1 - t, 4);
    internal static float InOutExpo(float t) =>
        t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? MathF.Pow(2, 20 * t - 10) / 2 : (2 - MathF.Pow(2, -20 * t + 10)) / 2;
    internal static float InOutElastic(float t)
    {
        if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
        float k = 2 * MathF.PI / 4.5f, s = MathF.Sin((20 * t - 11.125f) * k);
        return t < 0.5f ? -MathF.Pow(2, 20 * t - 10) * s / 2 : MathF.Pow(2, -20 * t + 10) * s / 2 + 1;
    }
    static float OutBounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1 / d) return n * t * t;
        if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d; return n * t * t + 0.984375f;
    }
    internal static float InOutBounce(float t) => t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;

    static Vector3 Lerp(Vector3 a, Vector3 b, float r) => a + (b - a) * r;

    static LTDescr Add(GameObject go, float time, Action onStart, Action<float> apply)
    {
        var t = new LTDescr { id = ++nextId, target = go, hasTarget = go != null, time = time, onStart = onStart, apply = apply };
        tweens.Add(t);
        return t;
    }

    // ---- frame update ----
    static void Update()
    {
        float dt = Time.deltaTime;
        Exception error = null;   // a throwing callback does not stop the other tweens; rethrown at the end
        foreach (var t in tweens.ToArray())
        {
            try { Advance(t, dt); }
            catch (Exception e) { error ??= e; }
        }
        if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
    }

    static void Advance(LTDescr t, float dt)
    {
        if (!t.alive) return;
        if (t.hasTarget && t.target == null) { Remove(t); return; }
        t.elapsed += dt;
        if (t.elapsed < t.delay) return;
        if (!t.started) { t.started = true; t.onStart?.Invoke(); }
        // Loop ends inside one frame are each completed (a long frame fires a repeating timer several times).
        for (int guard = 0; t.alive && guard < 10000; guard++)
        {
            float run = t.elapsed - t.delay;
            float p = t.time <= 0 ? 1 : Math.Min(1f, run / t.time);
            t.apply?.Invoke(t.ease(p));
            if (p < 1) break;
            if (t.repeatsLeft == 0)
            {
                Remove(t);
                t.onComplete?.Invoke();
                break;
            }
            if (t.repeatsLeft > 0) t.repeatsLeft--;
            t.elapsed = t.delay + (t.time <= 0 ? 0 : run - t.time);
            t.onLoop?.Invoke();
            // A repeating delayedCall calls back at each loop end; other tweens only when all plays are done.
            if (t.isCallback) t.onComplete?.Invoke();
            if (t.time <= 0) break;
        }
    }

    static void Remove(LTDescr t) { t.alive = false; tweens.Remove(t); }

    // ---- cancel ----
    public static void cancel(GameObject go)
    {
        foreach (var t in tweens.ToArray())
            if (t.hasTarget && (object)t.target == (object)go) Remove(t);
    }

    public static void cancel(int uniqueId)
    {
        foreach (var t in tweens.ToArray())
            if (t.id == uniqueId) Remove(t);
    }

    // ---- tweens ----
    public static LTDescr delayedCall(float delayTime, Action callback) => delayedCall(null, delayTime, callback);

    public static LTDescr delayedCall(GameObject go, float delayTime, Action callback)
    {
        var t = Add(go, delayTime, null, null);
        t.isCallback = true;
        t.onComplete = callback;
        return t;
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        Vector3 from = default;
        return Add(go, time, () => from = go.transform.position, r => go.transform.position = Lerp(from, to, r));
    }

    public static LTDescr moveY(GameObject go, float to, float time)
    {
        float from = 0;
        return Add(go, time, () => from = go.transform.position.y, r =>
        {
            Vector3 p = go.transform.position;
            p.y = from + (to - from) * r;
            go.transform.position = p;
        });
    }

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        float from = 0;
        return Add(go, time, () => from = go.transform.localPosition.y, r =>
        {
            Vector3 p = go.transform.localPosition;
            p.y = from + (to - from) * r;
            go.transform.localPosition = p;
        });
    }

    /// <summary>Catmull-Rom path through pts[1..n-2]; the first and last points only shape the ends.</summary>
    public static LTDescr moveSpline(GameObject go, Vector3[] pts, float time)
    {
        return Add(go, time, null, r =>
        {
            int segs = pts.Length - 3;
            if (segs < 1) { go.transform.position = pts[pts.Length - 1]; return; }
            float u = Math.Clamp(r, 0f, 1f) * segs;
            int s = Math.Min((int)u, segs - 1);
            float x = u - s, x2 = x * x, x3 = x2 * x;
            Vector3 p0 = pts[s], p1 = pts[s + 1], p2 = pts[s + 2], p3 = pts[s + 3];
            go.transform.position = (p1 * 2f + (p2 - p0) * x + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * x2
                                     + (p1 * 3f - p0 - p2 * 3f + p3) * x3) * 0.5f;
        });
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        Vector3 from = default;
        var t = Add(go, time, () => from = go.transform.localScale, r => go.transform.localScale = Lerp(from, to, r));
        return t;
    }

    /// <summary>Turns the local z angle to the target by the shorter way round.</summary>
    public static LTDescr rotateZ(GameObject go, float to, float time)
    {
        float from = 0, end = to;
        return Add(go, time, () =>
        {
            from = go.transform.localEulerAngles.z;
            end = to;
            while (end - from > 180) end -= 360;
            while (end - from < -180) end += 360;
        }, r =>
        {
            Vector3 e = go.transform.localEulerAngles;
            e.z = from + (end - from) * r;
            go.transform.localEulerAngles = e;
        });
    }

    /// <summary>Turns by `add` degrees about a world axis; each loop turns again from where it is.</summary>
    public static LTDescr rotateAround(GameObject go, Vector3 axis, float add, float time) => RotateBy(go, axis, add, time, false);

    /// <summary>Turns by `add` degrees about a local axis; each loop turns again from where it is.</summary>
    public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float add, float time) => RotateBy(go, axis, add, time, true);

    static LTDescr RotateBy(GameObject go, Vector3 axis, float add, float time, bool local)
    {
        float done = 0;
        var t = Add(go, time, null, r =>
        {
            Quaternion q = Quaternion.AngleAxis(add * r - done, axis);
            done = add * r;
            if (local) go.transform.localRotation = go.transform.localRotation * q;
            else go.transform.rotation = q * go.transform.rotation;
        });
        t.onLoop = () => done = 0;
        return t;
    }

    public static LTDescr value(GameObject go, Action<float> onUpdate, float from, float to, float time) =>
        Add(go, time, null, r => onUpdate(from + (to - from) * r));
}

public static class LeanTweenExt
{
    public static LTDescr LeanMove(this GameObject go, Vector3 to, float time) => LeanTween.move(go, to, time);
    public static LTDescr LeanMove(this Transform tr, Vector3 to, float time) => LeanTween.move(tr.gameObject, to, time);
    public static LTDescr LeanScale(this GameObject go, Vector3 to, float time) => LeanTween.scale(go, to, time);
    public static LTDescr LeanMoveLocalY(this GameObject go, float to, float time) => LeanTween.moveLocalY(go, to, time);
    public static LTDescr LeanRotateAroundLocal(this GameObject go, Vector3 axis, float add, float time) =>
        LeanTween.rotateAroundLocal(go, axis, add, time);
}
