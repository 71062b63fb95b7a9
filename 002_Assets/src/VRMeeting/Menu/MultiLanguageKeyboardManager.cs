/*
 * Creates the keyboard menu once and reuses it, moving it and swapping in the new owner's
 * callbacks on each open; only the owner whose id matches can close it. Key and text-change events
 * from the inner KeyboardMenuController pass through OnKeyPress and OnInputStringChanged, which
 * route them by the current language type and IME flag. Each open resets the language to ENG and
 * the IME to on, so SetKeyboardLanguage and ActiveIME must be called after CreateOrReOpenKeyboard.
 */
using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The app's one keyboard (the in-room keyboard menu), opened for one owner at a time. With the in-room layout the
    /// keys edit the keyboard's own text, each change reported to the owner, and Enter outputs the text (OUTPUT); with
    /// the viewer-canvas layout each key is reported as it is pressed (BACKSPACE, ENTER, and a character as CHAR through
    /// the IME, or as OUTPUT once the owner turned the IME off).
    /// </summary>
    public class MultiLanguageKeyboardManager : ManagerComponent<MultiLanguageKeyboardManager>
    {
        [SerializeField] private GameObject keyboardMenuPrefab;

        /// <summary>
        /// Applied to the keyboard as its maximum string length on each open.
        /// </summary>
        [SerializeField] private int maxInputLength = 190;

        private InRoomKeyboardMenuController keyboardMenu;
        private KeyboardMenuController keyboard;
        /// <summary>
        /// Id of the current owner. CloseKeyboard ignores any other id, so an owner whose keyboard
        /// was taken over cannot close it for the new owner.
        /// </summary>
        private int ownerId;
        private bool isOpen;
        private KeyboardLanguageType languageType = KeyboardLanguageType.ENG;
        private bool isIMEActive = true;
        private Action closeCallback;
        private Action<MultiLanguageKeyboardBaseController.KeyType, string> keyPressedCallback;
        private Action<bool> inputDirtyCallback;
        private Action<string> inputStringChangedCallback;

        public void CreateOrReOpenKeyboard(int ownerId, Vector3 position, Vector3 scale, Vector3 rotation, CurrentKeyboardPlace place, bool showCurrentText,
            Action closeCallback, Action<MultiLanguageKeyboardBaseController.KeyType, string> keyPressedCallback, Action<bool> inputDirtyCallback = null,
            Action<string> inputStringChangedCallback = null, Action openedCallback = null)
        {
            Debug.Log("[MultiLanguageKeyboardManager][CreateOrReOpenKeyboard] owner:" + ownerId + " place:" + place);
            // The menu is instantiated under this manager on the first call only. Later calls
            // reuse it, along with its KeyboardMenuController, which is found once among possibly
            // inactive children.
            if (keyboardMenu == null)
            {
                keyboardMenu = Instantiate(keyboardMenuPrefab, transform).GetComponent<InRoomKeyboardMenuController>();
                keyboardMenu.name = keyboardMenuPrefab.name;
                keyboard = keyboardMenu.GetComponentInChildren<KeyboardMenuController>(true);
            }
            keyboardMenu.transform.position = position;
            keyboardMenu.transform.localScale = scale;
            keyboardMenu.transform.eulerAngles = rotation;
            // A new owner simply replaces the previous one: the old owner's callbacks are dropped
            // without its closeCallback being called.
            this.ownerId = ownerId;
            this.closeCallback = closeCallback;
            this.keyPressedCallback = keyPressedCallback;
            this.inputDirtyCallback = inputDirtyCallback;
            this.inputStringChangedCallback = inputStringChangedCallback;
            languageType = KeyboardLanguageType.ENG;
            isIMEActive = true;
            // If the keyboard is already open, this step is skipped, so reopening for a new owner
            // only repositions it and swaps the callbacks.
            if (!isOpen)
            {
                keyboardMenu.Open();
                isOpen = true;
            }
            keyboard.MaxStringLength = maxInputLength;
            keyboard.SetCurrentTextVisible(showCurrentText);
            keyboard.SetInputStringChangedCallback(OnInputStringChanged);
            keyboard.SetKeyPressCallback(OnKeyPress);
            openedCallback?.Invoke();
        }

        public void CloseKeyboard(int ownerId)
        {
            if (!isOpen || ownerId != this.ownerId)
            {
                return;
            }
            Debug.Log("[MultiLanguageKeyboardManager][CloseKeyboard] owner:" + ownerId);
            isOpen = false;
            keyboardMenu.Close();
            // The callbacks are cleared before closeCallback runs, so a close callback that
            // reopens the keyboard keeps the callbacks it sets.
            Action closed = closeCallback;
            closeCallback = null;
            keyPressedCallback = null;
            inputStringChangedCallback = null;
            inputDirtyCallback = null;
            closed?.Invoke();
        }

        public void SetKeyboardLanguage(KeyboardLanguageType type)
        {
            languageType = type;
        }

        public void SetText(string text)
        {
            // Needs the keyboard created by a first CreateOrReOpenKeyboard call.
            // SetEnterKeyPressed and SetWhiteSpaceButtonEnabled need it too, while SetPrivate
            // checks for it.
            keyboard.CurrentInputString = text;
        }

        public void SetPrivate(bool value)
        {
            if (keyboard != null)
            {
                keyboard.SetPrivate(value);
            }
        }

        public void SetInputStringChangedCallback(Action<string> callback)
        {
            inputStringChangedCallback = callback;
        }

        public void SetKeyPressedCallback(Action<MultiLanguageKeyboardBaseController.KeyType, string> callback)
        {
            keyPressedCallback = callback;
        }

        public void SetEnterKeyPressed(bool enabled)
        {
            if (enabled)
            {
                keyboard.SetEnterKeyEnabled();
            }
            else
            {
                keyboard.SetEnterKeyDisabled();
            }
        }

        public void SetWhiteSpaceButtonEnabled(bool enabled)
        {
            // Looks for a direct child of the keyboard's transform named Space.
            keyboard.transform.Find("Space").gameObject.SetActive(enabled);
        }

        public void ActiveIME(bool active)
        {
            isIMEActive = active;
        }

        // The in-room keyboard has one language and no settings button.
        public void SetLanguageChangeEnable(bool enabled)
        {
        }

        public void SetSettingBtnEnabled(bool enabled)
        {
        }

        private void OnInputStringChanged(string text)
        {
            // With the viewer-canvas layout, text changes are not reported; keys are reported one
            // by one in OnKeyPress instead.
            if (languageType == KeyboardLanguageType.VIEWER_CANVAS)
            {
                return;
            }
            inputDirtyCallback?.Invoke(true);
            inputStringChangedCallback?.Invoke(text);
        }

        private void OnKeyPress(KeyboardMenuController.KeyType keyType, string key)
        {
            // In the in-room layout only Enter is reported, as OUTPUT carrying the whole current
            // text. Every other key just edits the keyboard's text, which is reported through
            // OnInputStringChanged.
            if (languageType != KeyboardLanguageType.VIEWER_CANVAS)
            {
                if (keyType == KeyboardMenuController.KeyType.ENTER)
                {
                    keyPressedCallback?.Invoke(MultiLanguageKeyboardBaseController.KeyType.OUTPUT, keyboard.CurrentInputString);
                }
                return;
            }
            switch (keyType)
            {
                case KeyboardMenuController.KeyType.BACKSPACE:
                    keyPressedCallback?.Invoke(MultiLanguageKeyboardBaseController.KeyType.BACKSPACE, key);
                    break;
                case KeyboardMenuController.KeyType.ENTER:
                    keyPressedCallback?.Invoke(MultiLanguageKeyboardBaseController.KeyType.ENTER, keyboard.CurrentInputString);
                    break;
                default:
                    // Any other key, such as the character a, goes out as CHAR while the IME is
                    // on, and as OUTPUT after ActiveIME(false) has been called.
                    keyPressedCallback?.Invoke(isIMEActive ? MultiLanguageKeyboardBaseController.KeyType.CHAR : MultiLanguageKeyboardBaseController.KeyType.OUTPUT, key);
                    break;
            }
        }
    }
}
