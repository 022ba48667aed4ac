using UnityEngine;
using System.Collections.Generic;

public class FloatAnimator
{
    List<FloatAnimation> _animations = new List<FloatAnimation>();

    public void Update()
    {
        float milliseconds = Time.deltaTime * 1000;
        // Callbacks may animate or cancel while this runs, so walk a copy.
        foreach (FloatAnimation animation in _animations.ToArray())
        {
            if (!_animations.Contains(animation))
            {
                continue;
            }

            // Remove fails when its own act cancelled it: then it gets no finished callback.
            if (animation.Advance(milliseconds) && _animations.Remove(animation))
            {
                animation.CallFinished();
            }
        }
    }

    public void Animate(FloatAnimation animation)
    {
        _animations.Add(animation);
    }

    public void CancelAnimation(FloatAnimation animation)
    {
        _animations.Remove(animation);
    }

    public void CancelAllAnimations()
    {
        _animations.Clear();
    }

    public void CancelAllAnimationsByTag(string tag)
    {
        _animations.RemoveAll(a => a.Tag == tag);
    }
}
