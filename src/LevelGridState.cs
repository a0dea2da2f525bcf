/// <summary>
/// A board grid's state: not reachable yet, reachable, being fought, or cleared.
/// </summary>
public enum LevelGridState
{
    None,
    CanGo,
    Current,
    Kill
}
