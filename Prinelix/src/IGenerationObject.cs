using UnityEngine;


/// <summary>
/// Provides an easy way of defining objects used in generation.
/// </summary>
public interface IGenerationObject
{
    /// <summary>
    /// Lower-case to match the member Unity components already expose, so a MonoBehaviour satisfies
    /// it without extra code.
    /// </summary>
    GameObject gameObject { get; }
}
