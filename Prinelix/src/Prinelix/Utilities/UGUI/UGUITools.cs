namespace Prinelix.Utilities.UGUI
{
    public static class UGUITools
    {
        // Rich text colour, hex as "RRGGBB" or "RRGGBBAA".
        public static string FormatColor(this string text, string hex)
        {
            return "<color=#" + hex + ">" + text + "</color>";
        }
    }
}
