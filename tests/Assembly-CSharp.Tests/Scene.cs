// Test helper: a fresh start of the stand-in player in this process, with its own data folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using PlayerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AssemblyCSharp.Tests
{
    static class Scene
    {
        /// <summary>Starts the player's scene, as `dotnet run --project stubs/Player` does (`-- --steam`: the Steam build).</summary>
        public static void Start(string dataPath = null, bool steam = false)
        {
            Engine.Reset();
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath ?? NewDataPath());
            PlayerPrefs.Reload();
            Program.StartScene(steam);
        }

        public static string NewDataPath()
        {
            var dir = Path.Combine(Path.GetTempPath(), "hidden-fleets-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A typed command; what the player answers (show's list, or a message when the command is refused).</summary>
        public static string Run(string command)
        {
            return Program.Execute(command);
        }

        /// <summary>What the game prints to standard output (OpenURL, Analytics, Screen, Steam) while it runs.</summary>
        public static string Printed(Action run)
        {
            var saved = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { run(); }
            finally { Console.SetOut(saved); }
            return output.ToString();
        }

        /// <summary>The stand-in server in this process, with ServerManager pointed at it (it reads its address once per process).</summary>
        public static WebApplication StartServer()
        {
            var server = GameServer.Program.Start("http://127.0.0.1:0");
            typeof(ServerManager).GetField("baseURL", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, server.Urls.First() + "/api/");
            return server;
        }

        public static string Windows() { return Program.Windows(); }

        /// <summary>Ends the game in progress: the loser's command ship is lost (the game's API), then one move of ours
        /// (not a fighter's) through the board ends the turn; what `show` answers after.</summary>
        public static string EndGame(bool won)
        {
            var game = SceneManager.instance.game;
            game.board.GetBoardEntitiesByPlayer(won ? Player.me.GetOpponent() : Player.me).Find(e => e.IsCommandShip()).Destroy();
            var mover = game.GetValidBoardEntitiesToAct(Player.me).Select(a => a.boardEntity).First(e => !e.IsFighter() && e.GetPossibleActionMoves().Count > 0);
            var target = mover.GetPossibleActionMoves()[0].endPosition;
            Run("tile " + mover.position.x + " " + mover.position.y);
            Run("tile " + target.x + " " + target.y);
            Run("click GameUIManager.doneBtn");
            return Run("show");
        }
    }
}
