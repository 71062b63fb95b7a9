/*
 * Finds a color group by name and paints the material of every target renderer with that group's
 * color. An unknown name is logged and changes nothing.
 */
using System;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>Switches the color of a set of renderers (button backgrounds) between named color groups.</summary>
    public class NORVATECUiStyleChanger : MonoBehaviour
    {
        [SerializeField]
        private ColorGroup[] colorGroups;
        [SerializeField]
        private Renderer[] targets;

        public void SwitchColorGroup(string inGroupName)
        {
            // Array.Find returns the first group whose name matches, so any later group with the
            // same name is never used.
            ColorGroup tempGroup = Array.Find(colorGroups, g => g.name == inGroupName);
            if (null == tempGroup)
            {
                Debug.LogError("[NORVATECUiStyleChanger][SwitchColorGroup] No color group : " + inGroupName);
                return;
            }
            foreach (Renderer tempTarget in targets)
            {
                // Renderer.material gives each renderer its own material instance, so renderers
                // outside targets that share the material keep their color.
                tempTarget.material.color = tempGroup.color;
            }
        }

        [Serializable]
        public class ColorGroup
        {
            public string name;
            public Color color;
        }
    }
}
