/// <summary>
/// Directions of rotation, with None meaning no direction.
/// </summary>
public enum ERotateDirection
{
    None,
    Down,
    Up,
    Left,
    Right
}
