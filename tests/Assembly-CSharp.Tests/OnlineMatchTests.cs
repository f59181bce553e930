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

            public void Register(string name)
            {
                Run("wait 5");
                Run("click MainMenuWindow.multiplayerBtn");
                Run("type MultiplayerRegisterWindow.usernameIpt " + name);
                Run("type MultiplayerRegisterWindow.emailIpt " + name + "@example.com");
                Run("type MultiplayerRegisterWindow.passwordIpt secret");
                Assert.Contains("[windows] MultiplayerMenuWindow", Run("click MultiplayerRegisterWindow.registerBtn"));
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
                    alice.Register("alice");
                    alice.Run("click MultiplayerMenuWindow.findGameBtn"); // no open match: a new one
                    alice.Run("click GameUIManager.randomisePlacementBtn");
                    alice.Run("click GameUIManager.startGameBtn");
                    Assert.Contains("turnInfoTitleLbl: Waiting for opponent", alice.Run("show"));

                    bob.Register("bob");
                    bob.Run("click MultiplayerMenuWindow.findGameBtn"); // joins alice's
                    Assert.Contains("GameUIPlayerPanel#1.nameLbl: alice", bob.Run("show"));
                    bob.Run("click GameUIManager.randomisePlacementBtn");
                    bob.Run("click GameUIManager.startGameBtn");
                    Assert.Contains("turnInfoTitleLbl: Your turn", bob.Run("show"));
                }
            }
            finally { await server.StopAsync(); }
        }
    }
}
