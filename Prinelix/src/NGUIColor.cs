/// <summary>
/// Holds color codes as six-digit hex RGB strings with no leading '#', grouped as plain colors,
/// instruction text and console message kinds.
/// </summary>
public static class NGUIColor
{
    public const string BLUE = "003CFF";
    public const string RED = "FF0000";
    public const string YELLOW = "FFE400";
    public const string GREEN = "00B600";
    public const string ORANGE = "FF4F00";

    /// <summary>
    /// Same value as YELLOW, but a separate constant, so changing one leaves the other as is.
    /// </summary>
    public const string INSTRUCTION = "FFE400";

    public const string CONSOLE_PARAMETER = "33EE33";
    public const string CONSOLE_COMMAND = "2B99E7";
    public const string CONSOLE_AUTOCOMPLETE = "660090";
    public const string CONSOLE_SECONDARY_TEXT = "606060";
    public const string CONSOLE_LOG = "FFFFFF";
    public const string CONSOLE_WARNING = "CCAA00";
    public const string CONSOLE_ERROR = "FF6000";
    public const string CONSOLE_EXCEPTION = "FF0000";
    public const string CONSOLE_ASSERT = "0000FF";
}
