/// <summary>
/// Values for the UsingConstraints properties of IUseable and IPlayerController.
/// </summary>
public enum UsingConstraint
{
    None,
    Floating,
    Underwater
}
