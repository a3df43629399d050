/*
 * Lets other code ask whether an object is on fire right now.
 */
namespace Prinelix
{
    public interface IFlammable
    {
        bool IsBurning { get; }
    }
}
