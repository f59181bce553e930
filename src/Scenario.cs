/*
 * Builds a fixed catalogue of campaign scenarios and test scenarios as two static lists. Each
 * entry bundles an id, three text keys, the GameSettings a match starts with, the conditions that
 * gate it and the triggers it can fire. The static constructor fills both lists once, and the
 * order of its Add calls matters in two ways. GetNextScenario walks the campaign list by position,
 * and every campaign entry after the first has a COMPLETED_SCENARIO condition naming the entry
 * added just before it. GetScenarioById and GetScenariosByCharacter search only the campaign list,
 * while ProcessTriggers works per instance on that scenario's own triggers.
 */
using System.Collections.Generic;

/// <summary>
/// A plain data holder with public mutable fields. Every instance here is built with an object
/// initializer, so any field an entry leaves out keeps the default written below, or the type's
/// default where none is written.
/// </summary>
public class Scenario
{
    /// <summary>
    /// GetScenarioById matches on this key. Campaign entries set it to the same ScenarioIDs
    /// constant as gameSettings.scenarioId, and the next entry's Condition.int1 also points back to
    /// it. Changing an id therefore means changing all three places together.
    /// </summary>
    public int id;
    /// <summary>
    /// titleText, introText and briefingText hold path-like key strings exactly as written. They
    /// start as string.Empty rather than null, so test entries, which never set titleText, still
    /// carry a non-null string.
    /// </summary>
    public string titleText = string.Empty;
    public string introText = string.Empty;
    public string briefingText = string.Empty;
    /// <summary>
    /// Not initialized here. Every entry in the static constructor assigns it, and
    /// GetScenariosByCharacter reads through it and its ai field without a null check.
    /// </summary>
    public GameSettings gameSettings;
    /// <summary>
    /// Starts as an empty list. Each campaign entry from ADMIRAL_B onward replaces it with a single
    /// COMPLETED_SCENARIO condition whose int1 is the previous entry's id. ADMIRAL_A assigns an
    /// explicitly empty list, and test entries keep this default.
    /// </summary>
    public List<Condition> conditions = new List<Condition>();
    /// <summary>
    /// Starts empty, so ProcessTriggers on an entry with no triggers loops zero times. Only
    /// ADMIRAL_D, ALIEN_B, CAPTAIN_LONDI_B and DANIEL_C replace it. Each gets one WIN trigger with
    /// result type RECORD_ACHIEVEMENT, and these are the entries that close their groups.
    /// </summary>
    public List<Trigger> triggers = new List<Trigger>();
    /// <summary>
    /// The static constructor fills this list alongside scenarios, but keeps it separate: neither
    /// the lookups nor GetNextScenario below search it. Static field initializers run before the
    /// static constructor body, so this list already exists when the constructor adds to it. It is
    /// a public field, so outside code can also replace or modify it.
    /// </summary>
    public static List<Scenario> testScenarios = new List<Scenario>();
    /// <summary>
    /// Readable anywhere, but assignable only inside this class. Callers can still Add or Remove
    /// through the returned list, and that would shift the positions GetNextScenario relies on.
    /// </summary>
    public static List<Scenario> scenarios { get; private set; }

