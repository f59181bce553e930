namespace MiroRix.Utils
{
    /// <summary>
    /// The JSON helper that DoomstarUser.cs names by its alias Json; nothing calls a member of it.
    /// </summary>
    public static class WhyMiniJSON
    {
    }
}
