/*
 * Fades the alpha of the object's Image from one value to another over a duration, and keeps its
 * RGB. FadeOut starts the fade, and Update writes the alpha each frame until the
 * LerpFloatController reports the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fade : MonoBehaviour
{
    LerpFloatController _lerp = new LerpFloatController();

    public void FadeOut(float from, float to, float duration)
    {
        _lerp.StartLerp(duration, from, to);
    }

    // Once the fade is over GameController owns the colour.
    void Update()
    {
        if (_lerp.IsLerping)
        {
            Image image = GetComponent<Image>();
            Color color = image.color;
            image.color = new Color(color.r, color.g, color.b, _lerp.DoLerp());
        }
    }
}
