/*
 * Runs the game against a locally started server, starting with and without Steam on one data
 * path. It checks that a Steam start fills DoomstarUser.me from Steam and saves the user under
 * steam_remote, and that won skirmishes print stored stats and an achievement. Progress and stats
 * carry over a restart, while a non-Steam start sees neither. The second test calls DoomstarUser's
 * non-public byte conversion through reflection to check a length prefix and a round trip.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Steamworks;
using Xunit;

namespace AssemblyCSharp.Tests
{
    public class SteamTests
    {
        [Fact]
        public async Task SteamBuildSignsInAndKeepsTheUserInRemoteStorage()
        {
            // The server is stopped in finally, so a failing assertion still shuts it down.
            var server = Scene.StartServer();
            try
            {
                var data = Scene.NewDataPath();
                StartOnMainMenu(data, true);
                Assert.Equal(SteamFriends.GetPersonaName(), DoomstarUser.me.name);
                Assert.Equal(SteamUser.GetSteamID(), DoomstarUser.me.steamId);
                Assert.Equal(1, DoomstarUser.me.id);
                Assert.True(File.Exists(Path.Combine(data, "steam_remote", "myDoomstarUser.dat")));
                Scene.Run("click MainMenuWindow.multiplayerBtn");
                Assert.Equal("[windows] MultiplayerMenuWindow", Scene.Windows());
                // The Steam build's multiplayer menu offers no log-out button.
                Assert.DoesNotContain("logOutBtn", Scene.Run("show"));
                Scene.Run("click MultiplayerMenuWindow.backBtn");

                var stored = WinSkirmish();
                // The optional group lets other achievements come before COMPLETE_SKIRMISH in the
                // printed list.
                Assert.Matches(@"Steam stats stored: .*achievements: (.*, )?COMPLETE_SKIRMISH", stored);
                Assert.Contains("Steam stats stored: AI_GAMES=1, AI_WINS=1;", stored);

                DoomstarUser.me.CompleteScenario(0); // a mission won
                // A restart on the same data path must read back the completed scenario 0 and id
                // 1.
                StartOnMainMenu(data, true);
                Assert.Equal(new[] { 0 }, DoomstarUser.me.completedScenarios);
                Assert.Equal(1, DoomstarUser.me.id);
                // Two games and two wins means the first run's counts were loaded and then
                // incremented.
                Assert.Contains("Steam stats stored: AI_GAMES=2, AI_WINS=2;", WinSkirmish()); // read back at the start

                // Without Steam, the same data path yields no completed scenarios and no Steam
                // output.
                StartOnMainMenu(data, false);
                Assert.Empty(DoomstarUser.me.completedScenarios);
                Assert.DoesNotContain("Steam", WinSkirmish());
            }
            finally { await server.StopAsync(); }
        }

        /// <summary>A skirmish won (Scene.EndGame); what the game printed meanwhile.</summary>
        static string WinSkirmish()
        {
            // Scene.Printed collects the game's output while the action runs and returns it.
            return Scene.Printed(() =>
            {
                Scene.Run("click MainMenuWindow.skirmishBtn");
                Scene.Run("click SkirmishMenuWindow.startGameBtn");
                Scene.Run("click GameUIManager.randomisePlacementBtn");
                Scene.Run("click GameUIManager.startGameBtn");
                Scene.EndGame(true);
                var game = SceneManager.instance.game;
                Assert.True(game.state == Game.State.FINISHED && game.IsPlayerVictory());
            });
        }

        /// <summary>A start, then frames until the splash (the sign-in's requests take real time) gives way to the main menu.</summary>
        static void StartOnMainMenu(string data, bool steam)
        {
            Scene.Start(data, steam);
            // Polls at most 20 one-unit waits and stops as soon as only the main menu shows. It
            // never fails by itself; the caller's assertions do.
            for (int i = 0; i < 20 && Scene.Windows() != "[windows] MainMenuWindow"; i++) Scene.Run("wait 1");
        }

        [Fact]
        public void RemoteStorageBytesRoundTripTheUser()
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var user = new DoomstarUser();
            // The non-ASCII name checks that the text encoding survives the byte round trip.
            user.PopulateFromJSON(new JSONWrapper("{\"id\":7,\"steamUId\":\"76561190000000042\",\"name\":\"Zoë ☆\",\"email\":\"\",\"completedScenarios\":[0,3]}"));
            var bytes = (byte[])typeof(DoomstarUser).GetMethod("ConvertToBytes", flags).Invoke(user, new object[] { user.ConvertToJSON() });
            // The first four bytes hold, as an Int32, the length of the rest of the array.
            Assert.Equal(bytes.Length - 4, BitConverter.ToInt32(bytes, 0));

            var back = new DoomstarUser();
            // PopulateFromBytes returns JSON text, which is then fed back through
            // PopulateFromJSON.
            back.PopulateFromJSON(new JSONWrapper((string)typeof(DoomstarUser).GetMethod("PopulateFromBytes", flags).Invoke(back, new object[] { bytes })));
            Assert.Equal(7, back.id);
            Assert.Equal(76561190000000042UL, back.steamId.m_SteamID);
            Assert.Equal("Zoë ☆", back.name);
            Assert.Equal(new[] { 0, 3 }, back.completedScenarios);
        }
    }
}
