// Stand-in of the Unity player loop: the driver that runs frames and reads typed commands (not Unity API).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        /// <summary>Folders that Resources.Load reads.</summary>
        public static readonly List<string> ResourceRoots = new List<string>();

        /// <summary>The input-device stand-in: typed commands, one a line, until quit or end of input.</summary>
        public static void Console(TextReader reader, TextWriter writer)
        {
            string line;
            while ((line = reader.ReadLine()) != null && line.Trim() != "quit")
            {
            }
        }
    }
}
