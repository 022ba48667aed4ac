/*
 * Interpolates between two values over a duration timed with Time.time from StartLerp. Nothing
 * advances on its own: each DoLerp reads the clock.
 */
using UnityEngine;

public class LerpFloatController
{
    float _startTime;
    float _duration;
    float _from;
    float _to;

    // Stays true until DoLerp has given the end value.
    public bool IsLerping
    {
        get; private set;
    }

    public void StartLerp(float duration, float from, float to)
    {
        _startTime = Time.time;
        _duration = duration;
        _from = from;
        _to = to;
        IsLerping = true;
    }

    public float DoLerp()
    {
        float progress = (Time.time - _startTime) / _duration;
        if (progress >= 1)
        {
            IsLerping = false;
        }
        // Mathf.Lerp clamps, so a late call returns the end value. Example: 0 to 1 over 0.35 s,
        // read at 0.5 s, gives progress 1.43 and the result 1.
        return Mathf.Lerp(_from, _to, progress);
    }
}
