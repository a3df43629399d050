/// <summary>
/// Provides an easy way of defining different kinds of quality settings.
/// </summary>

#region QUALITY

public enum Quality_LAPTOP_ULTRA
{
    /// <summary>
    /// Members number from 0 in order, so LAPTOP is 0 and ULTRA is 4; each Description text matches
    /// its name.
    /// </summary>
    [Description("LAPTOP")]
    LAPTOP,
    [Description("LOW")]
    LOW,
    [Description("MEDIUM")]
    MEDIUM,
    [Description("HIGH")]
    HIGH,
    [Description("ULTRA")]
    ULTRA,
}

public enum Quality_LOW_HIGH
{
    [Description("LOW")]
    LOW,
    [Description("MEDIUM")]
    MEDIUM,
    [Description("HIGH")]
    HIGH,
}

public enum Quality_LOW_ULTRA
{
    /// <summary>
    /// LOW is 0 here but 1 in Quality_OFF_HIGH and Quality_OFF_ULTRA, so casting a value between
    /// these enums by number shifts the level.
    /// </summary>
    [Description("LOW")]
    LOW,
    [Description("MEDIUM")]
    MEDIUM,
    [Description("HIGH")]
    HIGH,
    [Description("ULTRA")]
    ULTRA,
}

public enum Quality_OFF_HIGH
{
    [Description("OFF")]
    OFF,
    [Description("LOW")]
    LOW,
    [Description("MEDIUM")]
    MEDIUM,
    [Description("HIGH")]
    HIGH,
}

public enum Quality_OFF_ON
{
    /// <summary>
    /// ON is listed first, so ON is 0 and OFF is 1, the reverse of the other enums that start with
    /// OFF.
    /// </summary>
    [Description("ON")]
    ON,
    [Description("OFF")]
    OFF,
}

public enum Quality_OFF_ULTRA
{
    [Description("OFF")]
    OFF,
    [Description("LOW")]
    LOW,
    [Description("MEDIUM")]
    MEDIUM,
    [Description("HIGH")]
    HIGH,
    [Description("ULTRA")]
    ULTRA,
}

#endregion

#region GRAPHICSETTINGS

public enum Quality_Antialiasing
{
    [Description("OFF")]
    OFF,
    [Description("FXAA")]
    FXAA,
    [Description("SMAA")]
    SMAA,
    [Description("TXAA")]
    TXAA,
}

public enum Quality_DrawDistance
{
    /// <summary>
    /// Names use underscores where descriptions use spaces, e.g. VERY_NEAR carries VERY NEAR.
    /// </summary>
    [Description("VERY NEAR")]
    VERY_NEAR,
    [Description("NEAR")]
    NEAR,
    [Description("FAR")]
    FAR,
    [Description("VERY FAR")]
    VERY_FAR,
}

public enum Quality_Preset
{
    /// <summary>
    /// LAPTOP to ULTRA share numbers 0 to 4 with Quality_LAPTOP_ULTRA; CUSTOM adds 5.
    /// </summary>
    [Description("LAPTOP")]
    LAPTOP,
    [Description("LOW")]
    LOW,
    [Description("MEDIUM")]
    MEDIUM,
    [Description("HIGH")]
    HIGH,
    [Description("ULTRA")]
    ULTRA,
    [Description("CUSTOM")]
    CUSTOM,
}

public enum Quality_VerticalSync
{
    [Description("OFF")]
    OFF,
    /// <summary>
    /// Member numbers equal the frame counts in the descriptions: OFF is 0, ONE_FRAME 1, TWO_FRAMES
    /// 2.
    /// </summary>
    [Description("1 FRAME")]
    ONE_FRAME,
    [Description("2 FRAMES")]
    TWO_FRAMES,
}

public enum Quality_FixedFrameRate
{
    /// <summary>
    /// Numbers are positions, not rates: THIRTY is 1 and SIXTY is 4, so the value cannot be used as
    /// the rate directly.
    /// </summary>
    [Description("OFF")]
    OFF,
    [Description("30 FPS")]
    THIRTY,
    [Description("40 FPS")]
    FORTY,
    [Description("50 FPS")]
    FIFTY,
    [Description("60 FPS")]
    SIXTY,
    [Description("70 FPS")]
    SEVENTY,
    [Description("80 FPS")]
    EIGHTY,
    [Description("90 FPS")]
    NINETY,
    [Description("100 FPS")]
    ONE_HUNDRED,
    [Description("110 FPS")]
    ONE_HUNDRED_TEN,
    [Description("120 FPS")]
    ONE_HUNDRED_TWENTY,
}

#endregion

#region GAMESETTINGS

public enum Quality_HUDInformation
{
    [Description("OFF")]
    OFF,
    [Description("ITEM NAMES")]
    ITEM_NAMES,
}

public enum Temperature
{

    /// <summary>
    /// FAHRENHEIT is 0, the default.
    /// </summary>
    [Description("FAHRENHEIT")]
    FAHRENHEIT,

    [Description("CELSIUS")]
    CELSIUS
}

#endregion
