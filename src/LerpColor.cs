/*
 * Blends between two colours over a duration, using a LerpFloatController that runs from 0 to 1.
 * The caller calls DoLerp each frame and checks IsLerping to know when the blend has ended.
 */
using UnityEngine;

public class LerpColor : MonoBehaviour
{
    LerpFloatController _progress = new LerpFloatController();
    Color _from;
    Color _to;

    public bool IsLerping
    {
        get
        {
            return _progress.IsLerping;
        }
    }

    public void StartLerp(float duration, Color from, Color to)
    {
        _from = from;
        _to = to;
        _progress.StartLerp(duration, 0, 1);
    }

    public Color DoLerp()
    {
        return Color.Lerp(_from, _to, _progress.DoLerp());
    }
}
