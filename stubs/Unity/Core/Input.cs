// Stand-in of UnityEngine.Input (keys): no keyboard device; keys are pressed by Player.PressKey (the console's key command).
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Minus = 45,
        Alpha1 = 49,
        Alpha2 = 50,
        Equals = 61,
        A = 97,
        D = 100,
        E = 101,
        Q = 113,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291
    }

    public partial class Input
    {
        /// <summary>Per key: the frame it goes down and the first frame it is up again.</summary>
        internal static readonly Dictionary<KeyCode, (int down, int up)> s_Presses = new Dictionary<KeyCode, (int, int)>();

        static Input()
        {
            Player.Resetting += () => s_Presses.Clear();
        }

        public static bool GetKeyDown(KeyCode key) => s_Presses.TryGetValue(key, out var p) && p.down == Time.frameCount;

        public static bool GetKey(KeyCode key) => s_Presses.TryGetValue(key, out var p) && p.down <= Time.frameCount && Time.frameCount < p.up;
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        /// <summary>Presses a key: down in the next frame, held for that much game time (at least that frame).</summary>
        public static void PressKey(KeyCode key, float seconds)
        {
            int down = Time.frameCount + 1;
            Input.s_Presses[key] = (down, down + System.Math.Max(1, (int)System.Math.Round(seconds / FrameTime)));
        }
    }
}
