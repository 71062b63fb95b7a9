/*
 * Captions arrive through OnCaption on the caption SDK's thread and wait in a locked queue. Update
 * drains that queue on the main thread, and Show turns each caption into a line keyed by its
 * result id. At most four lines are kept, the oldest dropped first, and the text shows them joined
 * by newlines with the latest speaker's icon beside them. Locale, font size and mode only change
 * how later captions are picked and shown, so lines already on screen keep their language.
 */
using System.Collections.Generic;
using System.Linq;
using BRARIBEX.Speech;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting
{
    /// <summary>
    /// The live-caption panel: the latest captions of the room, each "speaker: text" in the user's caption language (a
    /// caption that grows keeps its line), the latest speaker's icon, in the chosen font size. Captions come from the caption
    /// SDK's thread and are shown on the next frame.
    /// </summary>
    public class CaptionUIController : MonoBehaviour, ICaptionUIController
    {
        private const int MaxLines = 4;
        /// <summary>
        /// Indexed by the CaptionFontSize ordinal: SMALL is 24, MEDIUM is 32 and LARGE is 40.
        /// </summary>
        private static readonly float[] FontSizes = { 24f, 32f, 40f };

        [SerializeField] private GameObject panel;
        [SerializeField] private TextMeshProUGUI captionText;
        [SerializeField] private RawImage speakerIcon;

        /// <summary>
        /// Shared between the SDK's thread and the main thread, so every access to it locks on it.
        /// </summary>
        private readonly Queue<Caption> received = new Queue<Caption>();
        private readonly List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
        private string locale;
        private CaptionMode captionMode;

        /// <summary>
        /// uid is not used here.
        /// </summary>
        public void Init(string uid, CaptionLanguageCode captionLanguageCode, CaptionFontSize captionFontSize)
        {
            ChangeLocale(captionLanguageCode);
            ChangeFontSize(captionFontSize);
            ChangeMode(CaptionUtils.GetCaptionMode());
        }

        public void SetState(bool isOpen) => panel.SetActive(isOpen);

        public bool IsUIOpen() => panel.activeSelf;

        public void OnCaption(Caption caption)
        {
            lock (received)
            {
                received.Enqueue(caption);
            }
        }

        public void ChangeLocale(CaptionLanguageCode captionLanguageCode) => locale = CaptionUtils.ToLocale(captionLanguageCode);

        public void ChangeFontSize(CaptionFontSize captionFontSize) => captionText.fontSize = FontSizes[(int)captionFontSize];

        public void ChangeMode(CaptionMode captionMode) => this.captionMode = captionMode;

        public void Clear()
        {
            lock (received)
            {
                received.Clear();
            }
            lines.Clear();
            captionText.text = "";
        }

        private void Update()
        {
            lock (received)
            {
                while (received.Count > 0)
                {
                    Show(received.Dequeue());
                }
            }
        }

        private void Show(Caption caption)
        {
            // A caption with no translation in the current locale is dropped, and the shown lines
            // stay unchanged.
            if (caption.translation == null || !caption.translation.TryGetValue(locale, out string text))
            {
                return;
            }
            int at = lines.FindIndex(line => line.Key == caption.resultId);
            KeyValuePair<string, string> line = new KeyValuePair<string, string>(caption.resultId, caption.userName + ": " + text);
            // A null resultId always adds a new line, so it never overwrites an earlier line whose
            // key is also null.
            if (at >= 0 && caption.resultId != null)
            {
                lines[at] = line;
            }
            else
            {
                lines.Add(line);
            }
            // Keeps the newest MaxLines: with 5 lines, Max(0, 5 - 4) = 1 removes the oldest; with
            // 3 lines, nothing is removed.
            lines.RemoveRange(0, System.Math.Max(0, lines.Count - MaxLines));
            captionText.text = string.Join("\n", lines.Select(l => l.Value));
            speakerIcon.texture = CaptionTextureUtils.GetAvatarIcon(caption.uid);
            Debug.Log("[CaptionUIController][Show] (" + captionMode + ") " + line.Value);
        }
    }
}
