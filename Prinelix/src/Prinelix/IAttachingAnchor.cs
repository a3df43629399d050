namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provide an easy way of defining an achor for an attachable.
    /// </summary>
    public interface IAttachingAnchor
    {
        /// <summary>
        /// The anchor supplies the pose the attached item follows.
        /// </summary>
        Vector3 GetPosition();
        Quaternion GetRotation();
        /// <summary>
        /// Tells whether the item should be held without physics while attached.
        /// </summary>
        bool IsKinematic();
    }
}