    /// <summary>
    /// Runs once, before the first access to any static member or the first instance creation. The
    /// locals boardWidth and boardLength, and later width and length, feed the start-bound
    /// arithmetic. Because they are reassigned between entries, each entry's bounds depend on the
    /// last assignment above it, not on the board size that entry sets in its own GameSettings.
    /// </summary>
    static Scenario()
    {
        // The scenarios property has no initializer, so this assignment must come before the first
        // Add below; otherwise the Add would hit a null reference.
        scenarios = new List<Scenario>();

        #region ADMIRAL A
        // These match the literals 6 and 5 that ADMIRAL_A writes into its GameSettings. Traced
        // through its bounds: player 1 gets minX 1, maxX 5, minY 3, maxY 4, and player 2 gets minX
        // 1, maxX 5, minY 1, maxY 2.
        int boardWidth = 6, boardLength = 5;

        // Starts the campaign chain. It is the only entry whose AI sets aggression, here 2, and
        // the only one that assigns its conditions list explicitly empty. Both fleets are lists of
        // type-only BoardEntity instances with no positions: four entities each, with player 1
        // fielding two dreadnoughts and player 2 two battle cruisers.
        scenarios.Add(new Scenario
        {
            id = ScenarioIDs.ADMIRAL_A,
            titleText = "Scenarios/Scenario_A_1_Title",
            introText = "Scenarios/Scenario_A_1_Info",
            briefingText = "Scenarios/Scenario_A_1_Brief",
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI { character = AI.Character.Admiral, maxPercentile = 0.1f, maxWeightDifference = 2f, aggression = 2f },
                scenarioId = ScenarioIDs.ADMIRAL_A,
                boardWidth = 6,
                boardLength = 5,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT)
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT)
                },
                p1StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = boardLength - 2, maxY = boardLength - 1 },
                p2StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = 1, maxY = 2 }
            },
            conditions = new List<Condition>()
        });

        // Switches the bound arithmetic to a 9 by 7 board. ADMIRAL_B, ADMIRAL_C, ADMIRAL_D,
        // ALIEN_A and CAPTAIN_LONDI_A all compute their bounds from these values. Player 1 gets x
        // 1 to 8 with minY 7 - 3 = 4 and maxY 7 - 1 = 6; player 2 gets x 1 to 8 with minY 1 and
        // maxY 3.
        boardWidth = 9; boardLength = 7;

        // Gated on ADMIRAL_A. Its AI sets maxPercentile and maxWeightDifference but not
        // aggression, so aggression keeps whatever default AI gives it. This holds for every later
        // entry as well.
        scenarios.Add(new Scenario
        {
            id = ScenarioIDs.ADMIRAL_B,
            titleText = "Scenarios/Scenario_A_2_Title",
            introText = "Scenarios/Scenario_A_2_Info",
            briefingText = "Scenarios/Scenario_A_2_Brief",
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI { character = AI.Character.Admiral, maxPercentile = 0.1f, maxWeightDifference = 2f },
                scenarioId = ScenarioIDs.ADMIRAL_B,
                boardWidth = 9,
                boardLength = 7,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT)
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER)
                },
                p1StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = boardLength - 3, maxY = boardLength - 1 },
                p2StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = 1, maxY = 3 }
            },
            conditions = new List<Condition>
            {
                new Condition { type = Condition.Type.COMPLETED_SCENARIO, int1 = ScenarioIDs.ADMIRAL_A }
            }
        });

        // The first entry with neutralBoardEntities. It adds two black holes built with the
        // three-argument constructor, at (2, 3) and (6, 3), each with BoardEntity.State.VISIBLE.
        // The two fleets are identical nine-entity lists.
        scenarios.Add(new Scenario
        {
            id = ScenarioIDs.ADMIRAL_C,
            titleText = "Scenarios/Scenario_A_3_Title",
            introText = "Scenarios/Scenario_A_3_Info",
            briefingText = "Scenarios/Scenario_A_3_Brief",
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI { character = AI.Character.Admiral, maxPercentile = 0.1f, maxWeightDifference = 2f },
                scenarioId = ScenarioIDs.ADMIRAL_C,
                boardWidth = 9,
                boardLength = 7,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT)
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT)
                },
                neutralBoardEntities = new List<BoardEntity> {
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(2, 3), BoardEntity.State.VISIBLE),
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(6, 3), BoardEntity.State.VISIBLE)
                },
                p1StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = boardLength - 3, maxY = boardLength - 1 },
                p2StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = 1, maxY = 3 }
            },
            conditions = new List<Condition>
            {
                new Condition { type = Condition.Type.COMPLETED_SCENARIO, int1 = ScenarioIDs.ADMIRAL_B }
            }
        });

        // Uses the same board, black holes and bounds as ADMIRAL_C, but adds minefields: two for
        // player 1 and five for player 2. Player 1 gets an extra carrier and player 2 loses some
        // fighters, giving eleven entities against twelve.
        scenarios.Add(new Scenario
        {
            id = ScenarioIDs.ADMIRAL_D,
            titleText = "Scenarios/Scenario_A_4_Title",
            introText = "Scenarios/Scenario_A_4_Info",
            briefingText = "Scenarios/Scenario_A_4_Brief",
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI { character = AI.Character.Admiral, maxPercentile = 0.1f, maxWeightDifference = 2f },
                scenarioId = ScenarioIDs.ADMIRAL_D,
                boardWidth = 9,
                boardLength = 7,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT)
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT)
                },
                neutralBoardEntities = new List<BoardEntity>
                {
                    new BoardEntity (BoardEntity.Type.BLACK_HOLE, new BoardPosition(2, 3), BoardEntity.State.VISIBLE),
                    new BoardEntity (BoardEntity.Type.BLACK_HOLE, new BoardPosition(6, 3), BoardEntity.State.VISIBLE)
                },
                p1StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = boardLength - 3, maxY = boardLength - 1 },
                p2StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = 1, maxY = 3 }
            },
            conditions = new List<Condition>
            {
                new Condition { type = Condition.Type.COMPLETED_SCENARIO, int1 = ScenarioIDs.ADMIRAL_C }
            },
            triggers = new List<Trigger>
            {
                new Trigger
                {
                    // This trigger runs only when ProcessTriggers is called on this instance with
                    // Trigger.Type.WIN. int1 takes the achievement id cast from AchievementID to
                    // int, whereas Condition.int1 above takes ScenarioIDs constants without a
                    // cast.
                    type = Trigger.Type.WIN,
                    resultType = Trigger.ResultType.RECORD_ACHIEVEMENT,
                    int1 = (int)AchievementID.ADMIRAL_D
                }
            }
        });
        #endregion

        #region ALIEN A
        // Switches the AI character to Alien and unlocks after ADMIRAL_D, which links the two
        // groups. A single visible black hole sits at (4, 3). The bounds still come from the 9 and
        // 7 assigned before ADMIRAL_B.
        scenarios.Add(new Scenario
        {
            id = ScenarioIDs.ALIEN_A,
            titleText = "Scenarios/Scenario_B_1_Title",
            introText = "Scenarios/Scenario_B_1_Info",
            briefingText = "Scenarios/Scenario_B_1_Brief",
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI { character = AI.Character.Alien, maxPercentile = 0.1f, maxWeightDifference = 2f },
                scenarioId = ScenarioIDs.ALIEN_A,
                boardWidth = 9,
                boardLength = 7,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER)
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE)
                },
                neutralBoardEntities = new List<BoardEntity>
                {
                    new BoardEntity (BoardEntity.Type.BLACK_HOLE, new BoardPosition(4, 3), BoardEntity.State.VISIBLE)
                },
                p1StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = boardLength - 3, maxY = boardLength - 1 },
                p2StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = 1, maxY = 3 }
            },
            conditions = new List<Condition>
            {
                new Condition { type = Condition.Type.COMPLETED_SCENARIO, int1 = ScenarioIDs.ADMIRAL_D }
            }
        });
        // A 7 by 7 board whose bounds are written as literals rather than taken from the locals,
        // which still hold 9 and 7. Here 7-3 and 7-1 give player 1 minY 4 and maxY 6, and maxX 6
        // equals 7 - 1. If boardWidth or boardLength changes, these literals must be edited by
        // hand. The entry sets no neutral entities.
        scenarios.Add(new Scenario
        {
            id = ScenarioIDs.ALIEN_B,
            titleText = "Scenarios/Scenario_B_2_Title",
            introText = "Scenarios/Scenario_B_2_Info",
            briefingText = "Scenarios/Scenario_B_2_Brief",
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI { character = AI.Character.Alien, maxPercentile = 0.1f, maxWeightDifference = 2f },
                scenarioId = ScenarioIDs.ALIEN_B,
                boardWidth = 7,
                boardLength = 7,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT)
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.DOOMSTAR),
                    new BoardEntity(BoardEntity.Type.DOOMSTAR),
                    new BoardEntity(BoardEntity.Type.DOOMSTAR)
                },
                p1StartingBounds = new BoardRect { minX = 1, maxX = 6, minY = 7-3, maxY = 7-1 },
                p2StartingBounds = new BoardRect { minX = 1, maxX = 6, minY = 1, maxY = 3 }
            },
            conditions = new List<Condition>
            {
                new Condition
                {
                    // Unlocks after ALIEN_A, the entry added just before it.
                    type = Condition.Type.COMPLETED_SCENARIO,
                    int1 = ScenarioIDs.ALIEN_A
                }
            },
            triggers = new List<Trigger>
            {
                new Trigger
                {
                    // Records the ALIEN_B achievement on a WIN, the same pattern ADMIRAL_D uses
                    // for its group.
                    type = Trigger.Type.WIN,
                    resultType = Trigger.ResultType.RECORD_ACHIEVEMENT,
                    int1 = (int)AchievementID.ALIEN_B
                }
            }
        });
        #endregion

        #region Captain Londi

        // Sets width to 13 and length to 9 for later entries. CAPTAIN_LONDI_A, just below, reads
        // neither: its board is given as the literals 9 and 7, and its bounds use boardWidth and
        // boardLength, still 9 and 7.
        int width = 13, length = 9;
        // Player 1 brings two carriers and six heavy fighters; player 2 brings two carriers, four
        // battle cruisers, two dreadnoughts and two minefields. The two visible black holes repeat
        // ADMIRAL_C's positions, and the bounds match ADMIRAL_B's: x 1 to 8, y 4 to 6 for player
        // 1.
        scenarios.Add(new Scenario
        {
            id = ScenarioIDs.CAPTAIN_LONDI_A,
            titleText = "Scenarios/Scenario_C_1_Title",
            introText = "Scenarios/Scenario_C_1_Info",
            briefingText = "Scenarios/Scenario_C_1_Brief",
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI
                {
                    character = AI.Character.CaptainLondi,
                    maxPercentile = 0.1f,
                    maxWeightDifference = 2f
                },
                scenarioId = ScenarioIDs.CAPTAIN_LONDI_A,
                boardWidth = 9,
                boardLength = 7,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER)
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD)
                },
                neutralBoardEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(2,3), BoardEntity.State.VISIBLE),
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(6, 3), BoardEntity.State.VISIBLE)
                },
                p1StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = boardLength - 3, maxY = boardLength - 1},
                p2StartingBounds = new BoardRect { minX = 1, maxX = boardWidth - 1, minY = 1, maxY = 3 }
            },
            conditions = new List<Condition>
            {
                new Condition
                {
                    // Unlocks after ALIEN_B, so the CaptainLondi group follows the Alien group.
                    type = Condition.Type.COMPLETED_SCENARIO,
                    int1 = ScenarioIDs.ALIEN_B
                }
            }
        });
        // Reassigns the same 13 and 9. CAPTAIN_LONDI_B reads only length, for its boardLength and
        // player 1's y bounds; its board width is the literal 6.
        width = 13;
        length = 9;
        // A 6 by 9 board with four visible black holes at (0, 4), (5, 4), (2, 5) and (3, 3). Its
        // bounds start at minX 0 instead of 1 and use a literal maxX of 6. Player 1's y range is
        // length - 3 = 6 to length - 1 = 8, and player 2's is 1 to 3.
        scenarios.Add(new Scenario
        {
            id = ScenarioIDs.CAPTAIN_LONDI_B,
            titleText = "Scenarios/Scenario_C_2_Title",
            introText = "Scenarios/Scenario_C_2_Info",
            briefingText = "Scenarios/Scenario_C_2_Brief",
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI
                {
                    character = AI.Character.CaptainLondi,
                    maxPercentile = 0.1f,
                    maxWeightDifference = 2.0f
                },
                scenarioId = ScenarioIDs.CAPTAIN_LONDI_B,
                boardWidth = 6,
                boardLength = length,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER)
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD)
                },
                neutralBoardEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(0,4), BoardEntity.State.VISIBLE),
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(5,4), BoardEntity.State.VISIBLE),
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(2,5), BoardEntity.State.VISIBLE),
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(3,3), BoardEntity.State.VISIBLE)
                },
                p1StartingBounds = new BoardRect { minX = 0, maxX = 6, minY = length - 3, maxY = length - 1},
                p2StartingBounds = new BoardRect { minX = 0, maxX = 6, minY = 1, maxY = 3 }
            },
            conditions = new List<Condition>
            {
                new Condition
                {
                    // Unlocks after CAPTAIN_LONDI_A.
                    type = Condition.Type.COMPLETED_SCENARIO,
                    int1 = ScenarioIDs.CAPTAIN_LONDI_A
                }
            },
            triggers = new List<Trigger>
            {
                new Trigger
                {
                    // Closes the CaptainLondi group with its achievement, recorded on a WIN.
                    type = Trigger.Type.WIN,
                    resultType = Trigger.ResultType.RECORD_ACHIEVEMENT,
                    int1 = (int)AchievementID.CAPTAIN_LONDI_B
                }
            }
        });
        #endregion

        #region Daniel's Trap
        // Uses Game.Mode.INTRO and sets no board size, fleets, neutral entities or bounds, so all
        // those GameSettings fields keep their defaults. It unlocks after CAPTAIN_LONDI_B.
        scenarios.Add(new Scenario
        {
            id = ScenarioIDs.DANIEL_A,
            titleText = "Scenarios/Scenario_D_1_Title",
            introText = "Scenarios/Scenario_D_1_Info",
            briefingText = "Scenarios/Scenario_D_1_Brief",
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.INTRO,
                ai = new AI
                {
                    character = AI.Character.Daniel,
                    maxPercentile = 0.1f,
                    maxWeightDifference = 2f
                },
                scenarioId = ScenarioIDs.DANIEL_A
            },
            conditions = new List<Condition>
            {
                new Condition
                {
                    // Links the Daniel group to the end of the CaptainLondi group.
                    type = Condition.Type.COMPLETED_SCENARIO,
                    int1 = ScenarioIDs.CAPTAIN_LONDI_B
                }
            }
        });
        // Like DANIEL_A, this entry sets only the type, the mode (here Game.Mode.FULL), the AI and
        // scenarioId; every board field keeps GameSettings' defaults.
        scenarios.Add(new Scenario
        {
            id = ScenarioIDs.DANIEL_B,
            titleText = "Scenarios/Scenario_D_2_Title",
            introText = "Scenarios/Scenario_D_2_Info",
            briefingText = "Scenarios/Scenario_D_2_Brief",
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.FULL,
                ai = new AI
                {
                    character = AI.Character.Daniel,
                    maxPercentile = 0.1f,
                    maxWeightDifference = 2f
                },
                scenarioId = ScenarioIDs.DANIEL_B
            },
            conditions = new List<Condition>
            {
                new Condition
                {
                    // Unlocks after DANIEL_A.
                    type = Condition.Type.COMPLETED_SCENARIO,
                    int1 = ScenarioIDs.DANIEL_A
                }
            }
        });
        // The largest setup in the list: a 13 by 9 board from width and length, with nineteen
        // entities for player 1 and twenty-nine for player 2. Player 1's bounds follow the earlier
        // minus-one pattern, giving x 1 to 12 and y 6 to 8. Player 2's are written as minX 0, maxX
        // equal to width (13), minY 0 and maxY 3.
        scenarios.Add(new Scenario
        {
            id = ScenarioIDs.DANIEL_C,
            titleText = "Scenarios/Scenario_D_3_Title",
            introText = "Scenarios/Scenario_D_3_Info",
            briefingText = "Scenarios/Scenario_D_3_Brief",
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI { character = AI.Character.Daniel, maxPercentile = 0.1f, maxWeightDifference = 2f },
                scenarioId = ScenarioIDs.DANIEL_C,
                boardWidth = width,
                boardLength = length,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD)
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.DOOMSTAR),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MINEFIELD)
                },
                p1StartingBounds = new BoardRect { minX = 1, maxX = width - 1, minY = length - 3, maxY = length - 1 },
                p2StartingBounds = new BoardRect { minX = 0, maxX = width, minY = 0, maxY = 3 }
            },
            conditions = new List<Condition>
            {
                new Condition
                {
                    // Unlocks after DANIEL_B, making this the last link in the campaign chain.
                    type = Condition.Type.COMPLETED_SCENARIO,
                    int1 = ScenarioIDs.DANIEL_B
                }
            },
            triggers = new List<Trigger>
            {
                new Trigger
                {
                    // The final campaign entry records its achievement on a WIN. GetNextScenario
                    // returns null for this entry.
                    type = Trigger.Type.WIN,
                    resultType = Trigger.ResultType.RECORD_ACHIEVEMENT,
                    int1 = (int)AchievementID.DANIEL_C
                }
            }
        });
        #endregion

        #region TEST SCENARIOS

        #region DEFAULT SETTINGS
        // Each test block resets width and length to 13 and 9 just before its Add. That way, no
        // test block's values depend on the block above it, and blocks can be reordered or removed
        // safely.
        width = 13;
        length = 9;
        // Gives each side one of every entity type listed here, eleven in all. It is the only
        // entry that includes LONG_LANCE and MOBILE_MINEFIELD. It sets no positions, no bounds and
        // no scenarioId, and because it lives only in testScenarios, GetScenarioById cannot find
        // it.
        testScenarios.Add(new Scenario
        {
            id = ScenarioIDs.TEST_DEFAULT,
            introText = string.Empty,
            briefingText = string.Empty,
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI { character = AI.Character.Daniel, maxPercentile = 0.1f, maxWeightDifference = 2f },
                boardWidth = width,
                boardLength = length,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.DOOMSTAR),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LONG_LANCE),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MOBILE_MINEFIELD),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE)
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER),
                    new BoardEntity(BoardEntity.Type.CARRIER),
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.DOOMSTAR),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER),
                    new BoardEntity(BoardEntity.Type.LONG_LANCE),
                    new BoardEntity(BoardEntity.Type.MINEFIELD),
                    new BoardEntity(BoardEntity.Type.MOBILE_MINEFIELD),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE),
                }
            }
        });
        #endregion

        #region ALL SHIPS
        // width and length are reset here, but TEST_ALL_SHIPS reads neither.
        width = 13;
        length = 9;
        // Sets only the type, mode FULL and the AI, so the board, fleets, bounds and scenarioId
        // keep GameSettings' defaults, as in DANIEL_A and DANIEL_B.
        testScenarios.Add(new Scenario
        {
            id = ScenarioIDs.TEST_ALL_SHIPS,
            introText = string.Empty,
            briefingText = string.Empty,
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.FULL,
                ai = new AI { character = AI.Character.Daniel, maxPercentile = 0.1f, maxWeightDifference = 2f }
            }
        });
        #endregion

        #region LIGHT FIGHTERS VS MINEFIELDS
        // These values feed this test's boardWidth, boardLength and both bounds. Player 1's range
        // works out to x 1 to 12 and y 6 to 8; player 2's to x 1 to 12 and y 1 to 3.
        width = 13;
        length = 9;
        // Every entity on both sides is placed with the two-argument constructor at a fixed
        // BoardPosition. The black hole at (7, 5) uses that constructor too, without
        // State.VISIBLE, so its state is whatever BoardEntity gives by default. The AI sets only
        // its character, leaving maxPercentile and maxWeightDifference at AI's defaults.
        testScenarios.Add(new Scenario
        {
            id = ScenarioIDs.TEST_LIGHTFIGHTER_MINEFIELDS,
            introText = string.Empty,
            briefingText = string.Empty,
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI { character = AI.Character.Daniel },
                scenarioId = ScenarioIDs.TEST_LIGHTFIGHTER_MINEFIELDS,
                boardWidth = width,
                boardLength = length,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP, new BoardPosition(0,7)),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, new BoardPosition(2, 7)),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, new BoardPosition(2, 8)),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, new BoardPosition(3, 7)),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, new BoardPosition(4, 8)),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER, new BoardPosition(5, 1)),
                    new BoardEntity(BoardEntity.Type.DREADNOUGHT, new BoardPosition(7, 6))
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP, new BoardPosition(0,0)),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER, new BoardPosition(2, 1)),
                    new BoardEntity(BoardEntity.Type.MINEFIELD, new BoardPosition(2, 2)),
                    new BoardEntity(BoardEntity.Type.MINEFIELD, new BoardPosition(2, 3)),
                    new BoardEntity(BoardEntity.Type.MINEFIELD, new BoardPosition(2, 4)),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER, new BoardPosition(3, 1)),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER, new BoardPosition(4, 1)),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER, new BoardPosition(6, 3)),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER, new BoardPosition(6, 2)),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER, new BoardPosition(7, 3)),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER, new BoardPosition(7, 2)),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER, new BoardPosition(8, 3)),
                    new BoardEntity(BoardEntity.Type.BATTLE_CRUISER, new BoardPosition(8, 2)),
                },
                neutralBoardEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(7, 5))
                },
                p1StartingBounds = new BoardRect { minX = 1, maxX = width - 1, minY = length - 3, maxY = length - 1 },
                p2StartingBounds = new BoardRect { minX = 1, maxX = width - 1, minY = 1, maxY = 3 }
            }
        });
        #endregion

        #region TEST NEGASPHERE BEHAVIOUR
        // Reset for the same reason as the other test blocks; the values feed this entry's board
        // size and both bounds.
        width = 13;
        length = 9;
        // Player 1's command ship and negasphere are built without positions, while player 2's
        // single command ship is fixed at (0, 0). Four visible black holes sit at (2, 3), (5, 4),
        // (7, 4) and (10, 5). As in the previous test, the AI sets only its character.
        testScenarios.Add(new Scenario
        {
            id = ScenarioIDs.TEST_NEGASPHERE_PLACEMENT,
            introText = string.Empty,
            briefingText = string.Empty,
            gameSettings = new GameSettings
            {
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI { character = AI.Character.Daniel },
                scenarioId = ScenarioIDs.TEST_NEGASPHERE_PLACEMENT,
                boardWidth = width,
                boardLength = length,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP),
                    new BoardEntity(BoardEntity.Type.NEGASPHERE)
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP, new BoardPosition(0,0)),
                },
                neutralBoardEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(2, 3), BoardEntity.State.VISIBLE),
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(5, 4), BoardEntity.State.VISIBLE),
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(7, 4), BoardEntity.State.VISIBLE),
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(10, 5), BoardEntity.State.VISIBLE)
                },
                p1StartingBounds = new BoardRect { minX = 1, maxX = width - 1, minY = length - 3, maxY = length - 1 },
                p2StartingBounds = new BoardRect { minX = 1, maxX = width - 1, minY = 1, maxY = 3 }
            }
        });
        #endregion

        #region TEST AI
        // length also feeds a position below: player 1's command ship at (1, length - 2), which is
        // (1, 7) with length 9.
        width = 13;
        length = 9;
        // The only entry that sets seed, here to 0. It is also the only one with maxPercentile 0.5
        // and maxWeightDifference 0.1; every other entry that sets them uses 0.1 and 2. All
        // entities have fixed positions, and its one black hole at (4, 6) uses the default state.
        testScenarios.Add(new Scenario
        {
            id = ScenarioIDs.TEST_AI_1,
            introText = string.Empty,
            briefingText = string.Empty,
            gameSettings = new GameSettings
            {
                seed = 0,
                type = Game.Type.AI,
                mode = Game.Mode.CUSTOM,
                ai = new AI { character = AI.Character.Daniel, maxPercentile = 0.5f, maxWeightDifference = 0.1f },
                scenarioId = ScenarioIDs.TEST_AI_1,
                boardWidth = width,
                boardLength = length,
                p1StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP, new BoardPosition(1, length-2)),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER, new BoardPosition(0, 8)),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER, new BoardPosition(7, 8)),
                    new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, new BoardPosition(4, 7))
                },
                p2StartingEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.COMMAND_SHIP, new BoardPosition(0,0)),
                    new BoardEntity(BoardEntity.Type.HEAVY_FIGHTER, new BoardPosition(4, 8)),
                    new BoardEntity(BoardEntity.Type.CARRIER, new BoardPosition(7, 3))
                },
                neutralBoardEntities = new List<BoardEntity>
                {
                    new BoardEntity(BoardEntity.Type.BLACK_HOLE, new BoardPosition(4, 6)),
                },
                p1StartingBounds = new BoardRect { minX = 1, maxX = width - 1, minY = length - 3, maxY = length - 1 },
                p2StartingBounds = new BoardRect { minX = 1, maxX = width - 1, minY = 1, maxY = 3 }
            }
        });
        #endregion

        #endregion
    }

    #region METHODS
    /// <summary>
    /// Returns the first campaign entry whose id equals the argument. List.Find returns null for a
    /// reference type when nothing matches, so an unknown id gives null, and callers must check.
    /// Test entries are never returned, even for their own ids, because only scenarios is searched.
    /// </summary>
    public static Scenario GetScenarioById(int id)
    {
        return scenarios.Find(scenario => scenario.id == id);
    }

    /// <summary>
    /// Returns a new list of the campaign entries whose AI character equals the argument, kept in
    /// list order, which is also unlock order within the group. For example, AI.Character.Admiral
    /// yields ADMIRAL_A, ADMIRAL_B, ADMIRAL_C and ADMIRAL_D. A character with no entries yields an
    /// empty list, never null. Test entries are not included.
    /// </summary>
    public static List<Scenario> GetScenariosByCharacter(AI.Character character)
    {
        var characterScenarios = new List<Scenario>();
        // The count is read once into the loop-local length, so the loop bound is fixed when
        // iteration starts.
        for (int i = 0, length = Scenario.scenarios.Count; i < length; i++)
        {
            var scenario = Scenario.scenarios[i];

            // Dereferences gameSettings and then ai without null checks. Every entry above sets
            // both, but a new entry missing either would throw here for every caller.
            if (scenario.gameSettings.ai.character == character)
            {
                characterScenarios.Add(scenario);
            }
        }
        // A fresh list on every call, so callers can change it without affecting scenarios.
        return characterScenarios;
    }

    /// <summary>
    /// Calls Process on each trigger of this instance whose type equals the argument, in list
    /// order, and skips the rest. An entry with no triggers does nothing. The loop rereads Count on
    /// each pass, so its bound tracks the list's size at that moment.
    /// </summary>
    public void ProcessTriggers(Trigger.Type type)
    {
        for (int i = 0; i < this.triggers.Count; i++)
        {
            var trigger = this.triggers[i];
            // Exact enum equality. Every trigger defined above has type WIN, so for these entries
            // a call with any other type processes nothing.
            if (trigger.type == type)
            {
                // Indexes the list again; this names the same element at position i that the local
                // trigger was read from.
                this.triggers[i].Process();
            }
        }
    }

    /// <summary>
    /// Finds the argument in scenarios and returns the entry at the next position, which by
    /// construction is the one whose condition names the argument. The comparison uses ==, which is
    /// reference equality for this class, since it defines no operator. The loop stops one short of
    /// the end, so the last entry, DANIEL_C, yields null. A null argument or a test entry also
    /// yields null.
    /// </summary>
    public static Scenario GetNextScenario(Scenario scenario)
    {
        for(int i = 0; i < Scenario.scenarios.Count - 1; i++)
        {
            if(Scenario.scenarios[i] == scenario)
            {
                // i + 1 is always a valid index here, because i runs only up to Count - 2.
                return Scenario.scenarios[i + 1];
            }
        }
        // Reached for the last campaign entry and for any scenario not in the list. Callers must
        // treat null as meaning there is no following scenario.
        return null;
    }
    #endregion
}
