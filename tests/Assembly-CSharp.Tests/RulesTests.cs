/*
 * Builds small custom boards from text rows, starts a game against the AI and checks placement,
 * movement, conflict, minefield, searcher and end-of-game rules. NewGame turns the rows into
 * GameSettings and creates the game; StartGame also completes placement. Turn submits one move for
 * whichever side is to play and steps frames until the turn passes. Round pairs one of my moves
 * with an AI reply, which Answer makes by shuttling the spare ship. The helpers share game and
 * spare, so a test that calls Round or Answer must set spare first. Player id 0 is me and 1 is the
 * AI.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>
    /// The rules of a skirmish on small boards laid out square by square: UPPER codes are the
    /// player's ships (zone: the last row), lower the AI's (zone: the first row), bh a black hole.
    /// The AI answers only when a test moves for it (a development build waits for its confirm).
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Codes are looked up after ToUpper, so "bh" also finds BLACK_HOLE. Any other code throws
        /// KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<string, BoardEntity.Type> types = new Dictionary<string, BoardEntity.Type>
        {
            ["CS"] = BoardEntity.Type.COMMAND_SHIP, ["LF"] = BoardEntity.Type.LIGHT_FIGHTER, ["HF"] = BoardEntity.Type.HEAVY_FIGHTER,
            ["CA"] = BoardEntity.Type.CARRIER, ["BC"] = BoardEntity.Type.BATTLE_CRUISER, ["DR"] = BoardEntity.Type.DREADNOUGHT,
            ["NE"] = BoardEntity.Type.NEGASPHERE, ["MI"] = BoardEntity.Type.MINEFIELD, ["SE"] = BoardEntity.Type.SEARCHER,
            ["BH"] = BoardEntity.Type.BLACK_HOLE,
        };

        /// <summary>
        /// Set by NewGame and read by every helper below.
        /// </summary>
        Game game;

        void NewGame(params string[] rows)
        {
            Scene.Start();
            ResourceSingleton<DoomstarSettings>.Instance.buildType = DoomstarSettings.BuildType.Development;
            // The width is the number of space-separated cells in row 0, so every row must have
            // that many cells. Row index is y, so row 0 is the AI's side at the top.
            int width = rows[0].Split(' ').Length, length = rows.Length;
            // Each zone is one row tall. For example, four rows give player 1 minY 3 to maxY 4 and
            // player 2 minY 0 to maxY 1.
            var settings = new GameSettings
            {
                mode = Game.Mode.CUSTOM, ai = new AI(), boardWidth = width, boardLength = length,
                p1StartingBounds = new BoardRect { minX = 0, maxX = width, minY = length - 1, maxY = length },
                p2StartingBounds = new BoardRect { minX = 0, maxX = width, minY = 0, maxY = 1 },
            };
            for (int y = 0; y < length; y++)
            {
                var cells = rows[y].Split(' ');
                for (int x = 0; x < width; x++)
                {
                    if (cells[x] == ".") continue;
                    // Exactly "bh" goes to the neutral list. Otherwise an uppercase first letter
                    // means player 1 and anything else the AI, so "BH" would become a player-1
                    // black hole.
                    var entity = new BoardEntity(types[cells[x].ToUpper()], new BoardPosition(x, y));
                    (cells[x] == "bh" ? settings.neutralBoardEntities : char.IsUpper(cells[x][0]) ? settings.p1StartingEntities : settings.p2StartingEntities).Add(entity);
                }
            }
            // As in the game's fleets, the command ship comes first (id 0).
            settings.p1StartingEntities = settings.p1StartingEntities.OrderBy(e => e.type != BoardEntity.Type.COMMAND_SHIP).ToList();
            // OrderBy is a stable sort: false sorts before true, so the command ship moves to the
            // front and the other ships keep their row-by-row order.
            settings.p2StartingEntities = settings.p2StartingEntities.OrderBy(e => e.type != BoardEntity.Type.COMMAND_SHIP).ToList();
            SceneManager.instance.CreateGame(settings);
            game = SceneManager.instance.game;
        }

        void StartGame(params string[] rows)
        {
            NewGame(rows);
            // One second of engine time lets the game leave placement before the test acts.
            game.CompletePlacement();
            Engine.Run(1f);
        }

        /// <summary>
        /// Returns the first entity on the square, or null if it is empty. When two fighters share
        /// a square, only the first one is returned.
        /// </summary>
        BoardEntity At(int x, int y) { return game.board.GetBoardEntitiesByPosition(new BoardPosition(x, y)).FirstOrDefault(); }

        static string Squares(IEnumerable<TurnActionMove> moves)
        {
            // The squares are sorted as strings so the result does not depend on the order of the
            // moves. For example, "(2,0)" comes before "(3,4)".
            return string.Join(" ", moves.Select(m => m.endPosition.ToString()).OrderBy(s => s));
        }

        /// <summary>The squares shown as reachable.</summary>
        static string Reachable()
        {
            // Reads the rendered tiles, not the rules, so it shows what the selection UI marks as
            // Valid.
            return string.Join(" ", GameRender.instance.tileRenders.Cast<BoardTileRender>()
                .Where(t => t.pathState == BoardTileRender.PathState.Valid).Select(t => t.boardPosition.ToString()).OrderBy(s => s));
        }

        /// <summary>Frames until the turn passes, the game ends or the submitted action is over; true when the turn passed.</summary>
        bool TurnPasses(int playerId)
        {
            // Stops after 1200 frames, after 10 frames in a row with no turn action processing,
            // when the turn changes or when the game finishes. quiet resets to 0 on every busy
            // frame, so a running animation never counts as idle.
            for (int i = 0, quiet = 0; i < 1200 && quiet < 10 && game.currentTurnPlayerId == playerId && game.state != Game.State.FINISHED; i++)
            {
                Engine.Frame();
                quiet = game.isProcessingTurnAction ? 0 : quiet + 1;
            }
            return game.currentTurnPlayerId != playerId || game.state == Game.State.FINISHED;
        }

        /// <summary>A move of the side whose turn it is; the turn is ended if it goes on.</summary>
        void Turn(int fromX, int fromY, int toX, int toY)
        {
            // Captured before submitting, because a successful turn changes currentTurnPlayerId.
            int playerId = game.currentTurnPlayerId;
            game.ClearCurrentTurnAction(); // as a selection does: the game starts with an empty action of entity 0
            game.AddTurnActionMove(At(fromX, fromY), new TurnActionMove { endPosition = new BoardPosition(toX, toY) });
            game.SubmitTurnAction();
            // If the side still has the turn once things go idle, for example because a follow-up
            // move is offered, a second submit ends the turn as it stands.
            if (!TurnPasses(playerId))
            {
                game.SubmitTurnAction();
                TurnPasses(playerId);
            }
            // A short run lets the next turn settle before the test reads the board.
            Engine.Run(0.1f);
        }

        /// <summary>The AI's ship that answers each of my moves, stepping between rows 0 and 1.</summary>
        BoardPosition spare;

        /// <summary>My move and the AI's answer; returns my ship.</summary>
        BoardEntity Round(int fromX, int fromY, int toX, int toY)
        {
            // Taken before the move, because afterwards the square may be empty or hold an enemy.
            var ship = At(fromX, fromY);
            Turn(fromX, fromY, toX, toY);
            Answer();
            return ship;
        }

        void Answer()
        {
            // 1 - y switches between rows 0 and 1. With spare at (6,0), the first answer goes to
            // (6,1) and the next one back to (6,0).
            Turn(spare.x, spare.y, spare.x, 1 - spare.y);
            spare = new BoardPosition(spare.x, 1 - spare.y);
        }

        [Fact]
        public void PlacementOnlyOnFreeSquaresOfTheOwnZone()
        {
            NewGame(
                "cs lf . . .",
                ". . . . .",
                ". bh . . .",
                "CS LF NE . .");
            var board = game.board;
            var negasphere = At(2, 3);
            // Puts the negasphere back among the unplaced ships, so exactly one is left to place.
            board.RemoveEntityOnPlacementTile(Player.me, negasphere);
            Assert.Single(board.GetUnplacedSelectionEntities(Player.me));

            Assert.False(board.PlaceEntityOnSelectionPosition(Player.me, negasphere, new BoardPosition(3, 1), true)); // outside the zone
            Assert.False(board.PlaceEntityOnSelectionPosition(Player.me, negasphere, new BoardPosition(3, 0), true)); // the AI's zone
            Assert.False(board.PlaceEntityOnSelectionPosition(Player.me, negasphere, new BoardPosition(1, 3), true)); // taken
            Assert.False(board.PlaceEntityOnSelectionPosition(Player.me, negasphere, new BoardPosition(2, 3), true)); // next to the black hole
            // With the last argument false, the square is only checked: the call returns true, but
            // the ship is not placed.
            Assert.True(board.PlaceEntityOnSelectionPosition(Player.me, negasphere, new BoardPosition(4, 3), false));
            Assert.Null(negasphere.position);
            Assert.True(board.PlaceEntityOnSelectionPosition(Player.me, negasphere, new BoardPosition(4, 3), true));
            Assert.Equal("(4,3)", negasphere.position.ToString());
            Assert.Empty(board.GetUnplacedSelectionEntities(Player.me));
        }

        [Fact]
        public void MovesFollowOpenLinesAndFightersFlyThemToTheEnd()
        {
            StartGame(
                "cs mi . . . . lf",
                ". . . . . . .",
                ". . . . . bh .",
                ". MI . . . . .",
                "CS LF HF . . NE .");
            // My light fighter at (1,4), with my minefield at (1,3) and the hidden AI minefield at
            // (1,0).
            var lightFighter = At(1, 4);
            // Through its own minefield, up to the hidden enemy one, which it attacks.
            Assert.Equal("(1,0) (1,1) (1,2)", Squares(lightFighter.GetPossibleActionMoves()));
            // A minefield it can see it flies past, off the board's end.
            At(1, 0).Reveal();
            Assert.Equal("(1,1) (1,2)", Squares(lightFighter.GetPossibleActionMoves()));
            // Other fighters stop at their own ships, minefields included.
            Assert.Equal("(2,0) (2,1) (2,2) (2,3) (3,4) (4,4)", Squares(At(2, 4).GetPossibleActionMoves()));
            // The negasphere never ends next to a black hole; the command ship moves one square.
            Assert.Equal("(4,4) (6,4)", Squares(At(5, 4).GetPossibleActionMoves()));
            Assert.Equal("(0,3)", Squares(At(0, 4).GetPossibleActionMoves()));
            // My own minefield at (1,3) has no moves.
            Assert.Empty(At(1, 3).GetPossibleActionMoves());
        }

        [Fact]
        public void ABlackHoleMoveGoesOnFromTheLastSquareOnce()
        {
            StartGame(
                "cs lf . . .",
                ". . . . .",
                ". . bh . .",
                ". . CA . .",
                "CS . . LF .");
            var carrier = At(2, 3);
            // Selects the carrier. (2,2) is not offered, since it holds the black hole.
            Scene.Run("tile 2 3");
            Assert.Equal("(1,3) (2,4) (3,3)", Squares(carrier.GetPossibleActionMoves()));
            // Moving to (1,3) ends beside the hole. The render shows the carrier's leg and a +
            // marking a further step.
            Scene.Run("tile 1 3");
            var shown = Scene.Run("show");
            Assert.Contains("3  .  ==CA  .  .", shown);
            Assert.Contains("2  .  + bh  .  .", shown);
            // Second leg to (1,2). After it nothing is reachable, so the extra step is allowed
            // only once.
            Scene.Run("tile 1 2");
            Assert.Equal("", Reachable());
            // The game waits for the ship's animation of each leg.
            game.SubmitTurnAction();
            // At 0.7 seconds the first leg is still animating, so the carrier has not yet reached
            // (1,2).
            Engine.Run(0.7f);
            Assert.True(GameRender.instance.GetBoardEntityRenderByEntity(carrier).isAnimating);
            Assert.Same(carrier, At(1, 3));
            Assert.True(TurnPasses(0));
            Assert.Same(carrier, At(1, 2));
            // Both legs are recorded as sub-moves of the single action.
            Assert.Equal(2, game.turnHistory[0].actions[0].subMoves.Count);

            // A fighter slings along the hole's other axis, as far as the line is open.
            Turn(1, 0, 1, 1);
            var fighter = At(3, 4);
            game.AddTurnActionMove(fighter, new TurnActionMove { endPosition = new BoardPosition(3, 2) });
            // Moves are computed from (3,2), the end of the first leg, beside the hole.
            Assert.Equal("(3,0) (3,1) (3,3)", Squares(fighter.GetPossibleActionMoves(false, null, new BoardPosition(3, 2))));
        }

        [Fact]
        public void TheStrongerShipWinsAConflict()
        {
            StartGame(
                "cs . . . . . lf",
                "ca dr bc ca HF dr .",
                "BC CA BC LF . NE CS");
            // The AI's light fighter at (6,0) makes every answer.
            spare = new BoardPosition(6, 0);
            var enemyCarrier = At(0, 1);
            // My battle cruiser takes the carrier's square, and the fight leaves it visible.
            var cruiser = Round(0, 2, 0, 1);
            Assert.Same(cruiser, At(0, 1));
            Assert.False(enemyCarrier.IsAlive());
            Assert.Equal(BoardEntity.State.VISIBLE, cruiser.state);
            // My carrier loses to the dreadnought, which keeps (1,1).
            Assert.False(Round(1, 2, 1, 1).IsAlive());
            Assert.Equal(BoardEntity.Type.DREADNOUGHT, At(1, 1).type);
            // Two battle cruisers meet and neither square keeps a ship.
            Round(2, 2, 2, 1);
            Assert.Null(At(2, 1));
            Assert.Null(At(2, 2));

            // Two fighters attack together: 2 + 3 beat the carrier's 4.
            int myTurn = game.currentTurnPlayerId;
            var fighters = new[] { At(3, 2), At(4, 1) };
            game.AddTurnActionMove(fighters[0], new TurnActionMove { endPosition = new BoardPosition(3, 1) });
            game.SubmitTurnAction();
            // After one fighter moves, the turn stays mine and the game asks for another fighter's
            // move.
            Assert.False(TurnPasses(myTurn));
            Assert.Equal(Game.MovePromptType.ANOTHER_FIGHTER_MOVE, game.currentMovePromptType);
            game.AddTurnActionMove(fighters[1], new TurnActionMove { endPosition = new BoardPosition(3, 1) });
            game.SubmitTurnAction();
            Assert.False(TurnPasses(myTurn));
            // After the second fighter, both share (3,1) and the game asks which fighter retreats.
            Assert.Equal(Game.MovePromptType.CHOOSE_FIGHTER_RETREAT, game.currentMovePromptType);
            Assert.Equal(2, game.board.GetBoardEntitiesByPosition(new BoardPosition(3, 1)).Count);
            // Unlike fighters share the square: one retreats the way it came.
            Scene.Run("tile 3 1");
            Scene.Run("click GameUIManager.retreatBtn");
            Assert.True(TurnPasses(myTurn));
            Assert.Same(fighters[0], At(3, 1));
            // fighters[1] retreats to (4,1), where it came from, and becomes known; fighters[0]
            // keeps (3,1).
            Assert.Same(fighters[1], At(4, 1));
            Assert.True(fighters[1].isKnownFighter);
            // The fighter moves were submitted without Round, so the AI's answer is made here.
            Answer();

            // The negasphere wins, and dies with its target.
            var dreadnought = At(5, 1);
            // Round returns the negasphere. It dies along with the dreadnought, and the game goes
            // on.
            Assert.False(Round(5, 2, 5, 1).IsAlive() || dreadnought.IsAlive());
            Assert.Equal(Game.State.IN_PROGRESS, game.state);
        }

        [Fact]
        public void MinefieldsStopAllButLightFightersAndCarriers()
        {
            StartGame(
                "cs . . . . lf",
                ". . . . . .",
                ". . . . . .",
                ". mi mi mi mi .",
                "CS LF HF CA BC .");
            // The AI's light fighter at (5,0) answers each round.
            spare = new BoardPosition(5, 0);
            // A heavy fighter is destroyed as it enters, and shows the minefield.
            Assert.False(Round(2, 4, 2, 3).IsAlive());
            Assert.Equal(BoardEntity.State.VISIBLE, At(2, 3).state);
            // A carrier clears it and takes its square; a battle cruiser is destroyed.
            Assert.Same(Round(3, 4, 3, 3), At(3, 3));
            // The carrier is alone on the square, so the minefield is gone.
            Assert.Single(game.board.GetBoardEntitiesByPosition(new BoardPosition(3, 3)));
            Assert.False(Round(4, 4, 4, 3).IsAlive());
            // The battle cruiser dies and the minefield stays.
            Assert.Equal(BoardEntity.Type.MINEFIELD, At(4, 3).type);

            // A light fighter passes on, straight on: the game selects it and shows where.
            var lightFighter = At(1, 4);
            Scene.Run("tile 1 4");
            Scene.Run("tile 1 3");
            Scene.Run("click GameUIManager.doneBtn");
            // Entering the minefield opens a prompt to pick where the light fighter continues.
            Assert.Equal(Game.MovePromptType.LIGHT_FIGHTER_MINEFIELD_RESOLUTION, game.currentMovePromptType);
            Assert.Equal("(1,0) (1,1) (1,2)", Reachable());
            // It continues along the same column, and the minefield it passed stays in place.
            Scene.Run("tile 1 1");
            Scene.Run("click GameUIManager.doneBtn");
            Assert.Same(lightFighter, At(1, 1));
            Assert.Equal(BoardEntity.Type.MINEFIELD, At(1, 3).type);
        }

        [Fact]
        public void AnActivatedSearcherRevealsNearbyCommandShipsAndMinefieldsThenMayMove()
        {
            StartGame(
                "cs . mi . lf",
                ". dr . . .",
                ". . . . .",
                "SE . . . CS");
            // The searcher at (0,3).
            var searcher = At(0, 3);
            Scene.Run("tile 0 3");
            Assert.Equal("(0,2) (1,3)", Reachable());
            Scene.Run("click GameUIManager.activateBtn");
            // Of the codes cs, mi, dr and lf, only the command ship and the minefield appear in
            // the shown board after activation; the dreadnought and light fighter stay hidden.
            Assert.Equal(new[] { "cs", "mi" }, Scene.Run("show").Split('\n').SelectMany(l => l.Split(' ')).Where(c => c == "cs" || c == "mi" || c == "dr" || c == "lf"));
            Assert.Equal(Game.MovePromptType.MOVE_SEARCHER, game.currentMovePromptType);
            Scene.Run("tile 0 3");
            Scene.Run("tile 1 3");
            Scene.Run("click GameUIManager.doneBtn");
            Assert.Same(searcher, At(1, 3));
            // Moving after activation ends the turn, so the AI (id 1) is to play.
            Assert.Equal(1, game.currentTurnPlayerId);
        }

        [Fact]
        public void ASearcherRevealsAnEnemyBesideItBeforeTheFirstMove()
        {
            StartGame(
                "cs . lf",
                "dr . .",
                "SE . CS");
            Scene.Run("tile 0 1");
            // Reveals the dreadnought next to the searcher at (0,2).
            Scene.Run("click GameUIManager.revealBtn");
            Assert.Equal(BoardEntity.State.VISIBLE, At(0, 1).state);
            Assert.Contains("1 dr", Scene.Run("show"));
            // Revealing does not use the turn; it is still mine.
            Assert.Equal(0, game.currentTurnPlayerId);
        }

        [Fact]
        public void AnAIWithNoMoveLeftPassesTheTurn()
        {
            // The AI's command ship at (0,0) is boxed in by its own minefields at (1,0) and (0,1),
            // and minefields do not move.
            StartGame(
                "cs mi .",
                "mi . .",
                ". . .",
                ". LF CS");
            Turn(2, 3, 2, 2);
            Assert.Equal(1, game.currentTurnPlayerId);
            Scene.Run("wait 1"); // the AI has looked for a move
            // The confirm passes the turn back to me, and the game is not ended.
            Scene.Run("click GameUIManager.aiConfirmBtn");
            Assert.Equal(0, game.currentTurnPlayerId);
            Assert.Equal(Game.State.IN_PROGRESS, game.state);
        }

        [Fact]
        public void TheGameEndsWhenACommandShipOrTheLastOtherShipFalls()
        {
            StartGame(
                "cs lf .",
                ". . .",
                "HF . CS");
            // My heavy fighter flies from (0,2) to (0,0) and destroys the AI's command ship.
            Turn(0, 2, 0, 0);
            Assert.Equal(Game.State.FINISHED, game.state);
            Assert.Equal(0, game.winningPlayerId);
            Assert.Equal(Game.FinishState.COMPLETE, game.finishState);
            var shown = Scene.Run("show");
            Assert.Contains("GameUIFinishedSinglePlayerPanel.titleLbl: You defeated The Admiral!", shown);
            Assert.Contains("ChatBox.mainLbl: Well fought.", shown);
            // Before the reveal, the AI's light fighter is not shown.
            Assert.DoesNotContain(" lf", shown);
            Scene.Run("click GameUIManager.revealEnemyFleetBtn");
            Assert.Contains("0 HF lf", Scene.Run("show"));
            var settings = game.settings;
            // Try again builds a new Game from the same settings object, starting in placement.
            Scene.Run("click GameUIFinishedSinglePlayerPanel.tryAgainBtn");
            Assert.NotSame(game, SceneManager.instance.game);
            Assert.Same(settings, SceneManager.instance.game.settings);
            Assert.Equal(Game.State.PLACEMENT, SceneManager.instance.game.state);

            // A command ship with nothing else left loses.
            StartGame(
                "cs dr .",
                ". . .",
                ". LF CS");
            // My light fighter attacks the dreadnought and is destroyed, leaving only my command
            // ship.
            Turn(1, 2, 1, 0);
            Assert.Equal(1, game.winningPlayerId);
            Assert.Contains("titleLbl: The Admiral defeated you!", Scene.Run("show"));

            // Command ships that destroy each other draw.
            StartGame(
                "cs lf",
                "CS LF");
            // My command ship moves onto the AI's command ship, and both are destroyed.
            Turn(0, 1, 0, 0);
            Assert.Equal(Game.FinishState.DRAWN, game.finishState);
            Assert.Equal(-1, game.winningPlayerId);
            Assert.Contains("titleLbl: You and The Admiral destroyed each other!", Scene.Run("show"));
        }

        [Fact]
        public void FourteenRoundsWithoutACaptureLoseTheGame()
        {
            StartGame(
                "cs . lf ca",
                ". . . .",
                "CS . HF BC");
            // A round with no capture takes the count down to 13.
            Turn(0, 2, 1, 2);
            Turn(0, 0, 1, 0);
            Assert.Equal(13, game.GetPlayersTurnsLeftUntilAutoDefeat());
            // My heavy fighter captures the light fighter at (2,0), which resets the count to 14.
            Turn(2, 2, 2, 0);
            Turn(1, 0, 0, 0);
            Assert.Equal(14, game.GetPlayersTurnsLeftUntilAutoDefeat());
            for (int round = 0; round < 13; round++)
            {
                // Each round swaps my command ship between (1,2) and (0,2) and the AI's between
                // (0,0) and (1,0). Round 0 moves mine (1,2) to (0,2) and the AI's (0,0) to (1,0).
                // Thirteen rounds take the count from 14 to 1.
                Turn(1 - round % 2, 2, round % 2, 2);
                Turn(round % 2, 0, 1 - round % 2, 0);
            }
            Assert.Equal(1, game.GetPlayersTurnsLeftUntilAutoDefeat());
            Assert.Contains("You must attack a ship this turn!", Scene.Run("show"));
            // One more move without an attack times out, and the AI (id 1) wins.
            Turn(0, 2, 1, 2);
            Assert.Equal(Game.FinishState.TIMED_OUT, game.finishState);
            Assert.Equal(1, game.winningPlayerId);
            Assert.Contains("titleLbl: You lost due to not attacking!", Scene.Run("show"));
        }
    }
}
