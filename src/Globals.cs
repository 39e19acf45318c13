/// <summary>
/// Shared tunnel limits on x and y, each paired with a slightly wider clamp value.
/// </summary>
public class Globals
{
    public const float locX = 9.5f, locX_DZ = 9.6f;
    public const float locY = 4.07f, locY_DZ = 4.08f;
}
