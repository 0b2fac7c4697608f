/// <summary>
/// Four targeting scrim kinds, numbered 0 to 3: Clear, Cover, Circle, Rect.
/// </summary>
public enum TargetingScrimType
{
    Clear,
    Cover,
    Circle,
    Rect
}
