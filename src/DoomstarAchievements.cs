/*
 * Records and clears Steam achievements, each named by its AchievementID enum member name; on any
 * other platform type both do nothing.
 */
using UnityEngine;

public class DoomstarAchievements
{
    public static void RecordAchievement (AchievementID id)
    {
        if (DoomstarSettings.Instance.platformType == DoomstarSettings.PlatformType.Steam)
        {
			Debug.Log("record steam achievements!!");
            Steamworks.SteamUserStats.SetAchievement(id.ToString());
            // StoreStats sends the set achievement to Steam; SetAchievement alone only changes the
            // local state.
            Steamworks.SteamUserStats.StoreStats();
        }
    }

    public static void ClearAchievements ()
    {
        foreach (var id in EnumUtil.GetValues<AchievementID>())
        {
            ClearAchievement(id);
        }
    }

    public static void ClearAchievement(AchievementID id)
    {
        if (DoomstarSettings.Instance.platformType == DoomstarSettings.PlatformType.Steam)
        {
            Steamworks.SteamUserStats.ClearAchievement(id.ToString());
        }
    }
}
