/// <summary>
/// Lists bow variants, with NONE as value zero, the default.
/// </summary>
public enum BowType
{
    NONE,
    NOMAL,
    DIFFUSION,
    THROUGH,
    CONTINUOUS,
    HIGH_DIFFUSION,
    HIGH_CONTINUOS,
    THROUGH_CONTINUOS,
    DIFFUSION_THROUGH,
    DIFFUSION_CONTINUOS,
    SUPER_DIFFUSION,
    TRANSCEDENCE
}
