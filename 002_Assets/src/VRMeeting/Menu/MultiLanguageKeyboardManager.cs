using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The one keyboard that panels open for their inputs (the in-room keyboard menu), reporting its keys to the panel
    /// that opened it last. The viewer layout hands on each key; the others hand on the text when Enter is pressed.
    /// </summary>
    public class MultiLanguageKeyboardManager : ManagerComponent<MultiLanguageKeyboardManager>
    {
        [SerializeField] private GameObject keyboardPrefab;

        private InRoomKeyboardMenuController keyboardMenu;
        private KeyboardMenuController keyboard;
        private int ownerId;
        private KeyboardLanguageType language;
        private Action<MultiLanguageKeyboardBaseController.KeyType, string> keyPressedCallback;
        private Action<bool> inputDirtyCallback;

        /// <summary>Opens the keyboard for the owner at the pose; resetText clears what it held.</summary>
        public void CreateOrReOpenKeyboard(int ownerId, Vector3 position, Vector3 scale, Vector3 eulerAngles, CurrentKeyboardPlace place, bool resetText,
            Action onCloseClicked, Action<MultiLanguageKeyboardBaseController.KeyType, string> onKeyPressed = null, Action<bool> onInputDirty = null,
            Action<string> onInputStringChanged = null, Action onOpened = null)
        {
            Debug.Log("[MultiLanguageKeyboardManager][CreateOrReOpenKeyboard] Owner: " + ownerId + ", place: " + place);
            if (keyboardMenu == null)
            {
                keyboardMenu = Instantiate(keyboardPrefab).GetComponent<InRoomKeyboardMenuController>();
                keyboardMenu.name = "MultiLanguageKeyboard";
                keyboard = keyboardMenu.GetComponentInChildren<KeyboardMenuController>(true);
                keyboard.SetKeyPressCallback(OnKeyPressed);
            }
            this.ownerId = ownerId;
            keyPressedCallback = onKeyPressed;
            inputDirtyCallback = onInputDirty;
            keyboard.SetInputStringChangedCallback(onInputStringChanged);
            keyboardMenu.transform.position = position;
            keyboardMenu.transform.eulerAngles = eulerAngles;
            keyboardMenu.transform.localScale = scale;
            keyboardMenu.Open();
            if (resetText)
            {
                keyboard.CurrentInputString = string.Empty;
            }
            onOpened?.Invoke();
        }

        /// <summary>Closes the keyboard if the owner is the one it is open for.</summary>
        public void CloseKeyboard(int ownerId)
        {
            if (keyboardMenu != null && ownerId == this.ownerId)
            {
                keyboardMenu.Close();
            }
        }

        public void SetKeyboardLanguage(KeyboardLanguageType language)
        {
            this.language = language;
        }

        public void SetKeyPressedCallback(Action<MultiLanguageKeyboardBaseController.KeyType, string> callback)
        {
            keyPressedCallback = callback;
        }

        public void SetText(string text)
        {
            keyboard.CurrentInputString = text;
        }

        public void SetPrivate(bool value)
        {
            keyboard.SetPrivate(value);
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
            keyboard.transform.Find("Space").gameObject.SetActive(enabled);
        }

        // The in-room keyboard has one language, no close key, no settings button and no IME.
        public void SetLanguageChangeEnable(bool enabled)
        {
        }

        public void SetSettingBtnEnabled(bool enabled)
        {
        }

        public void ActiveIME(bool active)
        {
        }

        private void OnKeyPressed(KeyboardMenuController.KeyType keyType, string key)
        {
            inputDirtyCallback?.Invoke(keyboard.CurrentInputString.Length > 0);
            if (language != KeyboardLanguageType.VIEWER_CANVAS)
            {
                if (keyType == KeyboardMenuController.KeyType.ENTER)
                {
                    keyPressedCallback?.Invoke(MultiLanguageKeyboardBaseController.KeyType.ENTER, keyboard.CurrentInputString);
                }
                return;
            }
            if (keyType == KeyboardMenuController.KeyType.BACKSPACE)
            {
                keyPressedCallback?.Invoke(MultiLanguageKeyboardBaseController.KeyType.BACKSPACE, key);
            }
            else if (keyType == KeyboardMenuController.KeyType.ENTER)
            {
                keyPressedCallback?.Invoke(MultiLanguageKeyboardBaseController.KeyType.ENTER, key);
            }
            else
            {
                keyPressedCallback?.Invoke(MultiLanguageKeyboardBaseController.KeyType.OUTPUT, key);
            }
        }
    }
}
