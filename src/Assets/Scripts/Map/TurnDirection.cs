/// <summary>
/// A turn request whose value is added to an Orientation: -1 turns left, +1 turns right.
/// </summary>
public enum TurnDirection
{
    Leftward = -1,
    None = 0,
    Rightward = 1
}
