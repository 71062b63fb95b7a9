/*
 * Carries a scene object, a URL string and three button state objects, all set once with no
 * validation.
 */
using UnityEngine;

namespace GarveRex.Events
{
    public class AddUrlLinkButton
    {
        public readonly GameObject theGameobject;
        public readonly string url;
        public readonly GameObject normalButton;
        public readonly GameObject hoverButton;
        public readonly GameObject pressedButton;


        /// <summary>
        /// The URL string is kept exactly as passed; nothing here checks its format or that it is
        /// non-empty.
        /// </summary>
        public AddUrlLinkButton(GameObject go, string sUrl, GameObject normalBtn, GameObject hoverBtn, GameObject pressedBtn)
        {

            theGameobject = go;
            url = sUrl;
            normalButton = normalBtn;
            hoverButton = hoverBtn;
            pressedButton = pressedBtn;
        }
    }
}
