/// <summary>
/// Lists four cloud session states with fixed values 0 to 3.
/// </summary>
public enum CloudState
{
    Initing = 0,
    Playing = 1,
    Pausing = 2,
    Shutdowning = 3,
}
