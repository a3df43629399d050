/// <summary>
/// Provides an easy way to manage different kinds of types of animations.
/// </summary>
public enum AnimationType
{
    /// <summary>
    /// NONE is 0, the default of any unassigned AnimationType; each later member takes the next
    /// integer in order, so inserting or reordering members renumbers everything after it.
    /// </summary>
    NONE,
    ONEHANDED_TINY_IDLE,
    ONEHANDED_SMALL_IDLE,
    ONEHANDED_SMALL_SWING_SLOW,
    ONEHANDED_SMALL_SWING_FAST,
    ONEHANDED_SMALL_SWING_HIT_SLOW,
    ONEHANDED_SMALL_SWING_HIT_FAST,

    ONEHANDED_LARGE_IDLE,
    ONEHANDED_LARGE_SWING_SLOW,
    ONEHANDED_LARGE_SWING_FAST,
    ONEHANDED_LARGE_SWING_HIT_SLOW,
    ONEHANDED_LARGE_SWING_HIT_FAST,

    ONEHANDED_ROUND_IDLE,
    ONEHANDED_ROUND_EAT,


    /// <summary>
    /// Numbering runs on across blank lines: TWOHANDED_LARGE_IDLE is 14, right after
    /// ONEHANDED_ROUND_EAT at 13.
    /// </summary>
    TWOHANDED_LARGE_IDLE,
    TWOHANDED_LARGE_SWING_SLOW,
    TWOHANDED_LARGE_SWING_FAST,
    TWOHANDED_LARGE_SWING_HIT_SLOW,
    TWOHANDED_LARGE_SWING_HIT_FAST,

    TWOHANDED_ROUND_IDLE,
    TWOHANDED_ROUND_EAT,

    BOW_IDLE,
    BOW_PRIMARY,
    BOW_SECONDARY_IDLE,
    BOW_SECONDARY,
    BOW_RELOAD,

    SPEAR_IDLE,
    SPEAR_PRIMARY,
    SPEAR_SECONDARY_IDLE,
    SPEAR_SECONDARY,

    GUN_SMALL_IDLE,
    GUN_SMALL_PRIMARY,
    GUN_SMALL_SECONDARY,
    GUN_SMALL_RELOAD,

    GUN_LARGE_IDLE,
    GUN_LARGE_PRIMARY,
    GUN_LARGE_SECONDARY,
    GUN_LARGE_RELOAD,

    HOE_PRIMARY,

    LIGHTER_IDLE,
    LIGHTER_PRIMARY,

    COMPASS_IDLE,
    /// <summary>
    /// From here on, members are not grouped by weapon.
    /// </summary>
    TWOHANDED_SUPER_LARGE_IDLE,
    ONEHANDED_HANDLE_IDLE,
    TORCH_IDLE,
    GUN_LARGE_SECONDARY_IDLE,
    ROD_IDLE,
    ROD_PRIMARY,
    ROD_SECONDARY_IDLE,
    ROD_SECONDARY,
    ROD_RELOAD,
    /// <summary>
    /// These mixed-case names must be matched exactly by any name-based lookup, since Enum.Parse is
    /// case-sensitive by default.
    /// </summary>
    AxeIdle,
    AxeUse,
    PistolReload,
    ATTACK_SECONDARY_1_HOLD,
    ATTACK_SECONDARY_3_HOLD,
    ATTACK_SECONDARY_4_HOLD
}
