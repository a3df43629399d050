namespace Prinelix.UI
{
    /// <summary>
    /// How PlayerUI.Refresh changes the HUD: Clear empties it while a sequence owns the input, Hide
    /// takes it away (a menu is open) and Refresh brings it back.
    /// </summary>
    public enum RefreshUIMode
    {
        Clear,
        Hide,
        Refresh,
    }
}
