/*
 * Keeps a list of commands, each paired with the hand it answers to, and runs them when a
 * controller's app-menu button press reaches the left or right entry method. A command runs when
 * its hand matches the pressed one or is Either. Register and Unregister change that list. Other
 * code reaches the component through the static instance set in Awake. The touchpad flag starts
 * true and only DisableTouchPad changes it, so nothing here turns it back on.
 */
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Commands;

namespace VRMeeting
{
    /// <summary>
    /// The controllers' hot keys: the commands registered on the app-menu button run when a controller's button is
    /// pressed, for the hand they are registered for. The touchpad's hot keys can be turned off.
    /// </summary>
    public class VRMeetingControllerHotKeyManager : MonoBehaviour
    {
        public static VRMeetingControllerHotKeyManager instance;

        /// <summary>
        /// This is a list, not a set: registering the same command and hand twice runs that command
        /// twice per press, and Remove takes out only the first matching pair.
        /// </summary>
        private readonly List<KeyValuePair<Command, Command.TriggerHand>> appMenuButtonCommands = new List<KeyValuePair<Command, Command.TriggerHand>>();

        public bool IsTouchPadEnabled { get; private set; } = true;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            // The static is cleared only while it still points here, so a newer instance that has
            // already set itself stays reachable.
            if (instance == this)
            {
                instance = null;
            }
        }

        public void RegisterAppMenuButtonCommand(Command command, Command.TriggerHand triggerHand)
        {
            appMenuButtonCommands.Add(new KeyValuePair<Command, Command.TriggerHand>(command, triggerHand));
        }

        public void UnregisterAppMenuButtonCommand(Command command, Command.TriggerHand triggerHand)
        {
            appMenuButtonCommands.Remove(new KeyValuePair<Command, Command.TriggerHand>(command, triggerHand));
        }

        public void DisableTouchPad()
        {
            Debug.Log("[VRMeetingControllerHotKeyManager][DisableTouchPad]");
            IsTouchPadEnabled = false;
        }

        public void OnLeftAppMenuButtonPressed()
        {
            OnAppMenuButtonPressed(Hand.Left);
        }

        public void OnRightAppMenuButtonPressed()
        {
            OnAppMenuButtonPressed(Hand.RIGHT);
        }

        private void OnAppMenuButtonPressed(Hand hand)
        {
            Debug.Log("[VRMeetingControllerHotKeyManager][OnAppMenuButtonPressed] " + hand);
            Command.TriggerHand pressed = hand == Hand.Left ? Command.TriggerHand.Left : Command.TriggerHand.Right;
            // The loop runs over a copy, so a command may register or unregister commands while it
            // runs without breaking the loop; such changes apply from the next press.
            foreach (KeyValuePair<Command, Command.TriggerHand> registered in appMenuButtonCommands.ToArray())
            {
                if (registered.Value == Command.TriggerHand.Either || registered.Value == pressed)
                {
                    registered.Key.Execute();
                }
            }
        }
    }
}
