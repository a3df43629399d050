// The four directions of gamepad navigation between selectables.
public enum NavigationDirection
{
    Left,
    Right,
    Up,
    Down
}
