using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>The audio settings that voices take in the room: one default, and one by region where the scene sets it.</summary>
    public class RoomSoundSettingDevice : MonoBehaviour
    {
        [SerializeField] private AudioSource defaultAudioSourceSetting;

        private List<KeyValuePair<string, AudioSource>> regionAudioSourceSettings = new List<KeyValuePair<string, AudioSource>>();

        public void SetCustomSceneDataByVisualScripting(AudioSource defaultSetting, List<KeyValuePair<string, AudioSource>> regionSettings)
        {
            defaultAudioSourceSetting = defaultSetting;
            regionAudioSourceSettings = regionSettings;
        }
    }
}
