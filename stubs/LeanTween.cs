// Stand-in for the LeanTween tween library: the calls the scripts make, as a small tween engine
// stepped once a frame by the engine stand-in (stubs/UnityEngine/Engine.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One tween: it starts on the frame after it is made and calls back when it ends.</summary>
public class LTDescr
{
    internal GameObject owner;
    internal bool hasOwner;
    internal int madeFrame;
    internal bool started;
    internal double time, passed;
    internal Action begin;
    internal Action<float> apply;
    internal Action onComplete;
    internal int repeat = 1;
    internal bool callEachRun;
    internal Func<float, float> ease = t => t;

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    /// <summary>-1 repeats until cancelled; onComplete fires after the last run (a delayedCall's
    /// callback fires after every run).</summary>
    public LTDescr setRepeat(int repeat) { this.repeat = repeat; return this; }
    /// <summary>Each run starts again from the start value (the only loop kind here).</summary>
    public LTDescr setLoopClamp() => this;
    public LTDescr setEaseInOutSine() { ease = t => -((float)Math.Cos(Math.PI * t) - 1) / 2; return this; }
    public LTDescr setEaseOutBack() { ease = t => 1 + 2.70158f * (t - 1) * (t - 1) * (t - 1) + 1.70158f * (t - 1) * (t - 1); return this; }
    public LTDescr setEaseOutQuart() { ease = t => 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t); return this; }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject owner, float time, Action begin = null, Action<float> apply = null)
    {
        var d = new LTDescr { owner = owner, hasOwner = owner != null, time = time, begin = begin, apply = apply, madeFrame = Engine.frame };
        tweens.Add(d);
        return d;
    }

    public static LTDescr delayedCall(float delayTime, Action callback) => delayedCall(null, delayTime, callback);
    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        var d = Add(gameObject, delayTime).setOnComplete(callback);
        d.callEachRun = true;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
        Add(gameObject, time, null, e => callOnUpdate(from + (to - from) * e));

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        var from = Vector3.zero;
        return Add(gameObject, time, () => from = t.localScale, e => t.localScale = from + (to - from) * e);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        float from = 0;
        return Add(gameObject, time, () => from = t.localPosition.x,
            e => t.localPosition = new Vector3(from + (to - from) * e, t.localPosition.y, t.localPosition.z));
    }

    /// <summary>
    /// moveY and move are internal in this stub, while LeanTween's own are public; here they are
    /// reached through LeanMoveY and LeanMove.
    /// </summary>
    internal static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        float from = 0;
        return Add(gameObject, time, () => from = t.position.y,
            e => t.position = new Vector3(t.position.x, from + (to - from) * e, t.position.z));
    }

    internal static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        var from = Vector3.zero;
        return Add(gameObject, time, () => from = t.position, e => t.position = from + (to - from) * e);
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        float from = 0;
        return Add(gameObject, time, () => from = t.rotation.eulerAngles.z, e => t.rotation = Quaternion.Euler(0, 0, from + (to - from) * e));
    }

    /// <summary>Stops every tween on the object; no callback fires.</summary>
    public static void cancel(GameObject gameObject)
    {
        if ((object)gameObject != null) tweens.RemoveAll(d => ReferenceEquals(d.owner, gameObject));
    }

    /// <summary>One frame's step, called by the frame loop.</summary>
    internal static void Update()
    {
        foreach (var d in tweens.ToArray())
        {
            if (!tweens.Contains(d) || d.madeFrame >= Engine.frame) continue;
            if (d.hasOwner && d.owner == null) { tweens.Remove(d); continue; }
            if (!d.started) { d.started = true; d.begin?.Invoke(); }
            d.passed += Time.deltaTime;
            float t = d.time <= 0 || d.passed >= d.time - 1e-6 ? 1 : (float)(d.passed / d.time);
            if (d.apply != null) Engine.Guard(() => d.apply(d.ease(t)));
            if (t < 1 || !tweens.Contains(d)) continue;
            if (d.repeat < 0 || --d.repeat > 0)
            {
                d.passed = 0;
                if (d.callEachRun && d.onComplete != null) Engine.Guard(d.onComplete);
                continue;
            }
            tweens.Remove(d);
            if (d.onComplete != null) Engine.Guard(d.onComplete);
        }
    }

    /// <summary>Drops every tween (a fresh start).</summary>
    internal static void Reset() => tweens.Clear();
}

public static class LeanTweenExt
{
    public static void LeanCancel(this GameObject gameObject) => LeanTween.cancel(gameObject);
    public static LTDescr LeanDelayedCall(this GameObject gameObject, float delayTime, Action action) =>
        LeanTween.delayedCall(gameObject, delayTime, action);
    public static LTDescr LeanScale(this GameObject gameObject, Vector3 to, float time) => LeanTween.scale(gameObject, to, time);
    public static LTDescr LeanMoveY(this GameObject gameObject, float to, float time) => LeanTween.moveY(gameObject, to, time);
    public static LTDescr LeanMove(this Transform transform, Vector3 to, float time) => LeanTween.move(transform.gameObject, to, time);
}
