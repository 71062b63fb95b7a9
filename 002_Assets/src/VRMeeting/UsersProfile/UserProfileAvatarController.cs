using UnityEngine;
using VRAvatar.AvatarData;

namespace VRMeeting.UsersProfile
{
    /// <summary>
    /// The avatar preview of the profile panel: shows the user's avatar (the default one until they make one) and zooms
    /// it in to the face or out to the whole body.
    /// </summary>
    public class UserProfileAvatarController : MonoBehaviour
    {
        [SerializeField] private Transform avatarRoot;
        [SerializeField] private GameObject defaultAvatarObj;
        [SerializeField] private GameObject zoomInBtn;
        [SerializeField] private GameObject zoomOutBtn;
        [SerializeField] private float zoomInScale = 2f;

        private VRAvatarData avatarData;

        public void GenerateAvatar(VRAvatarData data)
        {
            Debug.Log("[UserProfileAvatarController][GenerateAvatar] default avatar: " + (data == null));
            avatarData = data;
            defaultAvatarObj.SetActive(avatarData == null);
            SetZoomIn(false);
        }

        public void SetZoomIn(bool isZoomIn)
        {
            avatarRoot.localScale = Vector3.one * (isZoomIn ? zoomInScale : 1f);
            zoomInBtn.SetActive(!isZoomIn);
            zoomOutBtn.SetActive(isZoomIn);
        }
    }
}
