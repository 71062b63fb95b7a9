/*
 * Starts and stops Unity microphone capture, keeping the chosen device name so that StopRecording
 * ends the device StartRecording began.
 */
using UnityEngine;

namespace MicrophoneRecording
{
    /// <summary>Records a microphone device (the first one when none is named) into a looping clip of ten seconds.</summary>
    public static class MicrophoneRecordingManager
    {
        public static string MicrophoneDeviceName { get; private set; } = "";

        public static void StartRecording(string deviceName)
        {
            // A named device skips this check, so a non-empty name goes to Microphone.Start even
            // when no devices are listed.
            if (string.IsNullOrEmpty(deviceName) && Microphone.devices.Length == 0)
            {
                Debug.LogWarning("[MicrophoneRecordingManager][StartRecording] No microphone device available");
                return;
            }
            MicrophoneDeviceName = string.IsNullOrEmpty(deviceName) ? Microphone.devices[0] : deviceName;
            // Looping capture into a ten-second clip at 16000 Hz.
            Microphone.Start(MicrophoneDeviceName, true, 10, 16000);
            Debug.Log("[MicrophoneRecordingManager][StartRecording] " + MicrophoneDeviceName);
        }

        public static void StopRecording()
        {
            Microphone.End(MicrophoneDeviceName);
            Debug.Log("[MicrophoneRecordingManager][StopRecording] " + MicrophoneDeviceName);
        }
    }
}
