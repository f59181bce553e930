using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using Steamworks;
using BestHTTP;
using static AI;
using Json = MiniJSON ;

using MiroRix.UI;

public class DoomstarUser : IJSONEncodable, IJSONEntity
{

    //load/save user data
    //local user is also available when not logged in

	public static DoomstarUser me;

    #region Steam Stats
    public int id;
    public CSteamID steamId{get;private set;}
    
    public enum AvatarSize {LARGE,MEDIUM}
    protected static Dictionary<ulong, Texture2D> largeCachedTextures = new Dictionary<ulong, Texture2D>();
    protected static Dictionary<ulong, Texture2D> mediumCachedTextures = new Dictionary<ulong, Texture2D>();
    public int aiPlayed;
    public int aiWins;
    public int aiDraws;

    public int onlinePlayed;
    public int onlineWins;
    public int onlineDraws;
    #endregion

    #region Server/Login
    public string name {get;private set;} // local user name or steam user name (can be changed by user on backend)
    public string email {get;private set;} // local email, or steam email (hidden from other users)
    public string password {get;private set;} 
    public string sessionHash {get;private set;}

    public List<int> completedScenarios = new List<int>();
    public string preloadedSessionId = string.Empty;
    public List<MultiplayerGameInfo> multiplayerGames = new List<MultiplayerGameInfo>();

    public bool isOnline{get;private set;}

    #endregion

    #region instance load

