/*
 * Gives an opaque colour, with each RGB channel drawn at random between 0 and 1.
 */
using UnityEngine;

public static class ColorUtils
{
    public static Color GetRandomColor()
    {
        return new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
    }
}
