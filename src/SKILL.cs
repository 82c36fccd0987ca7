/// <summary>
/// Lists skill kinds, NONE being zero, then SHIKIGAMI and OGI.
/// </summary>
public enum SKILL
{
    NONE,
    SHIKIGAMI,
    OGI,
}
