using BRARIBEX.Speech;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>The caption UI that CaptionManager opens (VR or viewer layout): shows the room's captions in the user's language.</summary>
    public interface ICaptionUIController
    {
        GameObject gameObject { get; }

        void Init(string uid, CaptionLanguageCode captionLanguageCode, CaptionFontSize captionFontSize);

        void SetState(bool isOpen);

        bool IsUIOpen();

        void OnCaption(Caption caption);

        void ChangeLocale(CaptionLanguageCode captionLanguageCode);

        void ChangeFontSize(CaptionFontSize captionFontSize);

        void ChangeMode(CaptionMode captionMode);

        void Clear();
    }
}
