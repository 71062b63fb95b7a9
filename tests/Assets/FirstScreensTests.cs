/*
 * Checks the start scene's first menus by clicking through the console's Do command or by calling
 * their controllers directly. The menus are the keyboard, height, lobby settings, legal info, wait
 * dialog, role label, avatar debug menu and name card. Results are read from displayed texts, the
 * log list, EventBus events and whether objects are active. Player.Run advances scene time for the
 * steps that depend on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Events.NORVATEC;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.NORVATEC.UI.Panel.TALRATIX;
using VRMeeting.SavedData;
using VRMeeting.UsersProfile;
using Xunit;

namespace Tests.Assets
{
    /// <summary>The first screens of 002_Assets, driven through the start's scene as the console drives them.</summary>
    public class FirstScreensTests : AssetsScene
    {
        [Fact]
        public void KeyboardTypesWhatTheKeysSayAndReportsEnter()
        {
            const string keys = "Canvas/InRoomKeyboardMenu/KeyboardMenu/";
            int enabled = 0;
            EventBus.StartListeningEvent<KeyboardEnableEvent>(e => enabled++);
            // Shift capitalizes the next key, the mark page offers !, and Enter reports the text
            // without the caret.
            Do("click Canvas/Launcher/Keyboard", "click " + keys + "Alphabet/h", "click " + keys + "Alphabet/i",
                "click " + keys + "Shift", "click " + keys + "Alphabet/a", "click " + keys + "MarkPage", "click " + keys + "Marks/!",
                "click " + keys + "Enter");

            // The | is the caret, drawn at the end of the text.
            Assert.Equal("hiA!|", Text(keys + "CurrentText"));
            Assert.Contains("[Program][Keyboard] entered: hiA!", Logs);
            // Opening the keyboard from the launcher raises the enable event exactly once.
            Assert.Equal(1, enabled);
        }

        [Fact]
        public void KeyboardKeepsMaxLengthCaretAndSpaceRules()
        {
            KeyboardMenuController keyboard = Find<KeyboardMenuController>("Canvas/InRoomKeyboardMenu/KeyboardMenu");
            int typing = 0;
            EventBus.StartListeningEvent<TypingEvent>(e => typing++);
            Do("click Canvas/Launcher/Keyboard");
            // A space typed into the empty text is dropped, as the final text shows.
            keyboard.OnSpaceEnter();
            foreach (char c in "ABCDEFGHIJK")
            {
                keyboard.OnKeyEnter(c.ToString());
            }
            // Keys arrive in upper case but are stored in lower case. The eleventh key, K, is
            // dropped at the ten-character limit.
            Assert.Equal("abcdefghij", keyboard.CurrentInputString);

            keyboard.OnMoveCursorPreviousPressed();
            keyboard.OnBackEnter();
            keyboard.OnSpaceEnter();
            // The caret moves before j, backspace deletes i, and the space goes in where i was.
            Assert.Equal("abcdefgh j", keyboard.CurrentInputString);
            Assert.Equal("abcdefgh |j", Text("Canvas/InRoomKeyboardMenu/KeyboardMenu/CurrentText"));
            // Fourteen typing events are expected from the fifteen calls above.
            Assert.Equal(14, typing);
        }

        [Fact]
        public void HeightMenuConfirmsMetersAndUnit()
        {
            float confirmedMeters = 0f;
            CalibrationUnit confirmedUnit = CalibrationUnit.Metric;
            Do("click Canvas/Launcher/Height");
            // The callback is replaced after the menu opens so the test receives the confirmed
            // values.
            Find<HeightInformationMenuController>("Canvas/HeightInformationMenu").ConfirmButtonCallback = (m, u) =>
            {
                confirmedMeters = m;
                confirmedUnit = u;
            };
            Do("click Canvas/HeightInformationMenu/Digit2/Up", "click Canvas/HeightInformationMenu/Digit2/Up",
                "click Canvas/HeightInformationMenu/Unit", "click Canvas/HeightInformationMenu/Confirm");

            Assert.Equal(CalibrationUnit.Imperial, confirmedUnit);
            // The display reads 5 ft 8 in, which is 68 inches. Confirming converts this back to
            // meters at 0.0254 m per inch, checked to four decimals.
            Assert.Equal(68 * 0.0254f, confirmedMeters, 4);
            Assert.Equal("5", Text("Canvas/HeightInformationMenu/Digit1/Value"));
            Assert.Equal("8", Text("Canvas/HeightInformationMenu/Digit2/Value"));
            Assert.Equal("ft", Text("Canvas/HeightInformationMenu/Digit1/Unit"));
        }

        [Fact]
        public void HeightConvertsUnitsAndStopsAtTheLimits()
        {
            HeightInformationMenuController height = Find<HeightInformationMenuController>("Canvas/HeightInformationMenu");
            Do("click Canvas/Launcher/Height");
            // 1.8 m is about 70.9 inches, which shows as 5 ft 11 in after rounding.
            height.SetUnitAndHeight(CalibrationUnit.Imperial, 1.8f);
            Assert.Equal("5", Text("Canvas/HeightInformationMenu/Digit1/Value"));
            Assert.Equal("11", Text("Canvas/HeightInformationMenu/Digit2/Value"));

            // 3 m is over the metric limit, so the display shows 2 and 20 and the second digit's
            // Up button is disabled.
            height.SetUnitAndHeight(CalibrationUnit.Metric, 3f);
            Assert.Equal("2", Text("Canvas/HeightInformationMenu/Digit1/Value"));
            Assert.Equal("20", Text("Canvas/HeightInformationMenu/Digit2/Value"));
            Assert.False(Find<VRMeeting.Menu.InteractionMenu.InteractButton>("Canvas/HeightInformationMenu/Digit2/Up").IsEnable);
            // A click past the limit leaves the value at 20.
            height.OnButtonUp2Clicked();
            Assert.Equal("20", Text("Canvas/HeightInformationMenu/Digit2/Value"));
        }

        [Fact]
        public void LobbySettingsChangeLanguageAndClose()
        {
            string changedTo = null;
            // The language event carries the code of the selected language.
            EventBus.StartListeningEvent<LanguageChangeEvent>(e => changedTo = e.languageCode);
            Do("click LoginMenu/Setting", "click LoginMenu/LobbySettingMenu(Clone)/Language",
                "click LoginMenu/LobbySettingMenu(Clone)/LanguageSelectionMenu/TraditionalChinese");

            Assert.Equal("zh-TW", changedTo);
            // The title and the visual quality value are already localized when the click returns.
            Assert.Equal("設定", Text("LoginMenu/LobbySettingMenu(Clone)/Title"));
            Assert.Equal("中", Text("LoginMenu/LobbySettingMenu(Clone)/VisualQuality/Value"));

            Do("click LoginMenu/LobbySettingMenu(Clone)/LanguageSelectionMenu/Back", "click LoginMenu/LobbySettingMenu(Clone)/Back");
            // Back hides the settings menu but keeps it in the scene.
            Assert.False(Player.FindPath("LoginMenu/LobbySettingMenu(Clone)").gameObject.activeSelf);
        }

        [Fact]
        public void LegalInfoMenuHidesTheWaitObjectOncePerClose()
        {
            Do("click LoginMenu/Setting", "click LoginMenu/LobbySettingMenu(Clone)/ThirdPartyLegalInfo");
            Assert.True(Player.FindPath("LoginMenu/LobbySettingMenu(Clone)/WaitForRequest").gameObject.activeSelf);
            Do("click LoginMenu/LobbySettingMenu(Clone)/DocRoot/DocSelectMenu(Clone)/Close", "click LoginMenu/LobbySettingMenu(Clone)/ThirdPartyLegalInfo",
                "click LoginMenu/LobbySettingMenu(Clone)/DocRoot/DocSelectMenu(Clone)/Close");

            Assert.False(Player.FindPath("LoginMenu/LobbySettingMenu(Clone)/WaitForRequest").gameObject.activeSelf);
            // Each close logs the hide once, so two open-and-close rounds give exactly two lines.
            Assert.Equal(2, Logs.FindAll(l => l == "[LobbySettingMenuController] DisableWaitForRequestObj").Count);
        }

        [Fact]
        public void WaitDialogCountsDownAndConfirms()
        {
            Do("click Canvas/Launcher/WaitDialog");
            Assert.Equal("00:30", Text("Canvas/AddressBookWaitDialog/Countdown"));
            // Running for 2.05 s leaves a margin, so two whole seconds have passed when the
            // display is read.
            Player.Run(2.05f);
            Assert.Equal("00:28", Text("Canvas/AddressBookWaitDialog/Countdown"));

            Do("click Canvas/AddressBookWaitDialog/Confirm");
            Assert.Contains("[Program][WaitDialog] confirmed", Logs);
            Assert.False(Player.FindPath("Canvas/AddressBookWaitDialog").gameObject.activeSelf);
        }

        [Fact]
        public void WaitDialogTimesOutAndCloses()
        {
            AddressBookWaitDialogController dialog = Find<AddressBookWaitDialogController>("Canvas/AddressBookWaitDialog");
            bool timedOut = false;
            dialog.Open();
            dialog.SetTimeOutCallback(() => timedOut = true);
            // With a 2 s countdown, 1.5 s is too early, and the extra 1 s passes the end.
            dialog.StartCountdown(2);
            Player.Run(1.5f);
            Assert.False(timedOut);
            Player.Run(1f);

            Assert.True(timedOut);
            Assert.Equal("00:00", Text("Canvas/AddressBookWaitDialog/Countdown"));
            // On timeout the display reads 00:00, the callback has run and the dialog is closed.
            Assert.False(dialog.gameObject.activeSelf);
        }

        [Fact]
        public void RoleLabelFollowsTheLanguageChange()
        {
            TalratixUserInfo user = new TalratixUserInfo();
            user.org.Add(new TalratixOrgInfoBasic { org_id = "org-2", roles = new List<string> { "account_owner", "space_owner", "viewer" } });
            // The owner roles are listed in order, and viewer is left out while an owner role is
            // present.
            Find<RoleTypeLocalizationHelper>("Canvas/RoleLabel").SetOrgRole(user, "org-2");
            Assert.Equal("Role: Account owner, Space owner", Text("Canvas/RoleLabel/Text"));

            // The language switch rewrites the existing label without another SetOrgRole call.
            Do("click TestChangeLanguage/GUI/繁體中文");
            Assert.Equal("角色：帳戶擁有者, 空間擁有者", Text("Canvas/RoleLabel/Text"));
            Assert.Equal("zh-TW", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);

            user.org[0].roles = new List<string> { "viewer" };
            Find<RoleTypeLocalizationHelper>("Canvas/RoleLabel").SetOrgRole(user, "org-2");
            // With viewer as the only role, the label shows that role alone.
            Assert.Equal("角色：成員", Text("Canvas/RoleLabel/Text"));
        }

        [Fact]
        public void PolygonCountLogsTheTriangles()
        {
            // The polygon count runs when the scene starts, so the log already holds the count of
            // 2 triangles.
            Assert.Contains("triangles=2", Logs);
        }

        [Fact]
        public void HandMadeAvatarDebugMenuHidesButtonsAndCloses()
        {
            Do("click Canvas/Launcher/AvatarDebug", "click Canvas/HandMadeAvatarDebugMenu/Select");
            // Clicking Select hides both the Select and Delete buttons.
            Assert.False(Player.FindPath("Canvas/HandMadeAvatarDebugMenu/Select").gameObject.activeSelf);
            Assert.False(Player.FindPath("Canvas/HandMadeAvatarDebugMenu/Delete").gameObject.activeSelf);

            Do("click Canvas/HandMadeAvatarDebugMenu/Close");
            // Close destroys the menu rather than hiding it, so the path no longer resolves.
            Assert.Null(Player.FindPath("Canvas/HandMadeAvatarDebugMenu"));
        }

        [Fact]
        public void NameCardLeavesTheCaptureLayerWhileTheToolIsOpen()
        {
            Transform name = Player.FindPath("Canvas/NameCard/UserName");
            EventBus.TriggerEvent(new CreateScreenCaptureToolEvent());
            // While the capture tool exists, the user name sits on the layer excluded from screen
            // capture; it returns to UI once the tool is destroyed.
            Assert.Equal(LayerMask.NameToLayer("UIExcludeFromScreenCapture"), name.gameObject.layer);

            EventBus.TriggerEvent(new DestroyScreenCaptureToolEvent());
            Assert.Equal(LayerMask.NameToLayer("UI"), name.gameObject.layer);
        }
    }
}
