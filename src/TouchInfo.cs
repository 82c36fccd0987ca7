/// <summary>
/// Names touch states Began through Canceled as 0 to 4, with None as 99.
/// </summary>
public enum TouchInfo
{
    Began = 0,
    Moved = 1,
    Stationary = 2,
    Ended = 3,
    Canceled = 4,
    None = 99,
}
