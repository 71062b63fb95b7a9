/*
 * Declares payload classes for the parts of a custom scene. Each carries the scene object it
 * concerns in theGameobject, plus the data that part needs, all in readonly fields set once by its
 * constructor. readonly fixes only the field: a passed list stays the caller's own instance, so
 * later changes to that list show through the payload.
 */
using System.Collections.Generic;
using UnityEngine;
using GarveRex.Models;

namespace GarveRex.Events
{
    /// <summary>
    /// Carries only the object. AddNonTeleportArea, AddBigScreen and AddSubRegion have the same
    /// shape, so the type alone tells them apart.
    /// </summary>
    public class AddTeleportArea
    {
        public readonly GameObject theGameobject;

        public AddTeleportArea(GameObject go)
        {
            theGameobject = go;
        }
    }

    public class AddNonTeleportArea
    {
        public readonly GameObject theGameobject;

        public AddNonTeleportArea(GameObject go)
        {
            theGameobject = go;
        }
    }

    public class AddSpawLocation
    {
        public readonly GameObject theGameobject;
        /// <summary>
        /// The spawn entries are kept exactly as given; nothing here rejects an empty or null list.
        /// </summary>
        public readonly List<SpawInfo> listSpawInfo;

        public AddSpawLocation(GameObject go, List<SpawInfo> spawInfoList)
        {
            theGameobject = go;
            listSpawInfo = spawInfoList;
        }
    }

    public class AddBigScreen
    {
        public readonly GameObject theGameobject;

        public AddBigScreen(GameObject go)
        {
            theGameobject = go;
        }
    }

    public class AddSeat
    {
        public readonly GameObject theGameobject;
        /// <summary>
        /// The seat objects passed with theGameobject, held as the same list.
        /// </summary>
        public readonly List<GameObject> listSeat;

        public AddSeat(GameObject go, List<GameObject> seatList)
        {
            theGameobject = go;
            listSeat = seatList;
        }
    }

    public class AddChairStyle
    {
        public readonly GameObject theGameobject;
        /// <summary>
        /// Chair entries, each pairing a regionId with a ChairStyleType.
        /// </summary>
        public readonly List<ChairStyle> listChairStyle;

        public AddChairStyle(GameObject go, List<ChairStyle> chairStyleList)
        {
            theGameobject = go;
            listChairStyle = chairStyleList;
        }
    }

    public class AddSubRegion
    {
        public readonly GameObject theGameobject;

        public AddSubRegion(GameObject go)
        {
            theGameobject = go;
        }
    }

    public class AddRoomSoundSetting
    {
        public readonly GameObject theGameobject;
        /// <summary>
        /// An AudioSource passed alongside the list of region settings; either may be null, since
        /// nothing here checks.
        /// </summary>
        public readonly AudioSource theDefaultAudio;
        public readonly List<AudioRegionSetting> listAudioRegionSetting;

        public AddRoomSoundSetting(GameObject go, AudioSource defaultAudio, List<AudioRegionSetting> audioRegionSettingList)
        {
            theGameobject = go;
            theDefaultAudio = defaultAudio;
            listAudioRegionSetting = audioRegionSettingList;
        }
    }

    public class AddPortalButton
    {
        /// <summary>
        /// Unsigned, so never negative; it is passed through unchanged.
        /// </summary>
        public readonly uint deepLinkTagId;
        public readonly GameObject theGameobject;
        public readonly GameObject portalObject;
        /// <summary>
        /// Three state objects for normal, hover and pressed come first, then three more prefixed
        /// with opened. The constructor takes them in that same order, so swapped arguments swap
        /// states without any error.
        /// </summary>
        public readonly GameObject normalButton;
        public readonly GameObject hoverButton;
        public readonly GameObject pressedButton;
        public readonly GameObject openedNormalButton;
        public readonly GameObject openedHoverButton;
        public readonly GameObject openedPressedButton;

        public AddPortalButton(uint tagId, GameObject go, GameObject portal, GameObject normal, GameObject hover, GameObject pressed, GameObject openedNormal, GameObject openedHover, GameObject openedPressed)
        {
            deepLinkTagId = tagId;
            theGameobject = go;
            portalObject = portal;
            normalButton = normal;
            hoverButton = hover;
            pressedButton = pressed;
            openedNormalButton = openedNormal;
            openedHoverButton = openedHover;
            openedPressedButton = openedPressed;
        }
    }

    public class AddTransferButton
    {
        public readonly GameObject theGameobject;
        /// <summary>
        /// Like AddPortalButton, but without the tag id or the opened set: one destination object
        /// and three state objects.
        /// </summary>
        public readonly GameObject destinationObject;
        public readonly GameObject normalButton;
        public readonly GameObject hoverButton;
        public readonly GameObject pressedButton;

        public AddTransferButton(GameObject go, GameObject destination, GameObject normal, GameObject hover, GameObject pressed)
        {
            theGameobject = go;
            destinationObject = destination;
            normalButton = normal;
            hoverButton = hover;
            pressedButton = pressed;
        }
    }
}
