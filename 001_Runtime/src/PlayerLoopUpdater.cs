/*
 * At startup, hooks two shared instances into Unity's player loop. A FrameTimeChecker and a
 * MainThreadFunctionCallbacks instance each get an update delegate appended to the Update phase,
 * so both run once per frame. MainThreadFunctionCallbacks.Update is also called once more when the
 * application asks to quit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.LowLevel;
using UnityEngine.PlayerLoop;

namespace Valsafen
{
    public static class PlayerLoopUpdater
    {
        public static IFrameTimeChecker FrameTimeChecker { get; private set; }
        public static MainThreadFunctionCallbacks MainThreadFunctionCallbacks { get; private set; }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterAssembliesLoaded)]
        private static void Initialize()
        {
            // The null checks stop a repeat call from appending a second delegate while the static
            // property is still set.
            if (FrameTimeChecker == null)
            {
                FrameTimeChecker = new FrameTimeChecker(new UnityFrameProvider());
                AddCallback(FrameTimeChecker.GetType(), () => { FrameTimeChecker?.Update(); });
            }

            if (MainThreadFunctionCallbacks == null)
            {
                MainThreadFunctionCallbacks = new MainThreadFunctionCallbacks();
                AddCallback(MainThreadFunctionCallbacks.GetType(), () => { MainThreadFunctionCallbacks?.Update(); });
                // Returning true lets the quit go ahead after MainThreadFunctionCallbacks.Update
                // has run.
                Application.wantsToQuit += () =>
                {
                    MainThreadFunctionCallbacks?.Update();
                    return true;
                };
            }
        }

        private static void AddCallback(Type type, PlayerLoopSystem.UpdateFunction updateFunction)
        {
            AddCallback(new PlayerLoopSystem
            {
                type = type,
                updateDelegate = updateFunction
            }, typeof(Update));
        }

        private static void AddCallback(PlayerLoopSystem playerLoopSystem, Type playerLoopSystemType)
        {
            // Copies the current loop, appends the new system to the end of the first top-level
            // phase whose type matches, and writes the loop back. When no phase matches, the loop
            // is set back unchanged.
            PlayerLoopSystem playerLoop = PlayerLoop.GetCurrentPlayerLoop();

            for (int i = 0; i < playerLoop.subSystemList.Length; i++)
            {
                if (playerLoop.subSystemList[i].type == playerLoopSystemType)
                {
                    List<PlayerLoopSystem>
                        playerLoopSystems =
                            new List<PlayerLoopSystem>(playerLoop.subSystemList[i].subSystemList) {playerLoopSystem};
                    playerLoop.subSystemList[i].subSystemList = playerLoopSystems.ToArray();
                    break;
                }
            }

            PlayerLoop.SetPlayerLoop(playerLoop);
        }
    }
}
