/*
 * Carries a scene object, a package name string and three button state objects, all fixed at
 * construction.
 */
using UnityEngine;

namespace GarveRex.Events
{
    public class AddDeepLinkButton
    {
        public readonly GameObject theGameobject;
        public readonly string packageName;
        public readonly GameObject normalButton;
        public readonly GameObject hoverButton;
        public readonly GameObject pressedButton;


        /// <summary>
        /// Arguments are stored unchecked, so any of them may be null and the three button objects
        /// may even be the same instance.
        /// </summary>
        public AddDeepLinkButton(GameObject go, string sPackageName, GameObject normalBtn, GameObject hoverBtn, GameObject pressedBtn)
        {

            theGameobject = go;
            packageName = sPackageName;
            normalButton = normalBtn;
            hoverButton = hoverBtn;
            pressedButton = pressedBtn;
        }
    }
}
