/// <summary>
/// Names screen aspect modes; STANDERD makes SetCanvasBounds match canvas scaling to width.
/// </summary>
public enum ResolutionType
{
    NONE = 0,
    VISTA,
    SCOPE,
    STANDERD
}
