/*
 * Exposes the IBillboardController through which an object's meshes are billboarded.
 */
namespace Prinelix.Rendering
{
    public interface ICanBillboard
    {
        IBillboardController BillboardController { get; }
    }
}
