// Stand-in for UNET's matchmaker types (UnityEngine.Networking.Match): MatchInfo, which the scripts
// only pass as null to NetworkManager.StartClient (a direct connection to networkAddress).
namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
    }
}
