/*
 * Event payloads for content windows: another user's scale change on a published window, casting a
 * window to a big screen, and opening picture or PDF windows. The open-window events share a
 * generic base with two forms. One is tied to the panel the window was opened from. The other
 * places the window at a world pose, optionally as a published window with its data. Every field
 * is readonly and set only in a constructor.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.NORVATEC.UI.ContentWindow;

namespace VRMeeting.Events.NORVATEC.UI.ContentWindow
{
    /// <summary>Another user changed the scale of a published window (by its guid).</summary>
    public class NORVATECOtherUserChangeUiScaleEvent
    {
        public readonly string guid;
        /// <summary>
        /// Lossy scale is the world-space scale, which includes every parent's scale; local scale
        /// is relative to the window's parent only.
        /// </summary>
        public readonly Vector3 lossyScale;
        public readonly Vector3 localScale;

        public NORVATECOtherUserChangeUiScaleEvent(string guid, Vector3 lossyScale, Vector3 localScale)
        {
            this.guid = guid;
            this.lossyScale = lossyScale;
            this.localScale = localScale;
        }
    }

    /// <summary>A content window (its GameObject's instance id) was cast to a big screen.</summary>
    public class NORVATECContentWindowShareToBigScreenEvent
    {
        /// <summary>
        /// goId is a GameObject instance ID, which Unity assigns per running session, so it
        /// identifies a window only within this process.
        /// </summary>
        public readonly int goId;
        public readonly int screenIndex;

        public NORVATECContentWindowShareToBigScreenEvent(int goId, int screenIndex)
        {
            this.goId = goId;
            this.screenIndex = screenIndex;
        }
    }

    /// <summary>
    /// Open a content window: in the stack of the panel it was opened from, or at a pose (a published window with its
    /// data).
    /// </summary>
    public abstract class NORVATECCreateFileWindowEvent<TDataPackage>
    {
        public readonly Hand hand;
        public readonly GameObject parentPanel;
        public readonly TDataPackage dataPackage;
        public readonly bool hasPose;
        public readonly Vector3 position;
        public readonly Quaternion rotation;
        public readonly bool isPublished;
        public readonly PublishedContentWindowData publishedData;

        /// <summary>
        /// Panel form: hasPose stays false, and position, rotation, isPublished and publishedData
        /// keep their defaults (zero vector, an all-zero quaternion rather than identity, false,
        /// null), so a receiver must check hasPose before reading the pose.
        /// </summary>
        protected NORVATECCreateFileWindowEvent(Hand hand, GameObject parentPanel, TDataPackage dataPackage)
        {
            this.hand = hand;
            this.parentPanel = parentPanel;
            this.dataPackage = dataPackage;
        }

        /// <summary>
        /// Pose form: hasPose is set true and parentPanel stays null.
        /// </summary>
        protected NORVATECCreateFileWindowEvent(Hand hand, TDataPackage dataPackage, Vector3 position, Quaternion rotation, bool isPublished, PublishedContentWindowData publishedData)
        {
            this.hand = hand;
            this.dataPackage = dataPackage;
            this.hasPose = true;
            this.position = position;
            this.rotation = rotation;
            this.isPublished = isPublished;
            this.publishedData = publishedData;
        }
    }

    public class NORVATECCreatePicFileWindowEvent : NORVATECCreateFileWindowEvent<NORVATECPicDataPackage>
    {
        public NORVATECCreatePicFileWindowEvent(Hand hand, GameObject parentPanel, NORVATECPicDataPackage dataPackage)
            : base(hand, parentPanel, dataPackage)
        {
        }

        public NORVATECCreatePicFileWindowEvent(Hand hand, NORVATECPicDataPackage dataPackage, Vector3 position, Quaternion rotation, bool isPublished, PublishedContentWindowData publishedData)
            : base(hand, dataPackage, position, rotation, isPublished, publishedData)
        {
        }
    }

    public class NORVATECCreatePdfFileWindowEvent : NORVATECCreateFileWindowEvent<NORVATECPdfDataPackage>
    {
        public NORVATECCreatePdfFileWindowEvent(Hand hand, GameObject parentPanel, NORVATECPdfDataPackage dataPackage)
            : base(hand, parentPanel, dataPackage)
        {
        }

        /// <summary>
        /// Only the PDF event lets publishedData default to null; the picture event's pose form
        /// requires it as an argument.
        /// </summary>
        public NORVATECCreatePdfFileWindowEvent(Hand hand, NORVATECPdfDataPackage dataPackage, Vector3 position, Quaternion rotation, bool isPublished, PublishedContentWindowData publishedData = null)
            : base(hand, dataPackage, position, rotation, isPublished, publishedData)
        {
        }
    }
}
