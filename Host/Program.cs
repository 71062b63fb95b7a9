// The program's start: plays Unity's part (resource roots, the scene's root objects, the input device) and no more.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace Host
{
    public static partial class Program
    {
        /// <summary>Base URL of the backend stand-in that every client setting points at (environment BACKEND_URL).</summary>
        public static string BackendUrl = Environment.GetEnvironmentVariable("BACKEND_URL") ?? "http://127.0.0.1:5080";

        public static void Main(string[] args)
        {
            BuildScene();
            Player.Console(Console.In, Console.Out);
            // The player's process ends with it, whatever threads its libraries started (the caption SDK's audio thread).
            Environment.Exit(0);
        }

        /// <summary>Creates the app's root objects as a scene would hold them; the tests call it too.</summary>
        public static void BuildScene()
        {
            string root = RepositoryRoot();
            foreach (string part in new[] { "001_Runtime", "002_Assets", "003_bin", "004_UnitySDK" })
            {
                Player.ResourceRoots.Add(Path.Combine(root, part, "Resources"));
            }
            JoinRuntime();
            JoinSpeech();
            JoinFriendGraph();
            JoinAssets();
        }

        /// <summary>The checkout's root folder: the nearest folder above the program that holds Program.sln.</summary>
        public static string RepositoryRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Program.sln")))
            {
                dir = dir.Parent;
            }
            return dir?.FullName ?? Directory.GetCurrentDirectory();
        }

        static partial void JoinRuntime();

        static partial void JoinSpeech();

        static partial void JoinFriendGraph();

        static partial void JoinAssets();
    }
}
