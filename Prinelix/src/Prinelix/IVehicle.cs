namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining vehicle movement.
    /// </summary>
    public interface IVehicle : IBase
    {
        /// <summary>
        /// Movement component that drives the vehicle.
        /// </summary>
        VehicleMovementBase VehicleMovement { get; }
    }
}
