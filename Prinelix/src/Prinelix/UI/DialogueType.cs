/*
 * Dialogue kinds for DialogueBox.Show; Base is the only one.
 */
namespace Prinelix.UI
{
    public enum DialogueType
    {
        Base
    }
}
