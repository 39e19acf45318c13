/// <summary>
/// String constants for the per-object states that the player and tunnel managers switch between.
/// </summary>
public class ObjectState
{
    public const string Frozen      = "frozen";
    public const string Running     = "running";
    public const string Respawning  = "respawning";
    public const string MainMenu    = "mainmenu";
    public const string Flipping    = "flipping";
}
