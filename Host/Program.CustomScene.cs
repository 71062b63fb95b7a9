// The start's share of the custom scenes (VS1-VS15): the sample custom scene, and the scene's entries that no unit of the repo raises.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonComponent;
using GarveRex.Events;
using GarveRex.Models;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using VRMeeting;
using VRMeeting.Interact;
using VRMeeting.RoomSubregion;
using VRMeeting.Table;
using VRMeeting.Table.FixedChair;
using VRMeeting.Teleport;

namespace Host
{
    public static partial class Program
    {
        /// <summary>What show prints of the parts the custom-scene manager adds to the author's objects.</summary>
        private static readonly Type[] CustomSceneParts =
        {
            typeof(TeleportableObject), typeof(VRMeetingAvatarSpawnInfo), typeof(Table), typeof(ChairHelper), typeof(AvatarChairStyleDevice),
            typeof(SubregionDevice), typeof(RoomSoundSettingDevice), typeof(InteractTriggerBase), typeof(TimeLineEventController), typeof(InteractReactionBase)
        };

        /// <summary>
        /// Loads the custom scene of the room entered (the sample's key, SampleCustomScene): its graphs run when it
        /// starts, and the entries that the Unity side of the sample scene raises are raised here.
        /// </summary>
        private static void LoadCustomScene(string sceneKey)
        {
            Player.Describing -= DescribeCustomScenePart;
            Player.Describing += DescribeCustomScenePart;
            Transform scene = InstantiateNamed("CustomScenes/" + sceneKey, null).transform;
            scene.Find("Model").GetComponent<PolygonStreamingModelData>().sourceURL = BackendUrl + "/files/sample";
            GameObject At(string path) => scene.Find(path).gameObject;
            List<GameObject> Under(string path) => scene.Find(path).Cast<Transform>().Select(child => child.gameObject).ToList();
            EventBus.TriggerEvent(new AddTeleportArea(At("Floor")));
            EventBus.TriggerEvent(new AddSpawLocation(At("SpawnPoints"), Under("SpawnPoints").Select(point => new SpawInfo { go = point, radius = 0.5f }).ToList()));
            EventBus.TriggerEvent(new AddSeat(At("Table"), Under("Table")));
            EventBus.TriggerEvent(new AddSubRegion(At("Regions")));
            EventBus.TriggerEvent(new AddRoomSoundSetting(At("Regions"), At("Regions/DefaultAudio").GetComponent<AudioSource>(),
                new List<AudioRegionSetting> { new AudioRegionSetting { regionId = "Stage", voiceAudioSourceSetting = At("Regions/StageAudio").GetComponent<AudioSource>() } }));
            EventBus.TriggerEvent(new AddTransferButton(At("Transfer"), At("Destination"), At("Transfer/Normal"), At("Transfer/Hover"), At("Transfer/Pressed")));
            EventBus.TriggerEvent(new AddTimeLineEvent("show", At("Show"), new List<InteractReaction>
            {
                new TimeLineHideObject { theObject = At("Props/Banner"), startTime = 3f },
                new TimeLineShowObject { theObject = At("Props/Banner"), startTime = 1f },
                new TimeLinePlayVideo { videoPlayer = At("Props/Screen").GetComponent<VideoPlayer>(), startTime = 2f }
            }));
        }

        private static void DescribeCustomScenePart(GameObject go, StringBuilder line)
        {
            foreach (Component part in go.GetComponents<Component>())
            {
                if (Array.Exists(CustomSceneParts, type => type.IsInstanceOfType(part)))
                {
                    line.Append(" [").Append(part.GetType().Name).Append(part is TeleportableObject teleport ? " " + teleport.CurrentTeleportingTag : "").Append(']');
                }
                else if ((part is AudioSource audio && audio.isPlaying) || (part is VideoPlayer video && video.isPlaying))
                {
                    line.Append(" [").Append(part.GetType().Name).Append(" playing]");
                }
            }
        }
    }
}
