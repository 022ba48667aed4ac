/*
 * Wraps a LerpFloatController as a component so that another script can reach it with
 * GetComponent; it only forwards the three members.
 */
using UnityEngine;

public class LerpFloat : MonoBehaviour
{
    LerpFloatController _controller = new LerpFloatController();

    public bool IsLerping
    {
        get
        {
            return _controller.IsLerping;
        }
    }

    public void StartLerp(float duration, float from, float to)
    {
        _controller.StartLerp(duration, from, to);
    }

    public float DoLerp()
    {
        return _controller.DoLerp();
    }
}
