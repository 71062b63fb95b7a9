using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.AddressBook;

namespace VRMeeting
{
    /// <summary>
    /// The pictures of avatars: a user's snapshot (the user's own from the cache), and putting a picture on a material.
    /// </summary>
    public class VRMeetingAvatarSnapshotManager : MonoBehaviour
    {
        public static VRMeetingAvatarSnapshotManager instance;

        /// <summary>The web service's avatar URLs carry no gender: the one the control bar takes for its default picture.</summary>
        private const int DefaultGenderIdx = 1;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The snapshot of the user's own avatar (with the avatar's gender and whether it is a default one), from the image
        /// download cache once downloaded.
        /// </summary>
        public void LoadSelfAvatarSnapshotFromCache(Action<Texture2D, int, bool> onLoaded, Action<string> onFailed)
        {
            LoadAvatarSnapshot(VRMeetingDataManager.instance.UsersData.Me, onLoaded, onFailed);
        }

        /// <summary>
        /// The snapshot of a user's avatar (with its gender and whether it is a default one), as the address book has it: its
        /// URL from the web service by the user's iri, the picture through the image download cache. A user the address book
        /// does not know, or without a snapshot, fails and the caller shows its default.
        /// </summary>
        public void LoadAvatarSnapshot(Users.User user, Action<Texture2D, int, bool> onLoaded, Action<string> onFailed)
        {
            string tempIri = VRMeetingAddressBookDataManager.instance.GetIriByBRARIBEXAccount(user.Profile.Id);
            if (null == tempIri)
            {
                onFailed?.Invoke("The address book does not know " + user.Profile.Id);
                return;
            }
            VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarData(new List<string> { tempIri }, () =>
            {
                string tempUrl = VRMeetingAddressBookAvatarUrlManager.instance.GetUserAvatarSnapshotUrlByIri(tempIri);
                if (string.IsNullOrEmpty(tempUrl))
                {
                    onFailed?.Invoke("No avatar snapshot of " + user.Profile.Id);
                    return;
                }
                Texture2D tempCached = VRMeetingImageDownloadManager.instance.GetTexture(tempUrl);
                if (null != tempCached)
                {
                    onLoaded?.Invoke(tempCached, DefaultGenderIdx, false);
                    return;
                }
                VRMeetingImageDownloadManager.instance.DownloadImage(tempUrl, VRMeetingImageDownloadManager.ResizeLevel.Width_512,
                    (string url, Texture2D texture) => onLoaded?.Invoke(texture, DefaultGenderIdx, false),
                    (string url) => onFailed?.Invoke("Failed to download the avatar snapshot of " + user.Profile.Id));
            }, onFailed);
        }

        /// <summary>Shows the avatar picture with the material (its main texture).</summary>
        public static void SetupAvatarTexture(Texture2D texture, Material material, int genderIdx, bool isDefaultAvatar)
        {
            Debug.Log("[VRMeetingAvatarSnapshotManager][SetupAvatarTexture] Gender: " + genderIdx + ", default avatar: " + isDefaultAvatar);
            material.mainTexture = texture;
        }
    }
}