    public static IEnumerator LoadLocalPlayerCo()
    {
        me = new DoomstarUser();
        me.email = string.Empty;
        me.name = string.Empty;
        me.isOnline = true;        

        if (ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam)
        {
	        while (!SteamManager.Initialized)
	        {
	            yield return null;
	        }

            m_AvatarImageLoaded = Callback<AvatarImageLoaded_t>.Create(OnSteamAvatarImageLoaded);
            m_PersonaStateChange = Callback<PersonaStateChange_t>.Create(OnSteamPersonaStateChange);
            m_LobbyInvite = Callback<LobbyInvite_t>.Create(OnSteamLobbyInvite);
            m_LobbyCreated = Callback<LobbyCreated_t>.Create(OnSteamLobbyCreated);
            m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnSteamUserStatsReceived);
            
           

            me.name = SteamFriends.GetPersonaName();
            me.steamId = SteamUser.GetSteamID();
            
            LoadLargeSteamAvatar(me.steamId);

            SteamUserStats.RequestCurrentStats();

            me.preloadedSessionId = SteamApps.GetLaunchQueryParam("_sessionid");
            me.Load();
        }
        else
        {
            //Load from PlayerPrefs
            String storedData = PlayerPrefs.GetString("myDoomstarUser", string.Empty);
            if (storedData.Length>0) me.PopulateFromJSON(new JSONWrapper(storedData));

            SceneManager.instance.StartCoroutine(me.LoadGravatarCo());
        }
    }

    public bool IsSteamUser()
    {
        if(ResourceSingleton<DoomstarSettings>.Instance.platformType==DoomstarSettings.PlatformType.Steam) return true;
        return false;
    }

    public string GetUniqueName()
    {
        return name;
    }

    private static void OnSteamAvatarImageLoaded(AvatarImageLoaded_t pCallback)
    {
        OnSteamAvatarLoaded(pCallback.m_steamID, pCallback.m_iWide, pCallback.m_iTall);
    }

    private static void OnSteamPersonaStateChange(PersonaStateChange_t pCallback)
    {
        Debug.Log("OnSteamPersonaStateChange");
        if ((pCallback.m_nChangeFlags & EPersonaChange.k_EPersonaChangeAvatar) != 0)
        {
           OnAllSteamAvatarsLoaded(new CSteamID( pCallback.m_ulSteamID));
        }
    }

    private IEnumerator LoadGravatarCo()
    {
        if (email.Length == 0) yield break;
        
        string hash = StringExt.MD5(email.Trim().ToLower());
        WWW www = new WWW("http://www.gravatar.com/avatar/" + hash + "?s=170&d=404");
        yield return www;

        if (www.error == null)
        {
            largeCachedTextures[(ulong)id] = www.texture;
        }
    }

    public static void PreloadSteamAvatar(string steamId)
    {
        PreloadSteamAvatar(new CSteamID(ulong.Parse(steamId)));
    }

    public static void PreloadSteamAvatar(CSteamID steamId)
    {
        if (!largeCachedTextures.ContainsKey(steamId.m_SteamID)) LoadLargeSteamAvatar(steamId); 
        if (!mediumCachedTextures.ContainsKey(steamId.m_SteamID)) LoadMediumSteamAvatar(steamId);
    }


    public static void LoadLargeSteamAvatar(CSteamID steamId)
    {
        int avatarId = SteamFriends.GetLargeFriendAvatar(steamId);
        if (avatarId != -1)
        {
            OnSteamAvatarLoaded(steamId, 184, 184);
        }
    }

    public static void LoadMediumSteamAvatar(CSteamID steamId)
    {
        SteamFriends.RequestUserInformation(steamId, false);
        int avatarId = SteamFriends.GetMediumFriendAvatar(steamId);
        if (avatarId > 0)
        {
            OnSteamAvatarLoaded(steamId, 64, 64);
        }
    }

    private static void OnAllSteamAvatarsLoaded(CSteamID steamId)
    {
        OnSteamAvatarLoaded(steamId, 184, 184);
        OnSteamAvatarLoaded(steamId, 64, 64);
    }

    private static void OnSteamAvatarLoaded(CSteamID steamId, int width, int height)
    {
        AvatarSize size = AvatarSize.LARGE;
        if (width == 64) size = AvatarSize.MEDIUM;


        int bufferSize = width * height * 4;
        byte[] rgb = new byte[bufferSize];

        int avatarId = -1;
        switch (size)
        {
            case AvatarSize.LARGE: avatarId = SteamFriends.GetLargeFriendAvatar(steamId); break;
            case AvatarSize.MEDIUM: avatarId = SteamFriends.GetMediumFriendAvatar(steamId); break;
        }

        if (SteamUtils.GetImageRGBA(avatarId, rgb, bufferSize))
        {
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(rgb);
            texture.Apply();

            switch (size)
            {
                case AvatarSize.LARGE: largeCachedTextures[steamId.m_SteamID] = texture; break;
                case AvatarSize.MEDIUM: mediumCachedTextures[steamId.m_SteamID] = texture; break;
            }
            
            if (onAvatarLoaded != null) onAvatarLoaded(size, steamId.m_SteamID, texture);
        }
        else
        {
            Debug.Log ("---nope  - avatarId:" + avatarId + ", steamId:" + steamId.m_SteamID);
        }
    }

    /// <summary>
    /// Avatar will normally face player 1 (left), except that Daniel faces right (player2)
    /// </summary>
    public static bool GetAvatarFlip(Character character)
    {
        switch (character)
        {
            case Character.Daniel:
                {
                    return true;
                }
            default:
                {
                    return false;
                }
        }
    }

    public static Texture2D GetAvatarTexture(AvatarSize avatarSize, bool isSteamUser, string id)
    {
        #if ( (UNITY_EDITOR || UNITY_STANDALONE) && !UNITY_WEBPLAYER )

        if(isSteamUser && ResourceSingleton<DoomstarSettings>.Instance.platformType==DoomstarSettings.PlatformType.Steam)
        {
            ulong steamId;
            if (ulong.TryParse(id, out steamId))
            {
                switch (avatarSize)
                {
                    case AvatarSize.LARGE:
                        {
                         if (largeCachedTextures.ContainsKey(steamId)) return largeCachedTextures[steamId];
                         else LoadLargeSteamAvatar(new CSteamID(steamId));
                         break;
                        }
                    case AvatarSize.MEDIUM:
                        {
                          if (mediumCachedTextures.ContainsKey(steamId)) return mediumCachedTextures[steamId];
                          else LoadMediumSteamAvatar(new CSteamID(steamId));
                          break;
                        }
                }
            }
            else Debug.LogError("---invalid steam id:"+id);

        }

        #endif
        return null;
    }

    public Texture2D GetAvatarTexture()
    {
        Texture2D tex=null;
        if(largeCachedTextures.TryGetValue (IsSteamUser() ? steamId.m_SteamID : (ulong)id, out tex))
        {
            return tex;
        }
        else return null;
    }


    private static void OnSteamLobbyInvite(LobbyInvite_t pCallback)
    {
        WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams(){ title = "Invite received", message = pCallback.m_ulSteamIDUser + " has challenged you to a game ("+pCallback.m_ulSteamIDLobby+")" }); 
    }

    private static void OnSteamLobbyCreated(LobbyCreated_t pCallback)
    {
        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            SteamFriends.ActivateGameOverlayInviteDialog(new CSteamID(pCallback.m_ulSteamIDLobby));
        }
        else
        {
            WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams(){ title = "Couldn't start game", message = pCallback.m_eResult.ToString() }); 
        }
    }

    private static void OnSteamUserStatsReceived(UserStatsReceived_t pCallback)
    {
        Debug.Log ("OnSteamUserStatsReceived_______________________________________________");
        if (pCallback.m_steamIDUser == me.steamId)
        {
            me.PopulateSteamUserStats();
        }
    }

    public void PopulateSteamUserStats()
    {
        SteamUserStats.GetStat("AI_GAMES", out aiPlayed);
        SteamUserStats.GetStat("AI_WINS", out aiWins);
        SteamUserStats.GetStat("AI_TIES", out aiDraws);
        SteamUserStats.GetStat("ONLINE_GAMES", out onlinePlayed);
        SteamUserStats.GetStat("ONLINE_WINS", out onlineWins);
        SteamUserStats.GetStat("ONLINE_TIES", out onlineDraws);
    }

    public void RecordStartAIGame()
    {
        if(ResourceSingleton<DoomstarSettings>.Instance.platformType==DoomstarSettings.PlatformType.Steam)
        {
            aiPlayed++;
            SteamUserStats.SetStat("AI_GAMES", aiPlayed);
        }
    }

    public void RecordWinAIGame()
    {
        if(ResourceSingleton<DoomstarSettings>.Instance.platformType==DoomstarSettings.PlatformType.Steam)
        {
            aiWins++;
            SteamUserStats.SetStat("AI_WINS", aiWins);
            SteamUserStats.StoreStats();
        }
    }

    public void RecordDrawnAIGame()
    {
        if(ResourceSingleton<DoomstarSettings>.Instance.platformType==DoomstarSettings.PlatformType.Steam)
        {
            aiDraws++;
            SteamUserStats.SetStat("AI_TIES", aiDraws);
        }
    }

    public void RecordStartOnlineGame()
    {
        if(ResourceSingleton<DoomstarSettings>.Instance.platformType==DoomstarSettings.PlatformType.Steam)
        {
            onlinePlayed++;
            SteamUserStats.SetStat("ONLINE_GAMES", onlinePlayed);
        }
    }

    public void RecordWinOnlineGame()
    {
        if(ResourceSingleton<DoomstarSettings>.Instance.platformType==DoomstarSettings.PlatformType.Steam)
        {
            onlineWins++;
            SteamUserStats.SetStat("ONLINE_WINS", onlineWins);
        }
    }

    public void RecordDrawnOnlineGame()
    {
        if(ResourceSingleton<DoomstarSettings>.Instance.platformType==DoomstarSettings.PlatformType.Steam)
        {
            onlineDraws++;
            SteamUserStats.SetStat("ONLINE_TIES", onlineDraws);
        }
    }

    public void CompleteScenario(int id)
    {
        if(!completedScenarios.Contains(id))
        {
            completedScenarios.Add(id);
            Save();
        }
    }

    public bool HasCompletedScenario(int id)
    {
        if (DevTools.isUnlockScenarios) return true;
        return completedScenarios.Contains(id);
    }

    public void ClearScenarios()
    {
        completedScenarios.Clear();
    }

    //CurrentCharacter is always the last character - if all of its scenarios are NOT complete... 
    //The new persona (a.k.a unlocked character is the new "current" character) 
    public Character GetCurrentCharacter()
    {
        List<Character> characters = new List<Character> ()
        {
            Character.Daniel,
            Character.CaptainLondi,
            Character.Alien,
            Character.Admiral
        };
    
        for(int i = 0; i < characters.Count - 1; i++)  //Leave the admiral alone
        {
            List<Scenario> scenarios = Scenario.GetScenariosByCharacter(characters[i]);
            
            if(Condition.HasMetConditions(DoomstarUser.me, scenarios[0].conditions))
            {
                return characters[i];
            }
        }

        return Character.Admiral;
    }

    public Scenario GetCurrentScenario() //The one that will have a green border
    {
        Scenario curScenario = null;

        List<Scenario> scenarios = Scenario.GetScenariosByCharacter(GetCurrentCharacter());
        
        curScenario = scenarios[0]; //Also represents the arcade mode

        for(int i = 0; i < scenarios.Count; i++)
        {
            Scenario scenario = scenarios[i];
            
            if(HasCompletedScenario(scenario.id) && i < scenarios.Count - 1)
            { //We incremented the one that SHOULD be next. 
                curScenario = scenarios[i + 1]; 
            }
        }

        return curScenario;
    }

    #endregion

    #region User Authentication

    public void Register(string username, string email, string password, int userId, string sessionHash)
    {
        this.name = username;
        this.email = email;
        this.password = password;
        this.id = userId;
        this.sessionHash = sessionHash;
        Save();
		ResourceSingleton<SlackPoster>.Instance.PostToSlack("doomstar_log","has registered");
    }

    public void Login(string email, string username, string password, int userId, string sessionHash)
    {
        this.email = email;
        this.name = username;
        this.password = password;
        this.id = userId;
        this.sessionHash = sessionHash;
        Save();
    }

    public void LoginSteam(int userId)
    {
        this.id = userId;
        Save();
    }

    public bool IsLoggedIn()
    {
        return name.Length>0;
    }

    public void Logout()
    {
        this.name = string.Empty;
        this.email = string.Empty;
        this.password = string.Empty;
        this.sessionHash = string.Empty;
        Save();
    }
    #endregion

    #region Load/save
    public void Load()
    {
        if (IsSteamUser() && SteamRemoteStorage.FileExists("myDoomstarUser.dat"))
        {
            int fileSize = SteamRemoteStorage.GetFileSize("myDoomstarUser.dat");
            byte[] buffer = new byte[fileSize];
            SteamRemoteStorage.FileRead("myDoomstarUser.dat", buffer, fileSize);
        
            PopulateFromJSON(new JSONWrapper(PopulateFromBytes(buffer)));
        } 
    }

    public void Save()
    {
        string sendValue = ConvertToJSON(false);
        if (IsSteamUser() )
        {
            //Steam cloud storage

            if(SteamRemoteStorage.IsCloudEnabledForApp() && SteamRemoteStorage.IsCloudEnabledForAccount())
            {   
               byte[] _buffer = ConvertToBytes(sendValue);
               if (!SteamRemoteStorage.FileWrite("myDoomstarUser.dat", _buffer, _buffer.Length))
               {
               	Debug.LogError("Couldn't save user data to Steam cloud");
               }
            }
        }
        else
        {
            //Store on client desktop
            PlayerPrefs.SetString("myDoomstarUser", sendValue);
        }
    }

    public void FullWipe()
    {
        Logout();
        completedScenarios.Clear();
        Save();
    }

    public List<MultiplayerGameInfo> GetGames(MultiplayerGameInfo.ExistingGameMode existingGameMode)
    {
        List<MultiplayerGameInfo> filteredGames = new List<MultiplayerGameInfo>();

        int total = multiplayerGames.Count;
        for (int i = 0; i < total; i++)
        {
            MultiplayerGameInfo game = multiplayerGames[i];
            if (existingGameMode == MultiplayerGameInfo.ExistingGameMode.MyTurn)
            {
                if (game.IsMyTurn() && game.status != MultiplayerGameInfo.Status.Ended && game.status!=MultiplayerGameInfo.Status.Open)
                {
                    filteredGames.Add(game);
                }
            }
            else if (existingGameMode == MultiplayerGameInfo.ExistingGameMode.TheirTurn)
            {
                if (!game.IsMyTurn() && game.status != MultiplayerGameInfo.Status.Ended || game.status==MultiplayerGameInfo.Status.Open)
                {
                    filteredGames.Add(game);
                }
            }
            else if (existingGameMode == MultiplayerGameInfo.ExistingGameMode.Completed)
            {
                if (game.status == MultiplayerGameInfo.Status.Ended)
                {
                    filteredGames.Add(game);
                }
            }
        }

        filteredGames.Sort((MultiplayerGameInfo g1, MultiplayerGameInfo g2) => { return g2.lastEdited.CompareTo(g1.lastEdited); });
        return filteredGames;
    }

    public void RegisterForNotifications()
    {
        if(IsSteamUser() && !hasRegisteredForNotifications && !isRegisteringForNotifications)
        {
		    HTTPRequest request = ServerManager.RequestNotificationsSteam(id, (ServerResponse serverResponse) =>
		    {
                isRegisteringForNotifications=false;
                if (serverResponse.isSuccess)
                {
                    hasRegisteredForNotifications = true;
                }
		    });
            isRegisteringForNotifications=true;
		    request.Send();
        }
    }

    private bool isRegisteringForNotifications;
    private bool hasRegisteredForNotifications;

    public List<MultiplayerGameInfo> GetOpenGames()
    {
        return multiplayerGames.FindAll(delegate(MultiplayerGameInfo _game) { return _game.status == MultiplayerGameInfo.Status.Open && (_game.password==null || _game.password.Length==0);});
    }

    ///retrieves a list of the user's games from the server
    public HTTPRequest RefreshAllGames(bool isAutoSend = true)
    {
        Debug.Log ("RefreshAllGames");
        HTTPRequest request = ServerManager.FetchAllUserGames(id, delegate(ServerResponse serverResponse)
        {
            if (serverResponse.isSuccess)
            {
                this.isOnline = true;
                List<MultiplayerGameInfo> newGames = serverResponse.json.GetList<MultiplayerGameInfo>("matches");

                List<MultiplayerGameInfo> yourMovedGames = new List<MultiplayerGameInfo>();
                for (int i = 0; i < newGames.Count; i++)
                {
                	MultiplayerGameInfo newGame = newGames[i];
                	newGame.PreloadAssets();
                	
                	MultiplayerGameInfo oldGame = multiplayerGames.Find(delegate(MultiplayerGameInfo _game) {return _game.id == newGame.id;});
                    if (oldGame != null && oldGame.turnId != newGame.turnId && newGame.turnId == DoomstarUser.me.id)
                    {
                        yourMovedGames.Add(newGame);
                    }
                }
            
                multiplayerGames = new List<MultiplayerGameInfo>(newGames);
                multiplayerGames.Sort((MultiplayerGameInfo m1, MultiplayerGameInfo m2) => 
                {
                    if (m1.status == MultiplayerGameInfo.Status.Active && m2.status == MultiplayerGameInfo.Status.Active)
                    {
                        return (m2.turnId == DoomstarUser.me.id).CompareTo(m1.turnId == DoomstarUser.me.id);
                    }
                    else
                    {
                        return m1.status.CompareTo(m2.status);
                    }
                });
            
                if (onMultiplayerMatchesUpdated != null) onMultiplayerMatchesUpdated(multiplayerGames, yourMovedGames);
            }
            else
            {
                this.isOnline = false;
            	if(serverResponse.message.StartsWith("302"))
            	{
            		Logout();
            	}
            }
        });
        
        if (isAutoSend) request.Send();
        return request;
    }

	public static event System.Action<List<MultiplayerGameInfo>, List<MultiplayerGameInfo>> onMultiplayerMatchesUpdated;
    public static event System.Action<AvatarSize, ulong, Texture2D> onAvatarLoaded;
    protected static Callback<AvatarImageLoaded_t> m_AvatarImageLoaded;
    protected static Callback<PersonaStateChange_t> m_PersonaStateChange;
    protected static Callback<LobbyInvite_t> m_LobbyInvite;
    protected static Callback<LobbyCreated_t> m_LobbyCreated;
    protected static Callback<UserStatsReceived_t> m_UserStatsReceived;

    private string PopulateFromBytes(byte[] buffer)
    {
        int offset = 0;
        int dataLength = 4;
        byte[] dataBuffer = new byte[dataLength];
        System.Buffer.BlockCopy(buffer, offset, dataBuffer, 0, dataLength);
        offset += dataLength;

        if (!System.BitConverter.IsLittleEndian)
            Array.Reverse(dataBuffer);


        int textLength = System.BitConverter.ToInt32(dataBuffer, 0);
        String result = Encoding.UTF8.GetString(buffer, offset, textLength);
        offset += textLength;

        return result;
    }

    private byte[] ConvertToBytes(string targetString)
    {
        var buffer = new byte[16384]; //muse be big enough to contain all
        int offset = 0;

        byte[] bufferForTextMessageLength = System.BitConverter.GetBytes(System.Text.Encoding.UTF8.GetByteCount(targetString));

        if (!System.BitConverter.IsLittleEndian)
            Array.Reverse(bufferForTextMessageLength);

        byte[] bufferForTextMessage = System.Text.Encoding.UTF8.GetBytes(targetString);

        if (!System.BitConverter.IsLittleEndian)
            System.Array.Reverse(bufferForTextMessage);

        System.Buffer.BlockCopy(bufferForTextMessageLength, 0, buffer, offset, bufferForTextMessageLength.Length);
        offset = offset + bufferForTextMessageLength.Length;
        System.Buffer.BlockCopy(bufferForTextMessage, 0, buffer, offset, bufferForTextMessage.Length);
        offset = offset + bufferForTextMessage.Length;

        byte[] output = new byte[offset];
        System.Buffer.BlockCopy(buffer, 0, output, 0, output.Length);

        return output;
    }


    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        this.id = json.GetInt("id");
        string steamIdString = json.GetString("steamUId",string.Empty);
        if(steamIdString.Length>0)
        {
            steamId = new CSteamID(ulong.Parse(steamIdString));
        }
        this.name = json.GetString("name");
        this.email = json.GetString("email");
        this.sessionHash = json.GetString("sessionHash");

        completedScenarios.Clear();
        json.Get("completedScenarios", ref completedScenarios);
    }

    public virtual string ConvertToJSON()
    {
        return ConvertToJSON(false);
    }

    private string ConvertToJSON(bool includePassword)
    {
        JSONWrapper wrapper = new JSONWrapper();

        wrapper.Put("id", id);
        wrapper.Put("steamUId", steamId.m_SteamID.ToString());
        wrapper.Put("name", name);
        wrapper.Put("email", email);
        if (includePassword) wrapper.Put("password",password);
        wrapper.Put("sessionHash", sessionHash);

        wrapper.Put("completedScenarios", completedScenarios);

        return wrapper.ConvertToJSON();
    }
    #endregion
}
