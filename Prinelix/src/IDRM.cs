/// <summary>
/// Provides an easy way of defining different DRM types.
/// </summary>
public interface IDRM
{
    /// <summary>
    /// Name identifies the DRM type; Initialized reports readiness before Authenticate is called.
    /// </summary>
    string Name { get; }
    bool Initialized { get; }
    bool Authenticate();
}
