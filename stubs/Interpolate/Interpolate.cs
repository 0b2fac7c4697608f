// Stand-in for the Unify community Interpolate easing helpers.
using System;

public static class Interpolate
{
    public static float EaseInOutSine(float start, float distance, float elapsedTime, float duration)
    {
        float t = duration <= 0f ? 1f : Math.Clamp(elapsedTime / duration, 0f, 1f);
        return start + distance * 0.5f * (1f - MathF.Cos(MathF.PI * t));
    }
}
