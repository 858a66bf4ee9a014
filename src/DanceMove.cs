/// <summary>
/// Four move directions with None last, so a DanceMove left at its default value is Up, not None.
/// </summary>
public enum DanceMove
{
    Up,
    Down,
    Left,
    Right,
    None
}
