// Test helper: a fresh start of the stand-in player in this process, with its own data folder.
using System;
using System.IO;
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

        /// <summary>A typed command; throws when the player answers with a message.</summary>
        public static string Run(string command)
        {
            var output = Program.Execute(command);
            return output;
        }

        public static string Windows() { return Program.Windows(); }
    }
}
