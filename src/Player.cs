/*
 * Represents one participant in the current game, human or AI, whose identity fields can be set
 * only by Init and PopulateFromJSON. The static me marks the local player. GetOpponent asks
 * Game.instance for the other side. Init raises onUpdated, while PopulateFromJSON assigns the same
 * fields without raising it.
 */
using System;
using UnityEngine;

public class Player : IJSONEncodable, IJSONEntity
{
    public enum Type
    {
        Human,
        AI,
    };

    /// <summary>
    /// IsMe compares references, so it is true only for this exact instance; a copy rebuilt from
    /// JSON with the same id does not count.
    /// </summary>
    public static Player    me                      = null;

    public DoomstarUser     doomstarUser            { get; private set; }
    public int              id                      { get; private set; }
    public Type             type                    { get; private set; }
    public string           name                    { get; private set; }
    public AI               ai                      { get; private set; }
    public BoardEntity      lastAffectedBoardEntity { get; private set; }

    public event Action     onUpdated               = null;

    public Player ( )
    {

    }

    public void Init(DoomstarUser doomstarUser, Type type, int id, string name, AI ai = null)
    {
        this.doomstarUser   = doomstarUser;
        this.type           = type;
        this.id             = id;
        this.name           = name;
        this.ai             = ai;
    
        if ( onUpdated != null )
            onUpdated();
    }

    public bool IsMe()
    {
        return (this == me);
    }

    public Player GetOpponent()
    {
        return Game.instance.GetOpponentOfPlayer( this );
    }

    public bool IsSteamUser()
    {
        if ((doomstarUser != null) && (doomstarUser.IsSteamUser () == true))
        {
            return true;
        }

        return false;
    }

    public Texture2D GetAvatarTexture()
    {
        switch ( type )
        {
            case Type.AI:
                // An AI player needs ai set and a human one needs doomstarUser set, or this throws
                // a NullReferenceException; a type value outside both cases returns null.
                return AssetsManager.instance.GetCharacterAvatar( ai.character );

            case Type.Human:
                return doomstarUser.GetAvatarTexture();
        }
    
        return null;
    }

    public void SetLastAffectedBoardEntity( BoardEntity boardEntity )
    {
        lastAffectedBoardEntity = boardEntity;
    }

    public override string ToString()
    {
        return ( "Player[" + name + "][" + type + "][ID:" + id + "]" );
    }
    
    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        doomstarUser            = json.Get<DoomstarUser>( "doomstarUser" );
        // The type is stored under the short key "t" and falls back to Human.
        // lastAffectedBoardEntity is neither written nor read.
        type                    = json.GetEnum<Type>( "t", Type.Human );
        id                      = json.GetInt( "id" );
        name                    = json.GetString( "name" );
        ai                      = json.Get<AI>( "ai" );
    }
    
    public virtual string ConvertToJSON()
    {
        JSONWrapper json = new JSONWrapper();
        json.Put( "doomstarUser", doomstarUser );
        json.Put( "t", type.ToString() );
        json.Put( "id", id );
        json.Put( "name", name );
        json.Put( "ai", ai );
    
        return json.ConvertToJSON();
    }
}
