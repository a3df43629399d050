/*
 * Icon choices for DialogueBox.Show; None is the only one.
 */
namespace Prinelix.UI
{
    public enum DialogueIcon
    {
        None
    }
}
