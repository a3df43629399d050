/// <summary>
/// Provides an easy way of defining objects that expose an attribute value.
/// </summary>
public interface IHaveAttribute
{
    /// <summary>
    /// Type selects which icon the value returned by GetValue is shown against.
    /// </summary>
    IconType Type { get; }
    float GetValue();
}
