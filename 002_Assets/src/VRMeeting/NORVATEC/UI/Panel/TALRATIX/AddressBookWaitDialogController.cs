/*
 * Controls a wait dialog. Text setters forward to the AddressBookWaitDialogView received through
 * SetMenuView, and the owner registers confirm, cancel and timeout actions. An optional countdown
 * coroutine updates the shown time once a second. Confirm, cancel and an expired countdown each
 * call Close with a completion action that runs the matching callback. Disabling the object stops
 * any running countdown.
 */
using System;
using System.Collections;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.NORVATEC.UI.Panel;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    public class AddressBookWaitDialogController : MenuController
    {
        private AddressBookWaitDialogView addressBookWaitDialogView;

        private Action confirmButtonClickCallback;
        private Action cancelButtonClickCallback;
        private Action timeOutCallback;

        /// <summary>
        /// Seconds left; the countdown coroutine decrements it after each one-second wait.
        /// </summary>
        private int currentCountDownTime;

        /// <summary>
        /// Handle of the running countdown so StopCountdown can end it; null when none is running.
        /// </summary>
        private Coroutine countdownCoroutine;

        protected override void SetMenuView(MenuView view)
        {
            // The as cast yields null for any other view type, and every later call on the view
            // would then throw. This controller must therefore be paired with an
            // AddressBookWaitDialogView.
            addressBookWaitDialogView = view as AddressBookWaitDialogView;
        }

        protected override void CreateMenuModel()
        {
            // noModel
        }

        private void OnEnable()
        {
            addressBookWaitDialogView.ChangeLanguage();  // view에 언어 변경을 조정 
        }

        private void OnDisable()
        {
            // Clears the handle as well as stopping the coroutine, so a later StopCountdown has
            // nothing stale to stop.
            StopCountdown();
        }

        public void SetTitle(string title)
        {
            addressBookWaitDialogView.SetTitle(title);
        }

        public void SetMessage(string message)
        {
            addressBookWaitDialogView.SetMessage(message);
        }

        public void SetConfirmButtonText(string buttonText)
        {
            addressBookWaitDialogView.SetConfirmButtonText(buttonText);
        }

        public void SetCancelButtonText(string buttonText)
        {
            addressBookWaitDialogView.SetCancelButtonText(buttonText);
        }

        public void EnableCancelButton(bool enable)
        {
            addressBookWaitDialogView.EnableCancelButton(enable);
        }

        public void SetConfirmButtonClickedCallback(Action callback)
        {
            confirmButtonClickCallback = callback;
        }

        public void SetCancelButtonClickedCallback(Action callback)
        {
            cancelButtonClickCallback = callback;
        }

        public void SetTimeOutCallback(Action callback)
        {
            timeOutCallback = callback;
        }

        public void EnableCountdown(bool enable)
        {
            addressBookWaitDialogView.EnableCountdown(enable);
        }

        public void StartCountdown(int seconds)
        {
            // An earlier countdown is not stopped here; the new handle replaces the old one in
            // countdownCoroutine, and both read currentCountDownTime.
            currentCountDownTime = seconds;
            countdownCoroutine = StartCoroutine(Countdown());
        }

        public void StopCountdown()
        {
            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine);
                countdownCoroutine = null;
            }
        }

        IEnumerator Countdown()
        {
            // StartCountdown(3) shows 3, 2, 1 and 0 one second apart, then closes with the timeout
            // callback about three seconds after starting. A negative start never enters the loop,
            // so nothing is shown and no timeout fires.
            while (currentCountDownTime >= 0)
            {
                addressBookWaitDialogView.SetCountdownTime(currentCountDownTime);

                // Zero is shown before closing, and yield break ends the coroutine so the timeout
                // runs only once.
                if (currentCountDownTime <= 0)
                {
                    Debug.Log("[AddressBookWaitDialogController][SetCurrentCountdownTime] Time's up.");
                    Close(() =>
                    {
                        timeOutCallback?.Invoke();
                    });
                    yield break;
                }

                yield return new WaitForSeconds(1f);
                currentCountDownTime--;
            }
        }

        public void OnConfirmClick()
        {
            Close(() =>
            {
                confirmButtonClickCallback?.Invoke();
            });
        }

        public void OnCancelClick()
        {
            Close(() =>
            {
                cancelButtonClickCallback?.Invoke();
            });
        }
    }
}
