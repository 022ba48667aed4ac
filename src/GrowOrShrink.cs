/*
 * Scales an object evenly on x and y. On Start it grows from 0 to StartSize over 0.35 s. Shrink
 * takes it down to 0, either at once or after a delay measured with Time.time. Growing and
 * shrinking share one LerpFloatController, so starting one replaces the other.
 */
using UnityEngine;

public class GrowOrShrink : MonoBehaviour
{
    const float GROW_DURATION = 0.35f;

    // 0 means: grow to the scale the object has when it starts.
    public float StartSize;

    LerpFloatController _lerp = new LerpFloatController();
    bool _shrinkPending;
    float _shrinkTime;
    float _shrinkFrom;
    float _shrinkDuration;

    void Start()
    {
        // A shrink that began before Start wins over the growth.
        if (_lerp.IsLerping)
        {
            return;
        }

        if (StartSize == 0)
        {
            StartSize = transform.localScale.x;
        }
        _lerp.StartLerp(GROW_DURATION, 0, StartSize);
        // Sets size 0 right away, so the object does not show at full size before the first
        // Update.
        SetSize(0);
    }

    void Update()
    {
        // A pending shrink is started before the lerp step, so it takes effect in the same frame.
        if (_shrinkPending && Time.time >= _shrinkTime)
        {
            BeginShrink();
        }

        if (_lerp.IsLerping)
        {
            SetSize(_lerp.DoLerp());
        }
    }

    public void Shrink(float delay, float currentSize = 0, float duration = 0.35f)
    {
        _shrinkFrom = currentSize;
        _shrinkDuration = duration;
        if (delay > 0)
        {
            _shrinkPending = true;
            _shrinkTime = Time.time + delay;
        }
        else
        {
            BeginShrink();
        }
    }

    void BeginShrink()
    {
        _shrinkPending = false;
        // A currentSize of 0 means shrinking starts from the present x scale.
        float from = _shrinkFrom != 0 ? _shrinkFrom : transform.localScale.x;
        _lerp.StartLerp(_shrinkDuration, from, 0);
    }

    void SetSize(float size)
    {
        transform.localScale = new Vector3(size, size, transform.localScale.z);
    }
}
