/*
 * Renders the typed text with a caret, or as asterisks in private mode, and switches between the
 * alphabet and mark key pages. Awake wires every key on both pages, whether active or not, to send
 * its current label text to the KeyboardMenuController on the same object, so changing a label's
 * case also changes what that key types. The controller pushes in text, caret position and modes,
 * and each of those setters redraws through RefreshText.
 */
using System.Text;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The virtual keyboard: alphabet and mark pages of character keys, the typed text with its caret,
    /// and the function keys (wired to the controller in the prefab).
    /// </summary>
    public class KeyboardMenuView : MenuView
    {
        private const char CaretChar = '|';

        private const char PrivateChar = '*';

        [SerializeField]
        private TextMeshProUGUI currentText;

        [SerializeField]
        private TextMeshProUGUI maxTextLenText;

        [SerializeField]
        private GameObject alphabetMenu;

        [SerializeField]
        private GameObject markMenu;

        [SerializeField]
        private GameObject protectedModeHint;

        [SerializeField]
        private InteractButton enterKey;

        private string text = string.Empty;

        private uint cursorPosition;

        private bool isPrivate;

        private void Awake()
        {
            KeyboardMenuController controller = GetComponent<KeyboardMenuController>();
            // Inactive keys are included, so the hidden page gets wired too.
            foreach (GameObject page in new[] { alphabetMenu, markMenu })
            {
                foreach (InteractButton key in page.GetComponentsInChildren<InteractButton>(true))
                {
                    TextMeshProUGUI label = key.GetComponentInChildren<TextMeshProUGUI>(true);
                    // The label object is captured, not its text, so the text read at press time
                    // follows case switches.
                    key.OnPressedUpEvent.AddListener(() => controller.OnKeyEnter(label.text));
                }
            }
        }

        public void SetMaxTextLen(int maxTextLen)
        {
            maxTextLenText.text = maxTextLen.ToString();
        }

        public void SetCurrentText(string currentString)
        {
            text = currentString;
            RefreshText();
        }

        public void SetCursorPosition(uint position)
        {
            cursorPosition = position;
            RefreshText();
        }

        public void SetCurrentTextVisible(bool visible)
        {
            currentText.gameObject.SetActive(visible);
        }

        public void SetPrivate(bool value)
        {
            isPrivate = value;
            RefreshText();
        }

        public void SetIsProtectedMode(bool isProtectedMode)
        {
            protectedModeHint.SetActive(isProtectedMode);
        }

        public void SwitchToUpperCase()
        {
            SetAlphabetCase(true);
        }

        public void SwitchToLowerCase()
        {
            SetAlphabetCase(false);
        }

        public void SwitchToMarkMenu()
        {
            alphabetMenu.SetActive(false);
            markMenu.SetActive(true);
        }

        public void SwitchToAlphabetMenu()
        {
            markMenu.SetActive(false);
            alphabetMenu.SetActive(true);
        }

        public void SetEnterKeyEnabled()
        {
            enterKey.SetBtnEnable(true);
        }

        public void SetEnterKeyDisabled()
        {
            enterKey.SetBtnEnable(false);
        }

        private void SetAlphabetCase(bool upperCase)
        {
            foreach (TextMeshProUGUI label in alphabetMenu.GetComponentsInChildren<TextMeshProUGUI>(true))
            {
                // Every label under the alphabet page is recased, including any on keys that are
                // not letters.
                label.text = upperCase ? label.text.ToUpper() : label.text.ToLower();
            }
        }

        private void RefreshText()
        {
            // Private mode masks each character, so 'abc' shows as '***'; the length is kept, so
            // the caret index still fits.
            string shown = isPrivate ? new string(PrivateChar, text.Length) : text;
            // Clamps the caret to the end of the shown text, so a position of 10 on 3 characters
            // puts the caret after the last one.
            int caret = Mathf.Min((int)cursorPosition, shown.Length);
            // For 'abc' at position 2 this shows 'ab|c'.
            currentText.text = new StringBuilder(shown).Insert(caret, CaretChar).ToString();
        }
    }
}
