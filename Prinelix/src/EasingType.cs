/// <summary>
/// Provides a means of providing some well known easing types.
/// </summary>
public enum EasingType
{
    /// <summary>
    /// Step comes first, so a default-initialized value is zero and means Step.
    /// </summary>
    Step,
    Linear,
    Sine,
    Quadratic,
    Cubic,
    Quartic,
    Quintic
}
