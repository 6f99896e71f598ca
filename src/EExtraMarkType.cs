/// <summary>
/// Kinds of extra mark; Player reports bonus, wild and scatter counts with them.
/// </summary>
public enum EExtraMarkType
{
    mark,
    wild,
    scatter,
    bonus,
    bar,
    seven
}
