// Stand-in for the pointer and keyboard: the click and type commands of the console (not Unity API).
using System.IO;

namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        private static partial bool InputCommand(string verb, string rest, TextWriter writer)
        {
            return false;
        }
    }
}
