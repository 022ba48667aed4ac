/*
 * Jitters the object's local position each frame by a random x and y offset, up to the given
 * amount, until the end time, then puts it back. A Shake during a shake keeps the first rest
 * position, moves the end to the later time and uses the newest offset.
 */
using UnityEngine;

public class Shaker : MonoBehaviour
{
    bool _shaking;
    Vector3 _restPosition;
    float _endTime;
    float _offset;

    public void Shake(float duration, float offset)
    {
        if (!_shaking)
        {
            _restPosition = transform.localPosition;
            _shaking = true;
        }
        _endTime = Mathf.Max(_endTime, Time.time + duration);
        _offset = offset;
    }

    void Update()
    {
        if (!_shaking)
        {
            return;
        }

        if (Time.time >= _endTime)
        {
            transform.localPosition = _restPosition;
            _shaking = false;
            return;
        }

        float x = UnityEngine.Random.Range(-_offset, _offset);
        float y = UnityEngine.Random.Range(-_offset, _offset);
        transform.localPosition = _restPosition + new Vector3(x, y, 0);
    }
}
