using System;
using UnityEngine;

public static class Utilities
{
    // Lower on screen draws in front
    public static int GetSortingOrderFromWorldY(float y)
    {
        return Mathf.RoundToInt(-y * 100f);
    }

    public static Vector2 EaseLerp(Vector2 from, Vector2 to, float t, Func<float, float> ease)
    {
        return from + (to - from) * ease(Mathf.Clamp01(t));
    }

    // Ends on 1 after a slight overshoot
    public static float EaseOutBack(float t)
    {
        const float overshoot = 1.70158f;
        return 1f + (overshoot + 1f) * Mathf.Pow(t - 1f, 3f) + overshoot * Mathf.Pow(t - 1f, 2f);
    }
}
