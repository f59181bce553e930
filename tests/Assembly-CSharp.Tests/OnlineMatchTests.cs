// An online match through two players and the stand-in server: each player is its own process
// (the game's singletons are static), driven by typed commands as README.md gives them.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace AssemblyCSharp.Tests
{
    public class OnlineMatchTests
    {
        sealed class PlayerProcess : IDisposable
        {
            readonly Process process;

            public PlayerProcess(string serverUrl)
            {
                var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"")
                {
                    RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
                };
                start.Environment["UNITY_DATA_PATH"] = Scene.NewDataPath();
                start.Environment["GAME_SERVER_URL"] = serverUrl;
                start.Environment["TZ"] = "Asia/Tokyo"; // the players' time zone is not the server's
                process = Process.Start(start);
                Read();
            }

            /// <summary>A typed command; what the player prints up to its open windows.</summary>
            public string Run(string command)
            {
                process.StandardInput.WriteLine(command);
                return Read();
            }

            string Read()
            {
                var text = new StringBuilder();
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    text.AppendLine(line);
                    if (line.StartsWith("[windows]")) break;
                }
                return text.ToString();
            }

            public void RegisterAndLogIn(string name, string submit = "click MultiplayerRegisterWindow.registerBtn")
            {
                Run("wait 5");
                Run("click MainMenuWindow.multiplayerBtn");
                Run("type MultiplayerRegisterWindow.usernameIpt " + name);
                Run("type MultiplayerRegisterWindow.emailIpt " + name + "@example.com");
                Run("type MultiplayerRegisterWindow.passwordIpt secret");
                Assert.Contains("[windows] MultiplayerMenuWindow", Run(submit));
                // Logged in again, the client polls as often as the server asks (every 5 s).
                Run("click MultiplayerMenuWindow.logOutBtn");
                Run("click MainMenuWindow.multiplayerBtn");
                Run("click MultiplayerRegisterWindow.loginBtn");
                Run("type MultiplayerLoginWindow.usernameIpt " + name);
                Run("type MultiplayerLoginWindow.passwordIpt secret");
                Assert.Contains("[windows] MultiplayerMenuWindow", Run("click MultiplayerLoginWindow.loginBtn"));
            }

            public void Dispose()
            {
                if (!process.HasExited)
                {
                    process.StandardInput.WriteLine("quit");
                    if (!process.WaitForExit(10000)) process.Kill();
                }
                process.Dispose();
            }
        }

        /// <summary>A fighter's move, then done twice: the second ends the turn (no other fighter moves).</summary>
        static void Move(PlayerProcess player, string from, string to)
        {
            player.Run("tile " + from);
            player.Run("tile " + to);
            player.Run("click GameUIManager.doneBtn");
            player.Run("click GameUIManager.doneBtn");
        }

        /// <summary>What `show` draws on square x,y of the board.</summary>
        static string Square(string shown, int x, int y)
        {
            var row = shown.Split('\n').First(l => l.StartsWith(y.ToString().PadLeft(3) + "  "));
            return row.Substring(4 + 3 * x, 2).Trim();
        }

        [Fact]
        public async System.Threading.Tasks.Task TwoPlayersMatchThroughTheServer()
        {
            var server = GameServer.Program.Start("http://127.0.0.1:0");
            try
            {
                string url = server.Urls.First() + "/api/";
                using (var alice = new PlayerProcess(url))
                using (var bob = new PlayerProcess(url))
                {
                    alice.RegisterAndLogIn("alice");
                    alice.Run("click MultiplayerMenuWindow.findGameBtn"); // no open match: a new one
                    alice.Run("slot 4");
                    alice.Run("tile 6 6"); // a light fighter, the rest at random
                    alice.Run("click GameUIManager.randomisePlacementBtn");
                    alice.Run("click GameUIManager.startGameBtn");
                    Assert.Contains("turnInfoTitleLbl: Waiting for opponent", alice.Run("show"));
                    alice.Run("wait 6"); // her poll lists the new match

                    bob.RegisterAndLogIn("bob", "key Return");
                    // Joins alice's: her match data, which the player prints, holds no password of hers.
                    Assert.DoesNotContain("\"password\"", bob.Run("click MultiplayerMenuWindow.findGameBtn"));
                    Assert.Contains("GameUIPlayerPanel#1.nameLbl: alice", bob.Run("show"));
                    bob.Run("slot 4");
                    bob.Run("tile 3 2");
                    bob.Run("click GameUIManager.randomisePlacementBtn");
                    bob.Run("click GameUIManager.startGameBtn");
                    Assert.Contains("turnInfoTitleLbl: Your turn", bob.Run("show"));
                    Move(bob, "3 2", "3 4");
                    bob.Run("wait 6"); // his poll sees the turn go to alice

                    // Alice, waiting in the match, polls: the match reloads and bob's move replays.
                    Assert.Contains("--seq:MOVE", alice.Run("wait 6"));
                    var shown = alice.Run("show");
                    Assert.Contains("turnInfoTitleLbl: Your turn", shown);
                    Assert.Equal("??", Square(shown, 3, 4));
                    Move(alice, "6 6", "6 4");

                    Assert.Contains("--seq:MOVE", bob.Run("wait 6"));
                    shown = bob.Run("show");
                    Assert.Contains("turnInfoTitleLbl: Your turn", shown);
                    Assert.Equal("??", Square(shown, 6, 4));
                    Assert.Equal("LF", Square(shown, 3, 4));

                    // His games list: alice's move was moments ago.
                    bob.Run("click GameUIManager.menuBtn");
                    bob.Run("click GamePausedWindow.myGamesBtn");
                    Assert.Matches(@"lastTurnLbl: \d+ (second|minute)s? ago", bob.Run("show"));
                }
            }
            finally { await server.StopAsync(); }
        }
    }
}
