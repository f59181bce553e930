/*
 * Plays full-mode skirmishes through the menus: placing ships by slot and tile, randomising,
 * making a first move, waiting for the AI's answer, then quitting and reusing the last deployment.
 * A second test opens the ship info, fleet and pause windows and checks the enemy reveal after a
 * won game. MyShip returns my first ship of a type on the current board.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace AssemblyCSharp.Tests
{
    public class SkirmishTests
    {
        static BoardEntity MyShip(BoardEntity.Type type)
        {
            return Game.instance.board.GetBoardEntitiesByPlayer(Player.me).First(e => e.type == type);
        }

        [Fact]
        public void SkirmishPlacementMoveAndTheAIsAnswer()
        {
            Scene.Start();
            // Random here is UnityEngine.Random; fixing its seed makes randomised placement and
            // the AI's choices repeat from run to run.
            Random.InitState(3);
            Scene.Run("wait 5");
            Scene.Run("click MainMenuWindow.skirmishBtn");
            Scene.Run("toggle SkirmishMenuWindow.fullTgl on");
            Scene.Run("click SkirmishMenuWindow.startGameBtn");
            var game = SceneManager.instance.game;
            Assert.Equal(Game.Mode.FULL, game.settings.mode);
            Assert.Contains("slots: 1 MI x3 2 NE x1 3 CS x1 4 LF x10", Scene.Run("show"));

            var commandShip = MyShip(BoardEntity.Type.COMMAND_SHIP);
            Scene.Run("slot 3");
            // (6,3) is outside my zone, so the command ship stays unplaced.
            Scene.Run("tile 6 3");
            Assert.Null(commandShip.position);
            Scene.Run("tile 6 7");
            Assert.Equal("(6,7)", commandShip.position.ToString());
            Assert.Contains("3 empty", Scene.Run("show"));
            // Clicking a placed ship's tile again takes it off the board.
            Scene.Run("tile 6 7");
            Assert.Null(commandShip.position);
            Scene.Run("tile 5 7");
            Assert.Equal("(5,7)", commandShip.position.ToString());

            Scene.Run("click GameUIManager.randomisePlacementBtn");
            // Randomise leaves already placed ships where they are.
            Assert.Equal("(5,7)", commandShip.position.ToString());
            Scene.Run("click GameUIManager.startGameBtn");
            Scene.Run("wait 3");
            Assert.Equal(Game.State.IN_PROGRESS, game.state);
            // All of the AI's ships are placed in rows 0 to 2.
            Assert.All(game.board.p2BoardEntities, e => Assert.InRange(e.position.y, 0, 2));
            var shown = Scene.Run("show");
            Assert.Contains("Your turn", shown);
            Assert.Contains("ChatBox.mainLbl: Let us see what the academy taught you.", shown);
            // Counts the ?? marks: 29 for hidden ships on the board, plus one in the legend.
            Assert.Equal(29 + 1, System.Text.RegularExpressions.Regex.Matches(shown, @"\?\?").Count); // the legend has one

            // A non-fighter with at least one move, so one tile choice and done make the whole
            // turn.
            var ship = game.board.GetBoardEntitiesByPlayer(Player.me).First(e => !e.IsFighter() && e.GetPossibleActionMoves().Count > 0);
            Scene.Run("tile " + ship.position.x + " " + ship.position.y);
            var target = ship.GetPossibleActionMoves()[0].endPosition;
            Assert.Equal(BoardTileRender.PathState.Valid, GameRender.instance.GetBoardTileRenderByPosition(target).pathState);
            Scene.Run("tile " + target.x + " " + target.y);
            Scene.Run("click GameUIManager.doneBtn");
            // Waits up to 20 one-second steps, until it is my turn again with two turns in the
            // history.
            for (int i = 0; i < 20 && !(game.IsMyTurn() && game.turnHistory.Count == 2); i++) Scene.Run("wait 1");

            Assert.True(target == ship.position);
            Assert.Equal(1, game.turnHistory[1].playerId);
            Assert.NotEmpty(game.turnHistory[1].actions);

            // The next skirmish menu opens on the last mode, and the last deployment can be used again.
            Scene.Run("click GameUIManager.menuBtn");
            Scene.Run("click GamePausedWindow.quitGameBtn");
            Assert.Contains("SkirmishMenuWindow.fullTgl [on]", Scene.Run("show"));
            // The menu reopened in full mode, so starting again reuses that mode.
            Scene.Run("click SkirmishMenuWindow.startGameBtn");
            Scene.Run("click GameUIManager.useLastSelectionBtn");
            Assert.Equal("(5,7)", MyShip(BoardEntity.Type.COMMAND_SHIP).position.ToString());
            // Reusing the last selection places every ship, with the command ship at (5,7) again.
            Assert.Empty(Game.instance.board.GetUnplacedSelectionEntities(Player.me));
        }

        [Fact]
        public void InGameWindowsListEachFleetShowAShipPauseAndRevealTheEnemyAtTheEnd()
        {
            Scene.Start();
            Scene.Run("wait 5");
            Scene.Run("click MainMenuWindow.skirmishBtn");
            Scene.Run("click SkirmishMenuWindow.startGameBtn");
            // Slot 7 is the battle cruiser, shown with strength 5.
            Scene.Run("slot 7");
            Scene.Run("click GameUIManager.selectionShipInfoBtn");
            var shown = Scene.Run("show");
            Assert.Contains("BoardEntityInfoWindow.titleLbl: Battle Cruiser", shown);
            Assert.Contains("BoardEntityInfoWindow.strengthLbl: STRENGTH: 5", shown);
            Scene.Run("click BoardEntityInfoWindow.closeBtn");
            Scene.Run("click GameUIManager.randomisePlacementBtn");
            Scene.Run("click GameUIManager.startGameBtn");

            // Each fleet twice: the second time, its window takes the pooled panels that the other fleet's window used.
            foreach (var fleet in new[] { 2, 1, 2, 1 })
            {
                Scene.Run("click GameUIPlayerPanel#" + fleet + ".shipsBtn");
                shown = Scene.Run("show");
                Assert.Contains(fleet == 1 ? "headerLbl: YOUR FLEET" : "headerLbl: THE ADMIRAL'S FLEET", shown);
                Assert.Contains("GamePlayerShipsWindow.hiddenNumberLbl: 19", shown);
                Assert.Contains("GamePlayerShipsPanel#1.p" + fleet + "QuantityLbl: x1\n", shown);
                // Only the chosen fleet's quantity labels are present.
                Assert.DoesNotContain("p" + (3 - fleet) + "QuantityLbl", shown);
                Scene.Run("click GamePlayerShipsWindow.closeBtn");
            }

            Scene.Run("click GameUIManager.menuBtn");
            Assert.Equal("[windows] GamePausedWindow", Scene.Windows());
            Scene.Run("click GamePausedWindow.closeBtn");
            // Closing the pause window leaves no windows open.
            Assert.Equal("[windows] ", Scene.Windows());

            shown = Scene.EndGame(true);
            // Before the reveal, hidden enemy ships add ?? marks beyond the legend's one.
            Assert.NotEqual(1, shown.Split("??").Length - 1);
            Scene.Run("click GameUIManager.revealEnemyFleetBtn");
            shown = Scene.Run("show");
            // After the reveal, only the legend's mark is left, and the button has switched to
            // unreveal.
            Assert.Equal(1, shown.Split("??").Length - 1); // the legend's
            Assert.Contains("GameUIManager.unrevealEnemyFleetBtn", shown);
        }
    }
}
