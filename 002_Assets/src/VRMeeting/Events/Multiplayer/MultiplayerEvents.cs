/*
 * Event classes for multiplayer room changes: connecting to a server, the local and other players
 * joining or leaving, and messages from room members that close content, publish a note, rename a
 * user, update permanent-window status, pass content-window messages, or show and unshare shared
 * 3D models. Each keeps its data in readonly fields set once by its constructor, and several carry
 * no data at all.
 */
using UnityEngine;
using VRMeeting.Users;

namespace VRMeeting.Events.Multiplayer
{
    public class ConnectedToServerEvent
    {
        /// <summary>
        /// The connected server's id as an int; nothing here limits its range.
        /// </summary>
        public readonly int serverId;

        public ConnectedToServerEvent(int serverId)
        {
            this.serverId = serverId;
        }
    }

    public class PlayerJoinedRoomEvent
    {
        public readonly bool isDeviceResume;

        public PlayerJoinedRoomEvent(bool isDeviceResume)
        {
            this.isDeviceResume = isDeviceResume;
        }
    }

    /// <summary>
    /// Carries nothing; PlayerReJoinedRoomEvent, below, is the separate notice for joining again
    /// after losing the room.
    /// </summary>
    public class PlayerLeftRoomEvent
    {
    }

    /// <summary>The local player joined the room again after losing it.</summary>
    public class PlayerReJoinedRoomEvent
    {
    }

    /// <summary>
    /// Carries no data, unlike OtherPlayerLeftRoomEvent, which hands over the User who left; a
    /// listener wanting the newcomer has to find them some other way.
    /// </summary>
    public class OtherPlayerJoinedRoomEvent
    {
    }

    public class OtherPlayerLeftRoomEvent
    {
        public readonly User user;

        public OtherPlayerLeftRoomEvent(User user)
        {
            this.user = user;
        }
    }

    public class VRMeetingMultiplayerScreenCloseEvent
    {
    }

    public class VRMeetingMultiplayerClosePptEvent
    {
        /// <summary>
        /// The close events for ppt, mov and pic, and the public-note event, share this shape: only
        /// the sending player's id, kept as a string.
        /// </summary>
        public readonly string senderPlayerId;

        public VRMeetingMultiplayerClosePptEvent(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
        }
    }

    public class VRMeetingMultiplayerCloseMovEvent
    {
        public readonly string senderPlayerId;

        public VRMeetingMultiplayerCloseMovEvent(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
        }
    }

    public class VRMeetingMultiplayerClosePicEvent
    {
        public readonly string senderPlayerId;

        public VRMeetingMultiplayerClosePicEvent(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
        }
    }

    public class VRMeetingMultiplayerPublicNoteEvent
    {
        public readonly string senderPlayerId;

        public VRMeetingMultiplayerPublicNoteEvent(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
        }
    }

    /// <summary>A user's name changed in the room.</summary>
    public class VRMeetingMultiplayerUpdateUserNameEvent
    {
        public readonly string senderPlayerId;
        public readonly string userName;

        public VRMeetingMultiplayerUpdateUserNameEvent(string senderPlayerId, string userName)
        {
            this.senderPlayerId = senderPlayerId;
            this.userName = userName;
        }
    }

    /// <summary>The room's permanent-window status (FileRoomData.permanentPublicWindows) changed.</summary>
    public class VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent
    {
    }

    /// <summary>A content-window message from a room member (publish, scale, transform, request control): the message's code and content.</summary>
    public class VRMeetingMultiplayerNORVATECContentWindowEvent
    {
        public readonly VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode code;
        public readonly string senderPlayerId;
        /// <summary>
        /// readonly fixes only the array reference: the array is stored as passed, so whoever
        /// raised the event and every listener share the same elements and can change them.
        /// </summary>
        public readonly object[] content;

        public VRMeetingMultiplayerNORVATECContentWindowEvent(VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode code, string senderPlayerId, object[] content)
        {
            this.code = code;
            this.senderPlayerId = senderPlayerId;
            this.content = content;
        }
    }

    /// <summary>A shared 3D model of the room to show: where it is kept, who shares it and how it is placed.</summary>
    public class VRMeetingMultiplayerPlay3DModelEvent
    {
        public readonly string senderPlayerId;
        public readonly string fileId;
        public readonly string underFolder;
        public readonly string objectName;
        public readonly bool isOriginalModel;
        /// <summary>
        /// Co-owners come here as a string array, not as the comma-separated string
        /// PublishedContentWindowData keeps, so converting between the two needs a split or a join.
        /// </summary>
        public readonly string[] coOwnerIds;
        public readonly bool isPublishedByRoomCreator;
        /// <summary>
        /// Vector3 and Quaternion are structs, so position, rotation and scale are copies fixed at
        /// construction, unlike the array fields.
        /// </summary>
        public readonly Vector3 position;
        public readonly Quaternion rotation;
        public readonly Vector3 scale;
        public readonly string[] areaKeys;
        public readonly string[] urls;
        public readonly string cdnUrl;
        public readonly string polygonStreamingUrl;
        public readonly bool isVisible;
        public readonly bool isLocked;
        public readonly bool isAutoRotating;
        public readonly long createTimeStamp;
        public readonly string ownerName;
        public readonly long lastWriteTimeStamp;
        /// <summary>
        /// The model's record id; VRMeetingMultiplayerUnShare3DModelEvent names the model to take
        /// off by the same kind of int id.
        /// </summary>
        public readonly int id;

        /// <summary>
        /// The 21 parameters are positional and many neighbours share a type (strings, bools,
        /// longs), so a swapped argument still compiles; keep call sites in this exact order.
        /// </summary>
        public VRMeetingMultiplayerPlay3DModelEvent(string senderPlayerId, string fileId, string underFolder, string objectName, bool isOriginalModel,
            string[] coOwnerIds, bool isPublishedByRoomCreator, Vector3 position, Quaternion rotation, Vector3 scale, string[] areaKeys, string[] urls,
            string cdnUrl, string polygonStreamingUrl, bool isVisible, bool isLocked, bool isAutoRotating, long createTimeStamp, string ownerName,
            long lastWriteTimeStamp, int id)
        {
            this.senderPlayerId = senderPlayerId;
            this.fileId = fileId;
            this.underFolder = underFolder;
            this.objectName = objectName;
            this.isOriginalModel = isOriginalModel;
            this.coOwnerIds = coOwnerIds;
            this.isPublishedByRoomCreator = isPublishedByRoomCreator;
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
            this.areaKeys = areaKeys;
            this.urls = urls;
            this.cdnUrl = cdnUrl;
            this.polygonStreamingUrl = polygonStreamingUrl;
            this.isVisible = isVisible;
            this.isLocked = isLocked;
            this.isAutoRotating = isAutoRotating;
            this.createTimeStamp = createTimeStamp;
            this.ownerName = ownerName;
            this.lastWriteTimeStamp = lastWriteTimeStamp;
            this.id = id;
        }
    }

    /// <summary>A room member took a shared 3D model (its record id) off the room.</summary>
    public class VRMeetingMultiplayerUnShare3DModelEvent
    {
        public readonly int id;

        public VRMeetingMultiplayerUnShare3DModelEvent(int id)
        {
            this.id = id;
        }
    }
}
