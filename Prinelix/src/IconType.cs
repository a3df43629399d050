/// <summary>
/// Provides an easy way of defining attribute icon types.
/// </summary>
public enum IconType
{
    /// <summary>
    /// Values follow declaration order from zero; append new icon types to keep stored values
    /// stable.
    /// </summary>
    Health,
    Durability,
    Fuel,
    Water,
    Completion,
    Construction
}
