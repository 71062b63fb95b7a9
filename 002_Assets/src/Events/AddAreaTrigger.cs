/*
 * Immutable bundle of an ID, a scene object, two radii and two lists, filled once by the
 * constructor and read through public readonly fields.
 */
using System.Collections.Generic;
using UnityEngine;
using GarveRex.Models;

namespace GarveRex.Events
{
    public class AddAreaTrigger
    {
        public readonly string uniqueID;
        public readonly GameObject theGameobject;
        public readonly float triggerRadius;
        public readonly float resetRadius;
        public readonly List<InteractReaction> listReaction;
        public readonly List<TimeLineEventModel> listTimeLineEvent;

        /// <summary>
        /// Stores each argument as given with no checks, so nulls and any ordering of the two radii
        /// are kept, and the lists are shared by reference, not copied.
        /// </summary>
        public AddAreaTrigger(string id, GameObject go, float triggerRad, float resetRad, List<InteractReaction> reactionList, List<TimeLineEventModel> listTimeLineEvent)
        {
            uniqueID = id;
            theGameobject = go;
            triggerRadius = triggerRad;
            resetRadius = resetRad;
            listReaction = reactionList;
            this.listTimeLineEvent = listTimeLineEvent;
        }
    }
}
