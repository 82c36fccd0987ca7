/// <summary>
/// Tracks whether the debug menu is closed or open; NONE is zero.
/// </summary>
public enum DebugMenuStatus
{
    NONE = 0,
    CLOSE,
    OPEN,
}
