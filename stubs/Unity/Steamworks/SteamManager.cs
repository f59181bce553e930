// Stand-in for Steamworks.NET's SteamManager component (global namespace): the local Steam stand-in in
// stubs/Unity/Steamworks is always up, so Initialized is true. The build uses it only when the settings
// say platformType Steam.
public class SteamManager : UnityEngine.MonoBehaviour
{
    public static bool Initialized { get { return true; } }
}
