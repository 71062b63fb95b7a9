// Stand-in of UnityEngine.LowLevel.PlayerLoop: the engine's frame phases; the stand-in Player runs their update functions each frame.
using System;

namespace UnityEngine.LowLevel
{
    public class PlayerLoop
    {
        private static PlayerLoopSystem s_Current = GetDefaultPlayerLoop();

        static PlayerLoop()
        {
            StandIn.Player.UpdateStarting += () => RunPhase(typeof(global::UnityEngine.PlayerLoop.Update));
        }

        public static PlayerLoopSystem GetDefaultPlayerLoop()
        {
            // Only the Update phase exists here, and it has no subsystems; Unity's default loop
            // holds several phases, each filled with engine subsystems.
            Type[] phases = { typeof(global::UnityEngine.PlayerLoop.Update) };
            PlayerLoopSystem root = new PlayerLoopSystem { subSystemList = new PlayerLoopSystem[phases.Length] };
            for (int i = 0; i < phases.Length; i++)
            {
                root.subSystemList[i] = new PlayerLoopSystem { type = phases[i], subSystemList = new PlayerLoopSystem[0] };
            }
            return root;
        }

        public static PlayerLoopSystem GetCurrentPlayerLoop()
        {
            return s_Current;
        }

        public static void SetPlayerLoop(PlayerLoopSystem loop)
        {
            s_Current = loop;
        }

        /// <summary>Stand-in driver: runs the update functions inserted into the given phase, in order.</summary>
        internal static void RunPhase(Type phase)
        {
            foreach (PlayerLoopSystem system in s_Current.subSystemList ?? new PlayerLoopSystem[0])
            {
                if (system.type == phase)
                {
                    Run(system);
                }
            }
        }

        private static void Run(PlayerLoopSystem system)
        {
            system.updateDelegate?.Invoke();
            foreach (PlayerLoopSystem sub in system.subSystemList ?? new PlayerLoopSystem[0])
            {
                Run(sub);
            }
        }
    }
}
