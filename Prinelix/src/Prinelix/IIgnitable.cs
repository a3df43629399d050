/*
 * Something that other code can set alight by calling Ignite.
 */
namespace Prinelix
{
    public interface IIgnitable
    {
        void Ignite();
    }
}
