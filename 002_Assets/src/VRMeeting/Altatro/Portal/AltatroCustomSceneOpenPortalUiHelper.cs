using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Altatro.CustomScene;

namespace VRMeeting.Altatro.Portal
{
    /// <summary>
    /// One state (closed or opened) of a custom scene's portal button: the author's look of it shows while that state is
    /// on; Data holds the versions of the room the portal leads to.
    /// </summary>
    public class AltatroCustomSceneOpenPortalUiHelper : AltatroCustomSceneInteractButtonUiHelper
    {
        [SerializeField] private int index;

        public List<AltatroSuperAppPortalModel> Data = new List<AltatroSuperAppPortalModel>();

        public void SetIndex(int portalIndex)
        {
            index = portalIndex;
        }

        public void SetupInteractBtn(GameObject normal, GameObject hover, GameObject pressed, Transform buttonRoot)
        {
            SetupInteractBtn(normal, hover, pressed);
            ShowButton(isActiveAndEnabled ? normalButton : null);
        }

        private void OnEnable()
        {
            if (normalButton != null)
            {
                ShowButton(normalButton);
            }
        }

        private void OnDisable()
        {
            if (normalButton != null)
            {
                ShowButton(null);
            }
        }
    }
}
