/*
 * A callback that takes one IBase object and returns nothing.
 */
namespace Prinelix
{
    public delegate void RaycasterEventHandler(IBase obj);
}
