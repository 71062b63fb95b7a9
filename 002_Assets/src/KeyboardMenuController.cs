/*
 * A virtual keyboard that edits currentInputString at a cursor index, up to maxStringLength
 * characters. Each key handler publishes a TypingEvent, changes the string through AddText or
 * RemoveText, pushes the text and cursor to the KeyboardMenuView, and then reports to the optional
 * string-changed and key-press callbacks. Enabling the component resets the text, private mode and
 * letter case before raising KeyboardOpened and a KeyboardEnableEvent. Disabling raises
 * KeyboardClosed and a KeyboardDisableEvent.
 */
using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
	public class KeyboardMenuController : MenuController
	{
		public enum KeyType
		{
			CHAR,
			BACKSPACE,
			SPACE,
			ENTER
		}

		protected enum CharacterCase
		{
			UpperCase,
			LowerCase
		}

		public EventHandler KeyboardClosed;

		public EventHandler KeyboardOpened;

		[SerializeField]
		protected int maxStringLength = 10;

		[SerializeField]
		protected string currentInputString;

		protected KeyboardMenuView keyboardMenuView;

		protected CharacterCase currentCharacterCase = CharacterCase.LowerCase;

		/// <summary>
		/// The insertion point as a character offset into currentInputString, where 0 means before
		/// the first character. The edit and move handlers keep it between 0 and the string length.
		/// </summary>
		protected uint cursorIndex;

		protected Action<string> inputStringChangedCallback;

		protected Action<KeyType, string> keyPressCallback;

		public int MaxStringLength
		{
			get
			{
				return maxStringLength;
			}
			set
			{
				maxStringLength = value;
				keyboardMenuView.SetMaxTextLen(maxStringLength);
			}
		}

		public string CurrentInputString
		{
			get
			{
				return currentInputString;
			}
			set
			{
				// The value is trimmed, and the cursor moves to its end only when a view is
				// present. For example, " ab " becomes "ab" with the cursor at 2.
				currentInputString = value.Trim();
				if ((bool)keyboardMenuView)
				{
					keyboardMenuView.SetCurrentText(currentInputString);
					cursorIndex = (uint)currentInputString.Length;
					keyboardMenuView.SetCursorPosition(cursorIndex);
				}
			}
		}

		public void SetInputStringChangedCallback(Action<string> inputStringChangedCallback)
		{
			this.inputStringChangedCallback = inputStringChangedCallback;
		}

		public void SetKeyPressCallback(Action<KeyType, string> keyPressCallback)
		{
			this.keyPressCallback = keyPressCallback;
		}

		protected override void SetMenuView(MenuView view)
		{
			keyboardMenuView = view as KeyboardMenuView;
		}

		protected override void CreateMenuModel()
		{
		}

		/// <summary>
		/// Inserts addString at cursorIndex: with cursor 2, "abcd" and "x", the result is "abxcd".
		/// cursorIndex must not exceed the string length, or Substring throws.
		/// </summary>
		protected void AddText(ref string targetString, uint cursorIndex, string addString)
		{
			if (cursorIndex == 0)
			{
				targetString = addString + targetString;
			}
			else
			{
				targetString = targetString.Substring(0, (int)cursorIndex) + addString + targetString.Substring((int)cursorIndex);
			}
		}

		/// <summary>
		/// Deletes the character just before the cursor and returns the count removed, 1 or 0, so
		/// the caller moves the cursor back by that count. For example, cursor 2 in "abcd" gives
		/// "acd".
		/// </summary>
		protected int RemoveText(ref string targetString, uint cursorIndex)
		{
			if (cursorIndex > 0)
			{
				targetString = targetString.Substring(0, (int)(cursorIndex - 1)) + targetString.Substring((int)cursorIndex);
				return 1;
			}
			return 0;
		}

		public void SetCurrentTextVisible(bool visible)
		{
			keyboardMenuView.SetCurrentTextVisible(visible);
		}

		public void OnKeyEnter(string character)
		{
			EventBus.TriggerEvent(new TypingEvent());
			// If the key's text would push the length past maxStringLength, the key is dropped and
			// no callback fires.
			if (currentInputString.Length + character.Length <= maxStringLength)
			{
				string text = "";
				switch (currentCharacterCase)
				{
				case CharacterCase.UpperCase:
					text = character.ToUpper();
					AddText(ref currentInputString, cursorIndex, text);
					break;
				case CharacterCase.LowerCase:
					text = character.ToLower();
					AddText(ref currentInputString, cursorIndex, text);
					break;
				}
				keyboardMenuView.SetCurrentText(currentInputString);
				cursorIndex += (uint)character.Length;
				keyboardMenuView.SetCursorPosition(cursorIndex);
				if (inputStringChangedCallback != null)
				{
					inputStringChangedCallback(currentInputString);
				}
				if (keyPressCallback != null)
				{
					// The key-press callback receives the case-converted text, not the raw
					// character.
					keyPressCallback(KeyType.CHAR, text);
				}
			}
		}

		public void OnSpaceEnter()
		{
			EventBus.TriggerEvent(new TypingEvent());
			// No space is inserted when the text is full or the cursor is at the start, so a space
			// typed here can never begin the text.
			if (currentInputString.Length == maxStringLength || cursorIndex == 0)
			{
				return;
			}
			AddText(ref currentInputString, cursorIndex, " ");
			keyboardMenuView.SetCurrentText(currentInputString);
			cursorIndex++;
			keyboardMenuView.SetCursorPosition(cursorIndex);
			if (inputStringChangedCallback != null)
			{
				inputStringChangedCallback(currentInputString);
			}
			if (keyPressCallback != null)
			{
				keyPressCallback(KeyType.SPACE, " ");
			}
		}

		public void OnUpperLowerSwitchEnter()
		{
			EventBus.TriggerEvent(new TypingEvent());
			switch (currentCharacterCase)
			{
			case CharacterCase.UpperCase:
				currentCharacterCase = CharacterCase.LowerCase;
				keyboardMenuView.SwitchToLowerCase();
				break;
			case CharacterCase.LowerCase:
				currentCharacterCase = CharacterCase.UpperCase;
				keyboardMenuView.SwitchToUpperCase();
				break;
			}
		}

		public void OnBackEnter()
		{
			EventBus.TriggerEvent(new TypingEvent());
			// BACKSPACE is reported before any check, even on empty text. In that case the
			// string-changed callback still fires with the unchanged empty string.
			if (keyPressCallback != null)
			{
				keyPressCallback(KeyType.BACKSPACE, "");
			}
			if (currentInputString.Length == 0)
			{
				if (inputStringChangedCallback != null)
				{
					inputStringChangedCallback(currentInputString);
				}
			}
			else
			{
				int num = RemoveText(ref currentInputString, cursorIndex);
				keyboardMenuView.SetCurrentText(currentInputString);
				cursorIndex -= (uint)num;
				keyboardMenuView.SetCursorPosition(cursorIndex);
				if (inputStringChangedCallback != null)
				{
					inputStringChangedCallback(currentInputString);
				}
			}
		}

		public void OnMarkMenuPressed()
		{
			EventBus.TriggerEvent(new TypingEvent());
			keyboardMenuView.SwitchToMarkMenu();
		}

		public void OnAlphabetMenuPressed()
		{
			EventBus.TriggerEvent(new TypingEvent());
			keyboardMenuView.SwitchToAlphabetMenu();
		}

		public void OnEnterKeyPressed()
		{
			EventBus.TriggerEvent(new TypingEvent());
			if (keyPressCallback != null)
			{
				keyPressCallback(KeyType.ENTER, "\n");
			}
		}

		public void OnMoveCursorPreviousPressed()
		{
			if (cursorIndex > 0)
			{
				cursorIndex--;
			}
			cursorIndex = (uint)Mathf.Max(cursorIndex, 0f);
			keyboardMenuView.SetCursorPosition(cursorIndex);
		}

		public void OnMoveCursorNextPressed()
		{
			cursorIndex++;
			// The cursor is clamped to the string length, so pressing next at the end leaves it in
			// place: with length 3, cursor 3 goes to 4 and back to 3.
			cursorIndex = (uint)Mathf.Min(cursorIndex, currentInputString.Length);
			keyboardMenuView.SetCursorPosition(cursorIndex);
		}

		public void SetEnterKeyEnabled()
		{
			keyboardMenuView.SetEnterKeyEnabled();
		}

		public void SetEnterKeyDisabled()
		{
			keyboardMenuView.SetEnterKeyDisabled();
		}

		public void SetPrivate(bool value)
		{
			keyboardMenuView.SetPrivate(value);
		}

		protected void Reset()
		{
			// Goes through the CurrentInputString setter, so the view text is cleared and the
			// cursor returns to 0.
			CurrentInputString = string.Empty;
			keyboardMenuView.SetPrivate(false);
			currentCharacterCase = CharacterCase.LowerCase;
			keyboardMenuView.SwitchToLowerCase();
		}

		public void SetProtectedMode(bool isProtectedMode)
		{
			if (keyboardMenuView != null)
			{
				keyboardMenuView.SetIsProtectedMode(isProtectedMode);
			}
		}

		protected virtual void OnEnable()
		{
			Reset();
			if (KeyboardOpened != null)
			{
				KeyboardOpened(this, EventArgs.Empty);
			}
			EventBus.TriggerEvent(new KeyboardEnableEvent());
		}

		protected virtual void OnDisable()
		{
			if (KeyboardClosed != null)
			{
				KeyboardClosed(this, EventArgs.Empty);
			}
			EventBus.TriggerEvent(new KeyboardDisableEvent());
		}
	}
}
