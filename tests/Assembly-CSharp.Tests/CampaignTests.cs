/*
 * Plays the first campaign mission through the UI. It checks that the second mission's button is
 * locked, that a loss offers a retry and saves nothing, and that a win is saved. After a restart
 * on the same data path, the first mission shows as done and the next one as unlocked.
 * StartMission holds the steps shared by both attempts, from the mission list to the start of
 * battle, and checks the brief and the board on the way.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace AssemblyCSharp.Tests
{
    public class CampaignTests
    {
        static void StartMission()
        {
            Scene.Run("click SinglePlayerMenuWindow.startGameBtn");
            Assert.Contains("ScenarioBriefWindow.titleLbl: First Contact", Scene.Run("show"));
            Scene.Run("click ScenarioBriefWindow.startGameBtn");
            var settings = SceneManager.instance.game.settings;
            // The first mission is ADMIRAL_A on a 6 by 5 board.
            Assert.Equal(new[] { 6, 5, ScenarioIDs.ADMIRAL_A }, new[] { settings.boardWidth, settings.boardLength, settings.scenarioId });
            // Ships are placed at random before the game can be started.
            Scene.Run("click GameUIManager.randomisePlacementBtn");
            Scene.Run("click GameUIManager.startGameBtn");
        }

        [Fact]
        public void LostMissionRetriesAndWonMissionIsSavedAndUnlocksTheNext()
        {
            // The same fresh data path is passed to the second Scene.Start, which is what carries
            // the saved progress across the restart.
            var data = Scene.NewDataPath();
            Scene.Start(data);
            Scene.Run("wait 5");
            Scene.Run("click MainMenuWindow.singlePlayerBtn");
            var shown = Scene.Run("show");
            Assert.Contains("ScenarioButton#1.mainBtn", shown);
            Assert.Contains("scenarioBoardSizeLbl: 6x5", shown);
            Assert.Contains("scenarioShipCountLbl: 4", shown);
            // Clicking a locked scenario does nothing, and the reply says the button is not
            // active.
            Assert.Contains("ScenarioButton#2.mainBtn is not active", Scene.Run("click ScenarioButton#2.mainBtn"));
            StartMission();

            Assert.Contains("The Admiral defeated you!", Scene.EndGame(false));
            Assert.Empty(DoomstarUser.me.completedScenarios);
            Scene.Run("click GameUIFinishedScenarioPanel.tryAgainBtn");
            // Try again sends the same game back to placement, so the ships must be placed again
            // before the restart.
            Assert.Equal(Game.State.PLACEMENT, SceneManager.instance.game.state);
            Scene.Run("click GameUIManager.randomisePlacementBtn");
            Scene.Run("click GameUIManager.startGameBtn");

            Assert.Contains("You defeated The Admiral!", Scene.EndGame(true));
            Scene.Run("click GameUIFinishedScenarioPanel.nextScenarioBtn");
            // Next scenario closes the game and leaves only the single-player menu open.
            Assert.Equal("[windows] SinglePlayerMenuWindow", Scene.Windows());

            Scene.Start(data);
            Scene.Run("wait 5");
            Scene.Run("click MainMenuWindow.singlePlayerBtn");
            shown = Scene.Run("show");
            // After the reload the menu shows the second mission and its title.
            Assert.Contains("ScenarioButton#2.mainBtn", shown);
            Assert.Contains("scenarioTitleLbl: Fighter Screen", shown);
            Scene.Run("click ScenarioButton#1.mainBtn");
            Assert.Contains("scenarioTitleLbl: First Contact", Scene.Run("show"));
            var buttons = Object.FindObjectOfType<SinglePlayerMenuWindow>().scenarioButtons;
            Assert.Equal(new[] { true, false, false }, buttons.Take(3).Select(b => b.doneIcn.activeSelf));
            // Skip(1) leaves exactly three buttons: the second is unlocked, while the third and
            // fourth stay locked.
            Assert.Equal(new[] { false, true, true }, buttons.Skip(1).Select(b => b.lockedIcn.activeSelf));
        }
    }
}
