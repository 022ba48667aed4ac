/*
 * One float tween from one value to another over a duration in milliseconds. It can wait for a
 * delay first and can pass through an easing function. FloatAnimator advances it every frame and
 * calls CallFinished once Advance returns true. Tag lets several animations be cancelled together.
 */
using UnityEngine;
using System;

public class FloatAnimation
{
    float _from;
    float _to;
    float _duration;
    float _delay;
    float _elapsed;
    Action<float> _act;
    Action _finished;
    Func<float, float> _easer;

    public FloatAnimation(float from, float to, float duration, Action<float> act, Action finished = null, Func<float, float> easer = null, float delay = 0, string tag = null)
    {
        _from = from;
        _to = to;
        _duration = duration;
        _act = act;
        _finished = finished;
        _easer = easer;
        _delay = delay;
        Tag = tag;
    }

    /// <summary>
    /// Shorthand for a delayed animation without easing.
    /// </summary>
    public FloatAnimation(float from, float to, float duration, Action<float> act, Action finished, float delay)
        : this(from, to, duration, act, finished, null, delay)
    {
    }

    internal string Tag
    {
        get; private set;
    }

    public void Reset()
    {
        // Zeroing the elapsed time replays the animation from its start, including its delay.
        _elapsed = 0;
    }

    // Advances by the given game milliseconds and applies the value; true once it reached its end.
    internal bool Advance(float milliseconds)
    {
        _elapsed += milliseconds;
        float time = _elapsed - _delay;
        if (time < 0)
        {
            return false;
        }

        if (time >= _duration)
        {
            _act(_to);
            return true;
        }

        float t = time / _duration;
        if (_easer != null)
        {
            t = _easer(t);
        }
        // Not Mathf.Lerp: it clamps, and elastic easing overshoots 1.
        _act(_from + (_to - _from) * t);
        return false;
    }

    internal void CallFinished()
    {
        if (_finished != null)
        {
            _finished();
        }
    }

    public static float EaseInQuad(float t)
    {
        return t * t;
    }

    public static float EaseOutQuad(float t)
    {
        return t * (2 - t);
    }

    public static float EaseInOutQuad(float t)
    {
        if (t < 0.5f)
        {
            return 2 * t * t;
        }
        // Both halves meet at t = 0.5, where the value is 0.5. Example: t = 0.75 gives -1 + 2.5 ×
        // 0.75 = 0.875.
        return -1 + (4 - 2 * t) * t;
    }

    public static float EaseOutElastic(float t)
    {
        // Starts exactly at 0: for t = 0 the sine is sin(-π/2) = -1, so the result is 1 × -1 + 1.
        // The curve then swings past 1 and settles near it.
        return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - 0.075f) * 2 * Mathf.PI / 0.3f) + 1;
    }
}
