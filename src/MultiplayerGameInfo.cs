/*
 * Holds one multiplayer match as its JSON describes it and answers questions relative to the
 * signed-in user, read from DoomstarUser.me. PopulateFromJSON maps the PlayerA/PlayerB keys onto
 * the player1/player2 fields. GetOpponentName, IsMyTurn and PreloadAssets then compare those
 * fields against that user's id.
 */
using System;
using UnityEngine;

public class MultiplayerGameInfo : IJSONEntity
{
    public enum Status
    {
        New,
        Open,
        Active,
        Ended
    }

    public enum ExistingGameMode
    {
        MyTurn,
        TheirTurn,
        Completed
    }

    public int      id;
    public DateTime lastEdited;
    public Status   status;
    public int      turnId;
    public int      player1Id;
    public string   player1Name;
    public bool     player1Online;
    public string   player1SteamID;
    public int      player2Id;
    public string   player2Name;
    public bool     player2Online;
    public string   player2SteamID;
    public string   password;
    public int      winnerId;

    public MultiplayerGameInfo ( )
    {

    }
    
    public string GetOpponentName()
    {
    	// Any user who is not player1, including one in neither slot, gets player1Name back.
    	if ( DoomstarUser.me.id == player1Id )
    	{
    		return player2Name;
    	}
    
    	return player1Name;
    }
    
    public bool IsMyTurn()
    {
    	return DoomstarUser.me.id == turnId;
    }
    
    public void PreloadAssets()
    {
    	if ( ResourceSingleton<DoomstarSettings>.Instance.platformType == DoomstarSettings.PlatformType.Steam )
    	{
    		// Runs only on the Steam platform, and only for the opponent's Steam ID when it is
    		// non-empty; a user in neither slot preloads nothing.
    		if ( ( player1Id == DoomstarUser.me.id ) && ( player2SteamID != null ) && ( player2SteamID.Length > 0 ) )
    		{
    			DoomstarUser.PreloadSteamAvatar( player2SteamID );
    		} 
    		else if ( ( player2Id == DoomstarUser.me.id ) && ( player1SteamID != null ) && ( player1SteamID.Length > 0 ) )
    		{
    			DoomstarUser.PreloadSteamAvatar( player1SteamID );
    		}
    	}
    }
    
    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        id              = json.GetInt( "ID", -1 );
        string lastEdited_str  = json.GetString( "LastEdited", string.Empty );
        // The fallback for a missing LastEdited is an empty string, and DateTime.Parse throws
        // FormatException on it, so this key must be present and parseable.
        lastEdited      = DateTime.Parse( lastEdited_str );
        status          = json.GetEnum<Status>( "Status", Status.New );
        turnId          = json.GetInt( "TurnID", -1  );
    
        player1Id       = json.GetInt( "PlayerAID" , -1 );
        player2Id       = json.GetInt( "PlayerBID" , -1 );
    
        player1Name     = json.GetString( "PlayerAName", string.Empty );
        player2Name     = json.GetString( "PlayerBName" , string.Empty );
    
        player1SteamID     = json.GetString( "PlayerASteamID", string.Empty );
        player2SteamID     = json.GetString( "PlayerBSteamID", string.Empty );
        
        // Only the exact string "online" counts; a missing key or any other value reads as
        // offline.
        player1Online   = ( json.GetString( "PlayerAStatus", "offline" ) == "online" ) ? true : false;
        player2Online   = ( json.GetString( "PlayerBStatus", "offline" ) == "online" ) ? true : false; 
    
        password        = json.GetString( "Password", string.Empty );
        winnerId        = json.GetInt( "WinnerID", -1 );
    }
}
