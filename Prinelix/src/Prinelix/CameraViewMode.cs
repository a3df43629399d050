namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining different camera modes.
    /// </summary>
    public enum CameraViewMode
    {
        /// <summary>
        /// FirstPerson is zero and the default view.
        /// </summary>
        FirstPerson,
        ThirdPerson,
        ThirdPersonSide
    }
}
