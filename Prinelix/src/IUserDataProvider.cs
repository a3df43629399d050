/// <summary>
/// Provides an easy way of defining and working with UserDataProviders.
/// </summary>
public interface IUserDataProvider
{
    /// <summary>
    /// Returns the name of the current user from whichever provider is in use.
    /// </summary>
    string GetUserName();
}
