/// <summary>
/// Lists shikigami kinds, fox, carp and tiger, with NONE as zero.
/// </summary>
public enum ShikigamiType
{
    NONE,
    SHIKIGAMI_FOX,
    SHIKIGAMI_CARP,
    SHIKIGAMI_TIGER
}
