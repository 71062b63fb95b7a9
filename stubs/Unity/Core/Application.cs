// Stand-in for UnityEngine.Application: the running player (platform, paths, quit, log events).
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32,
        Lumin = 33,
        Stadia = 34,
        CloudRendering = 35,
        PS5 = 44,
        LinuxServer = 45,
        WindowsServer = 46,
        OSXServer = 47,
        VisionOS = 50
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string s_DataRoot;

        /// <summary>The player runs as a Linux player; tests may set it to reach platform branches.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static string version { get; set; } = "1.0.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>A folder of its own under the temp dir (one per process; its files outlive Player.Reset, as the project's static caches do).</summary>
        public static string persistentDataPath => DataFolder("persistent");

        /// <summary>StreamingAssets: a folder of its own under the temp dir unless the start or a test sets another (stand-in setter).</summary>
        public static string streamingAssetsPath
        {
            get
            {
                if (s_StreamingAssetsPath != null) return s_StreamingAssetsPath;
                return DataFolder("StreamingAssets");
            }
            set => s_StreamingAssetsPath = value;
        }

        private static string s_StreamingAssetsPath;

        private static string DataFolder(string name)
        {
            if (s_DataRoot == null) s_DataRoot = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
            string path = Path.Combine(s_DataRoot, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>True once Quit went through (wantsToQuit handlers all agreed).</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Stand-in: the system browser is not here; the URL is logged.</summary>
        public static void OpenURL(string url) => Debug.Log("[Application][OpenURL] " + url);

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
            {
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                {
                    if (!handler()) return;
                }
            }
            Player.SendApplicationQuit();
            quitting?.Invoke();
            HasQuit = true;
        }

        internal static void RaiseLog(string message, LogType type)
        {
            logMessageReceived?.Invoke(message, "", type);
            logMessageReceivedThreaded?.Invoke(message, "", type);
        }

        /// <summary>Player.Reset: values back to their start (event handlers stay: their owners leave through OnDestroy).</summary>
        internal static void ResetState()
        {
            HasQuit = false;
            platform = RuntimePlatform.LinuxPlayer;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
            s_StreamingAssetsPath = null;
        }
    }
}
