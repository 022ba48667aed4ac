/*
 * Shows a floating message. Show sets the text, and the colour too unless Color.clear is passed.
 * Over 1000 ms the message rises 60 units and fades to alpha 0, then the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewPointsHUD : MonoBehaviour
{
    const float RISE = 60;
    const float DURATION = 1000;

    FloatAnimator _animator = new FloatAnimator();

    void Update()
    {
        _animator.Update();
    }

    public void Show(string message, Color color)
    {
        Text text = GetComponent<Text>();
        text.text = message;
        if (color != Color.clear)
        {
            text.color = color;
        }

        Color startColor = text.color;
        Vector3 startPosition = transform.localPosition;
        _animator.Animate(new FloatAnimation(from: 0, to: 1, duration: DURATION, act: (float p) =>
        {
            transform.localPosition = startPosition + new Vector3(0, RISE * p, 0);
            // Example: halfway, with p = 0.5, the text is 30 units up at half its starting alpha.
            text.color = new Color(startColor.r, startColor.g, startColor.b, startColor.a * (1 - p));
        }, finished: () => Destroy(gameObject)));
    }
}
