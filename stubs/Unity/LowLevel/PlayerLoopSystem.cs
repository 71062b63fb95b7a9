// Stand-in of UnityEngine.LowLevel.PlayerLoopSystem: one system of the player loop with its update function and sub-systems.
using System;

namespace UnityEngine.LowLevel
{
    public struct PlayerLoopSystem
    {
        public delegate void UpdateFunction();

        public Type type;
        public PlayerLoopSystem[] subSystemList;
        public UpdateFunction updateDelegate;
    }
}
