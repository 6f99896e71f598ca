/// <summary>
/// Screens ScreenManager loads; each value's name forms the prefab path "Screens/&lt;name&gt;".
/// </summary>
public enum EScreen
{
    invalid,
    login,
    lobby,
    slots
}
