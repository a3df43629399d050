using UnityEngine;


/// <summary>
/// Provides an easy way of supplying a parent transform.
/// </summary>
public interface IDynamicParentProvider
{
    /// <summary>
    /// Returns the transform to parent under, chosen at call time rather than fixed.
    /// </summary>
    Transform GetParent();
}
