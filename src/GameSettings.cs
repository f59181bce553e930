/*
 * Holds how a match is set up: game type, access type, board size, mode, AI, random seed,
 * scenario, neutral pieces, and each side's starting rectangle and fleet. Populate derives the
 * board size, black holes, starting rectangles and fleets from mode, so mode (and seed) must be
 * set before calling it. ApplyStartingBounds rebuilds only the two rectangles from the stored
 * board size for a given setup mode. The static helpers give a per-mode roster as type/quantity
 * pairs and a per-setup-mode piece cap, and PopulateFromJSON and ConvertToJSON read and write the
 * same set of keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameSettings : IJSONEncodable, IJSONEntity
{
    public Game.Type            type                    = Game.Type.AI;
    public Game.MultiplayerAccessType multiplayerAccessType = Game.MultiplayerAccessType.PUBLIC;
    /// <summary>
    /// Both dimensions start at 0 and are set by Populate for TUTORIAL, INTRO and FULL, or read
    /// from JSON; the starting rectangles subtract from them, so they must be set before those
    /// rectangles are built.
    /// </summary>
    public int                  boardWidth              = 0;
    public int                  boardLength             = 0;
    /// <summary>
    /// The field defaults to TUTORIAL, but PopulateFromJSON falls back to INTRO when the "mode" key
    /// is absent.
    /// </summary>
    public Game.Mode            mode                    = Game.Mode.TUTORIAL;
    public AI                   ai                      = null;
    /// <summary>
    /// -1 makes Populate draw a fresh random seed; any other value goes to Unity's generator
    /// unchanged. This field is neither written to nor read from JSON.
    /// </summary>
    public int                  seed                    = -1;
    /// <summary>
    /// -1 when no scenario is chosen; PopulateFromJSON uses the same fallback.
    /// </summary>
    public int                  scenarioId              = -1;
    /// <summary>
    /// These lists are replaced wholesale by PopulateFromJSON, and Populate clears and refills them
    /// only for the modes it handles.
    /// </summary>
    public List<BoardEntity>    neutralBoardEntities    = new List<BoardEntity>();
    public BoardRect            p1StartingBounds        = new BoardRect();
    public List<BoardEntity>    p1StartingEntities      = new List<BoardEntity>();
    public BoardRect            p2StartingBounds        = new BoardRect();
    public List<BoardEntity>    p2StartingEntities      = new List<BoardEntity>();
    /// <summary>
    /// isCancelled is not part of the JSON; isShowFleets is, and reads back as true when its key is
    /// missing.
    /// </summary>
    public bool                 isCancelled             = false;
    public bool                 isShowFleets            = true;

    public GameSettings ( )
    {

    }

    /// <summary>
    /// Rebuilds both starting rectangles from the current boardWidth and boardLength; a setup mode
    /// other than these two leaves them as they are. Example on a 9x7 board: INSET_2 gives p1 x
    /// 1..8, y 4..6 and p2 x 1..8, y 1..3, while FULL_3 gives p1 x 0..9, y 4..7 and p2 x 0..9, y
    /// 0..3. With width and length still 0, p1's minY comes out as -3.
    /// </summary>
    public void ApplyStartingBounds ( Game.SetupMode setupMode )
    {
        if ( setupMode == Game.SetupMode.INSET_2 )
        {
            p1StartingBounds    = new BoardRect()
            { 
                minX = 1, maxX = boardWidth - 1, minY = boardLength - 3, maxY = boardLength - 1
            };
            p2StartingBounds    = new BoardRect()
            {
                minX = 1, maxX = boardWidth - 1, minY = 1, maxY = 3
            };
        }
        else if ( setupMode == Game.SetupMode.FULL_3 )
        {
            p1StartingBounds    = new BoardRect()
            { 
                minX = 0, maxX = boardWidth, minY = boardLength - 3, maxY = boardLength
            };
            p2StartingBounds    = new BoardRect()
            {
                minX = 0, maxX = boardWidth, minY = 0, maxY = 3
            };
        }
    }

    public void Populate ( )
    {
        // Seeds Unity's shared generator. With seed -1 it first draws a value in [0, int.MaxValue)
        // from the generator's current state, and that value is not stored back into seed. Nothing
        // later in this method draws random numbers, so the seed matters only to Random calls made
        // after it.
        UnityEngine.Random.InitState( seed == -1 ? UnityEngine.Random.Range(0, int.MaxValue) : seed );

        // Let's figure out the relationship between board size and setup mode.
        switch ( mode )
        {
            // CUSTOM has no case here, so a custom game keeps whatever board size and neutral
            // entities it already had.
            case Game.Mode.TUTORIAL:
                {
                    // TUTORIAL uses a 9 by 7 board and adds no black holes; neutralBoardEntities
                    // is not cleared for this mode.
                    boardWidth  = 9;
                    boardLength = 7;
                }
                break;
    
            case Game.Mode.INTRO:
            case Game.Mode.FULL:
                {
                    boardWidth  = Board.DEFAULT_WIDTH;
                    boardLength = Board.DEFAULT_LENGTH;

                    // Setup a standard layout for black holes.
                    neutralBoardEntities.Clear();
                    // The list was just cleared, so repeated calls do not pile up duplicates;
                    // INTRO and FULL get the same four fixed, visible black holes.
                    neutralBoardEntities.Add( new BoardEntity( BoardEntity.Type.BLACK_HOLE, new BoardPosition(2,3), BoardEntity.State.VISIBLE ) );
                    neutralBoardEntities.Add( new BoardEntity( BoardEntity.Type.BLACK_HOLE, new BoardPosition(5,4), BoardEntity.State.VISIBLE ) );
                    neutralBoardEntities.Add( new BoardEntity( BoardEntity.Type.BLACK_HOLE, new BoardPosition(7,4), BoardEntity.State.VISIBLE ) );
                    neutralBoardEntities.Add( new BoardEntity( BoardEntity.Type.BLACK_HOLE, new BoardPosition(10,5), BoardEntity.State.VISIBLE ) );
                }
                break;
        }

        // Starting bounds.
        switch ( mode )
        {
            // TUTORIAL and INTRO get the same layout ApplyStartingBounds builds for INSET_2, and
            // FULL gets its FULL_3 layout. CUSTOM has no case, so its rectangles stay untouched,
            // and these formulas depend on the board size set by the switch above.
            case Game.Mode.TUTORIAL:
                {
                    p1StartingBounds    = new BoardRect()
                    { 
                        minX = 1, maxX = boardWidth - 1, minY = boardLength - 3, maxY = boardLength - 1
                    };
                    p2StartingBounds    = new BoardRect()
                    {
                        minX = 1, maxX = boardWidth - 1, minY = 1, maxY = 3
                    };
                }
                break;
    
            case Game.Mode.INTRO:
                {
                    p1StartingBounds    = new BoardRect()
                    { 
                        minX = 1, maxX = boardWidth - 1, minY = boardLength - 3, maxY = boardLength - 1
                    };
                    p2StartingBounds    = new BoardRect()
                    {
                        minX = 1, maxX = boardWidth - 1, minY = 1, maxY = 3
                    };
                }
                break;
    
            case Game.Mode.FULL:
                {
                    p1StartingBounds    = new BoardRect()
                    { 
                        minX = 0, maxX = boardWidth, minY = boardLength - 3, maxY = boardLength
                    };
                    p2StartingBounds    = new BoardRect()
                    {
                        minX = 0, maxX = boardWidth, minY = 0, maxY = 3
                    };
                }
                break;
        }

        // Populate Entities.
        List<BoardEntity> boardEntities = new List<BoardEntity>();
        // Builds one roster per mode and copies it into both sides' lists. Every entity starts
        // hidden with no position. TUTORIAL and CUSTOM leave p1StartingEntities and
        // p2StartingEntities as they were.
        switch ( mode )
        {
            case Game.Mode.INTRO:
                {
                    // INTRO roster of 19 pieces: 1 command ship, 2 battle cruisers, 2 carriers, 2
                    // dreadnoughts, 3 heavy fighters, 6 light fighters, 1 negasphere and 2
                    // minefields, the same counts GetBoardEntityCollections gives for INTRO.
                    boardEntities.AddRange
                    (
                        new List<BoardEntity>
                        {
                            new BoardEntity(BoardEntity.Type.COMMAND_SHIP,       null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.BATTLE_CRUISER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.BATTLE_CRUISER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.CARRIER,   null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.CARRIER,   null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.DREADNOUGHT,        null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.DREADNOUGHT,        null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.NEGASPHERE,         null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.MINEFIELD,         null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.MINEFIELD,         null, BoardEntity.State.HIDDEN),
                        }
                    );

                    // Clearing before AddRange makes a second Populate call replace the fleets
                    // rather than extend them. Both sides are filled from the same boardEntities
                    // list, so they receive the same entries in the same order.
                    p1StartingEntities.Clear();
                    p1StartingEntities.AddRange( boardEntities );

                    p2StartingEntities.Clear();
                    p2StartingEntities.AddRange( boardEntities );
                }
                break;
    
            case Game.Mode.FULL:
                {
                    // FULL roster of 29 pieces. Compared with INTRO it adds a doomstar, one more
                    // battle cruiser, carrier and minefield, two more heavy fighters and four more
                    // light fighters, matching the FULL quantities in GetBoardEntityCollections.
                    boardEntities.AddRange
                    (
                        new List<BoardEntity>
                        {
                            new BoardEntity(BoardEntity.Type.COMMAND_SHIP,       null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.BATTLE_CRUISER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.BATTLE_CRUISER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.BATTLE_CRUISER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.CARRIER,   null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.CARRIER,   null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.CARRIER,   null, BoardEntity.State.HIDDEN),

                            new BoardEntity(BoardEntity.Type.DOOMSTAR,           null, BoardEntity.State.HIDDEN),
                            
                            new BoardEntity(BoardEntity.Type.DREADNOUGHT,        null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.DREADNOUGHT,        null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER,     null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER,     null, BoardEntity.State.HIDDEN),
                            
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, null, BoardEntity.State.HIDDEN),


                            new BoardEntity(BoardEntity.Type.NEGASPHERE,         null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.MINEFIELD,         null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.MINEFIELD,         null, BoardEntity.State.HIDDEN),
                            new BoardEntity(BoardEntity.Type.MINEFIELD,         null, BoardEntity.State.HIDDEN)
                        }
                    );

                    p1StartingEntities.Clear();
                    p1StartingEntities.AddRange( boardEntities );

                    p2StartingEntities.Clear();
                    p2StartingEntities.AddRange( boardEntities );
                }
                break;
        
            // CUSTOM keeps whatever fleets are already in the two lists.
            case Game.Mode.CUSTOM:
                break;
        }
    }

    /// <summary>
    /// Returns a new list of type/quantity pairs for one side's roster in a mode, built fresh on
    /// each call. INTRO and CUSTOM share the 19-piece roster (1+6+3+2+2+2+1+2). FULL gives the
    /// 29-piece one with a doomstar. TUTORIAL, or any mode without a case, yields an empty list.
    /// The entry order differs from the lists Populate builds.
    /// </summary>
    public static List<BoardEntityCollection> GetBoardEntityCollections ( Game.Mode mode )
    {
        List<BoardEntityCollection> newList = new List<BoardEntityCollection>();

        switch ( mode )
        {
            case Game.Mode.INTRO:
            case Game.Mode.CUSTOM:
                {
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.COMMAND_SHIP,     quantity = 1 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.LIGHT_FIGHTER,     quantity = 6 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.HEAVY_FIGHTER,     quantity = 3 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.DREADNOUGHT,      quantity = 2 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.CARRIER,    quantity = 2 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.BATTLE_CRUISER,  quantity = 2 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.NEGASPHERE,      quantity = 1 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.MINEFIELD,      quantity = 2 } );
                }
                break;
    
            case Game.Mode.FULL:
                {
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.COMMAND_SHIP,     quantity = 1 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.LIGHT_FIGHTER,     quantity = 10 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.HEAVY_FIGHTER,     quantity = 5 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.DREADNOUGHT,      quantity = 2 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.CARRIER,    quantity = 3 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.BATTLE_CRUISER,  quantity = 3 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.NEGASPHERE,      quantity = 1 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.MINEFIELD,      quantity = 3 } );
                    newList.Add( new BoardEntityCollection{ boardEntityType = BoardEntity.Type.DOOMSTAR,        quantity = 1 } );
                }
                break;
    
            case Game.Mode.TUTORIAL:
                {
                    // no entities here.
                }
                break;
        }

        return newList;
    }

    /// <summary>
    /// Returns a fixed cap per setup mode; any setup mode without a case returns 0.
    /// </summary>
    public static int GetBoardEntityLimit( Game.SetupMode mode )
    {
        switch ( mode )
        {
            case Game.SetupMode.INSET_2:
                return 22;
    
            case Game.SetupMode.FULL_3:
                return 39;
        }
    
        return 0;
    }
    
    /// <summary>
    /// Reads back the keys ConvertToJSON writes. The enum keys fall back to AI, PUBLIC and INTRO,
    /// scenarioId falls back to -1 and isShowFleets to true, while boardWidth, boardLength, ai and
    /// the lists take whatever the wrapper returns when a key is missing. seed and isCancelled are
    /// not read, so they keep their current values.
    /// </summary>
    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        type                        = json.GetEnum<Game.Type>( "type", Game.Type.AI );
        multiplayerAccessType       = json.GetEnum<Game.MultiplayerAccessType>( "multiplayerAccessType", Game.MultiplayerAccessType.PUBLIC );
        boardWidth                  = json.GetInt( "boardWidth" );
        boardLength                 = json.GetInt( "boardLength" );
        mode                        = json.GetEnum<Game.Mode>( "mode", Game.Mode.INTRO );
        ai                          = json.Get<AI>( "ai" );
        scenarioId                  = json.GetInt( "scenarioId", -1 );

        // The old list is emptied, and then the field is pointed at the list GetList returns, so
        // any other code still holding the old list sees it empty. The two starting-entity lists
        // below follow the same pattern.
        neutralBoardEntities.Clear();
        neutralBoardEntities        = json.GetList<BoardEntity>( "neutralBoardEntities" );

        // The bounds are passed by ref, so the wrapper writes its result straight into the field
        // instead of returning a value.
        json.Get<BoardRect>( "p1StartingBounds", ref p1StartingBounds );

        p1StartingEntities.Clear();
        p1StartingEntities          = json.GetList<BoardEntity>( "p1StartingEntities" );
    
        json.Get<BoardRect>( "p2StartingBounds", ref p2StartingBounds );

        p2StartingEntities.Clear();
        p2StartingEntities          = json.GetList<BoardEntity>( "p2StartingEntities" );
        isShowFleets                = json.GetBool( "isShowFleets", true );
    }
    
    public virtual string ConvertToJSON()
    {
        // Enums are written with ToString so that PopulateFromJSON's GetEnum can read them back by
        // name; each key matches one read there.
        JSONWrapper json = new JSONWrapper();
        json.Put( "type", type.ToString() );
        json.Put( "multiplayerAccessType", multiplayerAccessType.ToString() );
        json.Put( "boardWidth", boardWidth );
        json.Put( "boardLength", boardLength );
        json.Put( "mode", mode.ToString() );
        json.Put( "ai", ai );
        json.Put( "scenarioId", scenarioId );

        json.Put<BoardEntity>( "neutralBoardEntities", neutralBoardEntities );

        json.Put( "p1StartingBounds", p1StartingBounds );
        json.Put<BoardEntity>( "p1StartingEntities", p1StartingEntities );
        json.Put( "p2StartingBounds", p2StartingBounds );
        json.Put<BoardEntity>( "p2StartingEntities", p2StartingEntities );
        json.Put( "isShowFleets", isShowFleets );
    
        return json.ConvertToJSON();
    }
}
