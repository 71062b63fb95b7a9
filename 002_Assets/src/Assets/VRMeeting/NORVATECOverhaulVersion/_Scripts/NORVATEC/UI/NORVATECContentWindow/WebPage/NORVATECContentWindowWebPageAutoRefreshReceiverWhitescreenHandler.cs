/*
 * Every five seconds, on a client viewing someone else's published web page, checks whether the
 * received stream's renderer has lost its texture, and if so asks the page controller to refresh
 * its receiver. The timer starts in Start and is tied to this component by AddTo, so it stops when
 * the component is destroyed. Each tick first passes IsValid, which requires all three references,
 * a published window with data, an owner other than the local user, and a ready receiver.
 */
using CommonComponent;
using Contents;
using System;
using System.Net.Http;
using UniRx;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI.ContentWindow
{
    public class NORVATECContentWindowWebPageAutoRefreshReceiverWhitescreenHandler : MonoBehaviour
    {
        [Header("AutoRefreshReceiverInput")]
        [SerializeField]
        private Renderer renderer;
        [SerializeField]
        private SyncImage.AgoraDecodeReceiver receiver;
        /// <summary>
        /// With Observable.Interval, the first check runs one interval after Start, not
        /// immediately.
        /// </summary>
        private const int refreshSeconds = 5;

        [Header("AutoRefreshReceiverInputOutput")]
        [SerializeField]
        private NORVATECContentWindowWebPageMenuController webpage;

        private void Start()
        {
            StartAutoRefresh();
        }

        private void StartAutoRefresh()
        {
            Observable
                .Interval(TimeSpan.FromSeconds(refreshSeconds))
                .Subscribe(_ => Refresh())
                .AddTo(this);
        }

        private void Refresh()
        {
            if (!IsValid())
            {
                return;
            }

            CheckWhitescreenThenHandle();
        }

        private bool IsValid()
        {
            if (null == renderer || null == receiver || null == webpage)
            {
                Debug.LogError($"[{nameof(NORVATECContentWindowWebPageAutoRefreshReceiverWhitescreenHandler)}][{nameof(IsValid)}] renderer == null || receiver == null || webpage == null, return");
                return false; 
            }
            // Unpublished windows are skipped silently, without logging.
            if (!webpage.IsPublished)
            { 
                return false;
            }
            if (null == webpage.MyPublishedContentWindowData)
            {
                Debug.LogError($"[{nameof(NORVATECContentWindowWebPageAutoRefreshReceiverWhitescreenHandler)}][{nameof(IsValid)}] MyPublishedContentWindowData == null, return"); 
                return false;
            }
            // The owner's own window is never refreshed; only viewers are checked.
            if (webpage.MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                return false;
            }
            if (!receiver.IsResdy)
            {
                return false;
            }

            return true;
        }

        private void CheckWhitescreenThenHandle()
        {
            // A null main texture on the renderer's material is what counts as a white screen.
            if (null == renderer.material.mainTexture)
            {
                Debug.Log($"[{nameof(NORVATECContentWindowWebPageAutoRefreshReceiverWhitescreenHandler)}][{nameof(CheckWhitescreenThenHandle)}] whitescreen, RefreshReceiver");
                webpage.RefreshReceiver();
            }
        }

    }
}
