namespace Prinelix
{
    /// <summary>
    /// Rewired action ids under the names the item and menu code reads them by.
    /// </summary>
    public static class ActionType
    {
        public const int CTRL_ActionPrimary = (int)RewiredManager.Actions.Use;
        public const int CTRL_ActionSecondary = (int)RewiredManager.Actions.Use_Secondary;
        public const int ToggleMenu = (int)RewiredManager.Actions.Cancel_Inventory;
    }

    public static class PlayerButton
    {
        public const int SPRINT = (int)RewiredManager.Actions.Sprint;
    }

    /// <summary>
    /// Map categories by what they are for; Default holds the gameplay maps.
    /// </summary>
    public enum ControllerMapPriority
    {
        Default = 0,
        UIWatch = 5,
    }
}
