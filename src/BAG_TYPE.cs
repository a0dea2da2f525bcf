/// <summary>
/// Item ids of the bag: 1 is the intensify stone.
/// </summary>
public enum BAG_TYPE
{
    STONE = 1
}
