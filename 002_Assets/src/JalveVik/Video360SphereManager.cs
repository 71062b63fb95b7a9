using UnityEngine;
using VRMeeting.NORVATEC.UI;

namespace JalveVik
{
    /// <summary>
    /// The sphere a 360 movie plays on, and its control bar (a status bar view that shows what the movie window's bar
    /// shows: publish and cast buttons, owner).
    /// </summary>
    public class Video360SphereManager : MonoBehaviour
    {
        public static Video360SphereManager Instance;

        [SerializeField]
        private NORVATECStatusBarBaseView controlView;

        public NORVATECStatusBarBaseView ControlView
        {
            get
            {
                return controlView;
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
