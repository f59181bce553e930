// Stand-in for the Steamworks.NET interfaces the scripts call (namespace Steamworks): SteamFriends,
// SteamUser, SteamUserStats, SteamRemoteStorage, SteamApps, SteamUtils. One local Steam user:
//   STEAM_PERSONA_NAME  persona name (default "Player")
//   STEAM_ID            64-bit Steam id (default 76561190000000001)
//   STEAM_LAUNCH_<KEY>  launch query parameters, KEY upper-cased without leading '_' (the scripts ask for
//                       "_sessionid": STEAM_LAUNCH_SESSIONID); unset gives ""
// Stats and achievements are printed and saved to Application.persistentDataPath/steam_stats.json when
// stored, and read back by RequestCurrentStats; remote storage files live in
// Application.persistentDataPath/steam_remote. There are no avatars.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            ulong id;
            string value = Environment.GetEnvironmentVariable("STEAM_ID");
            return new CSteamID(ulong.TryParse(value, out id) ? id : 76561190000000001UL);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            string name = Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME");
            return string.IsNullOrEmpty(name) ? "Player" : name;
        }

        /// <summary>No avatar images: -1, as Steam answers for a user without one.</summary>
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend) { return -1; }
        public static int GetMediumFriendAvatar(CSteamID steamIDFriend) { return -1; }

        /// <summary>false: nothing to fetch, so no PersonaStateChange_t follows.</summary>
        public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly) { return false; }

        public static void ActivateGameOverlay(string pchDialog)
        {
            UnityEngine.Debug.Log("Steam overlay: " + pchDialog);
        }

        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby)
        {
            UnityEngine.Debug.Log("Steam overlay: invite to lobby " + steamIDLobby);
        }
    }

    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        private static readonly HashSet<string> achievements = new HashSet<string>();

        private static string StatsPath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "steam_stats.json"); }
        }

        private class StoredStats
        {
            public Dictionary<string, int> stats { get; set; }
            public List<string> achievements { get; set; }
        }

        /// <summary>Reads back the last stored stats and achievements, then answers with UserStatsReceived_t for the local user at the next frame.</summary>
        public static bool RequestCurrentStats()
        {
            stats.Clear();
            achievements.Clear();
            if (File.Exists(StatsPath))
            {
                var stored = JsonSerializer.Deserialize<StoredStats>(File.ReadAllText(StatsPath));
                foreach (var stat in stored.stats) stats[stat.Key] = stat.Value;
                achievements.UnionWith(stored.achievements);
            }
            Callback<UserStatsReceived_t>.Raise(new UserStatsReceived_t
            {
                m_eResult = EResult.k_EResultOK,
                m_steamIDUser = SteamUser.GetSteamID()
            });
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            stats[pchName] = nData;
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            achievements.Add(pchName);
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            achievements.Remove(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            UnityEngine.Debug.Log("Steam stats stored: "
                + string.Join(", ", stats.OrderBy(s => s.Key).Select(s => s.Key + "=" + s.Value))
                + "; achievements: " + string.Join(", ", achievements.OrderBy(a => a)));
            File.WriteAllText(StatsPath, JsonSerializer.Serialize(new StoredStats { stats = stats, achievements = achievements.ToList() }));
            return true;
        }
    }

    public static class SteamRemoteStorage
    {
        private static string PathOf(string file)
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, "steam_remote", Path.GetFileName(file));
        }

        public static bool IsCloudEnabledForApp() { return true; }
        public static bool IsCloudEnabledForAccount() { return true; }

        public static bool FileExists(string pchFile) { return File.Exists(PathOf(pchFile)); }

        public static int GetFileSize(string pchFile)
        {
            return FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0;
        }

        /// <summary>Copies up to cubDataToRead bytes of the file into pvData; the count read, 0 if none.</summary>
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            if (!FileExists(pchFile)) return 0;
            byte[] data = File.ReadAllBytes(PathOf(pchFile));
            int count = Math.Min(Math.Min(data.Length, cubDataToRead), pvData.Length);
            Array.Copy(data, pvData, count);
            return count;
        }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            try
            {
                string path = PathOf(pchFile);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var stream = File.Create(path)) stream.Write(pvData, 0, cubData);
                return true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return false;
            }
        }
    }

    public static class SteamApps
    {
        public static string GetLaunchQueryParam(string pchKey)
        {
            string name = "STEAM_LAUNCH_" + (pchKey ?? string.Empty).TrimStart('_').ToUpperInvariant();
            return Environment.GetEnvironmentVariable(name) ?? string.Empty;
        }
    }

    public static class SteamUtils
    {
        /// <summary>There are no images (avatars answer -1), so this always fails.</summary>
        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) { return false; }
    }
}
