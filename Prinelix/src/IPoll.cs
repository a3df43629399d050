/// <summary>
/// Provides an easy interface for polling an object.
/// </summary>
public interface IPoll
{
    /// <summary>
    /// Called repeatedly by an owner to let the object check its state.
    /// </summary>
    void Poll();
}
