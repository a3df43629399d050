/// <summary>
/// Provides an easy way defining game difficulty modes.
/// </summary>
public enum GameDifficultyMode
{
    /// <summary>
    /// The Description text is the display string; the enum name itself is not shown to the player.
    /// </summary>
    [Description("NORMAL")]
    NORMAL,
    [Description("BUILDER")]
    BUILDER,
    [Description("SURVIVOR")]
    SURVIVOR
}
