using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The debug GUI: a button for each registered menu; the menu opened by its button draws its own GUI after them.
    /// </summary>
    public class DebugGUIMenuManager : MonoBehaviour
    {
        private static readonly Dictionary<string, Action> guiMenuFuncs = new Dictionary<string, Action>();

        private string openedMenu;

        public static void RegisterGUIMenuFunc(string menuName, Action guiFunc)
        {
            guiMenuFuncs[menuName] = guiFunc;
        }

        public static void UnregisterGUIMenuFunc(string menuName)
        {
            guiMenuFuncs.Remove(menuName);
        }

        private void OnGUI()
        {
            foreach (string menuName in guiMenuFuncs.Keys.ToArray())
            {
                if (GUILayout.Button(menuName))
                {
                    openedMenu = openedMenu == menuName ? null : menuName;
                }
            }
            Action guiFunc;
            if (openedMenu != null && guiMenuFuncs.TryGetValue(openedMenu, out guiFunc))
            {
                guiFunc();
            }
        }
    }
}
