using System;
using UnityEngine;
using VRAvatar.AvatarData;

namespace VRMeeting.UsersProfile
{
    /// <summary>
    /// The avatar creator's web panel. On its own it closes itself; as the profile's child panel it hands its result to
    /// ClosePanelCallback (null: no new avatar), and the profile closes it.
    /// </summary>
    public class AvatarWebPanelController : MonoBehaviour
    {
        [SerializeField] private GameObject closeBtn;
        [SerializeField] private GameObject backBtn;

        private Action<VRAvatarData> closePanelCallback;

        public Action<VRAvatarData> ClosePanelCallback
        {
            get { return closePanelCallback; }
            set { closePanelCallback = value; }
        }

        public void SetAsChildPanel()
        {
            closeBtn.SetActive(false);
            backBtn.SetActive(true);
        }

        public void OnCloseBtnClick()
        {
            Debug.Log("[AvatarWebPanelController][OnCloseBtnClick] child panel: " + (closePanelCallback != null));
            if (closePanelCallback != null)
            {
                closePanelCallback(null);
                return;
            }
            Destroy(gameObject);
        }
    }
}
