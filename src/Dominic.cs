/// <summary>
/// Debug switches.
/// </summary>
public static class Dominic
{
    /// <summary>
    /// While set, the player's base takes no damage.
    /// </summary>
    public static bool godmode;
}
