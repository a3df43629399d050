/// <summary>
/// Provides an easy way to manage button keys.
/// </summary>
public enum ButtonId
{
    /// <summary>
    /// Values follow declaration order from zero, so reordering changes any number stored for a
    /// button.
    /// </summary>
    CREATE_GAME,
    CONTINUE,
    RESUME,
    SAVE,
    OPTIONS,
    QUIT,
    QUIT_TO_DESKTOP
}
