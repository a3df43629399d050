/*
 * Kinds of skill; the enum holds only one value, None.
 */
namespace Prinelix
{
    public enum SkillType
    {
        None
    }
}
