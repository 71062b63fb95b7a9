/*
 * Pairs an ID and a scene object with a list of InteractReaction items; the list reference is
 * stored as passed, so later changes to that list show here.
 */
using System.Collections.Generic;
using UnityEngine;
using GarveRex.Models;

namespace GarveRex.Events
{
    public class AddTimeLineEvent
    {
        public readonly string uniqueID;
        public readonly GameObject theGameobject;
        public readonly List<InteractReaction> listReaction;

        public AddTimeLineEvent(string id, GameObject go, List<InteractReaction> reactionList)
        {
            uniqueID = id;
            theGameobject = go;
            listReaction = reactionList;
        }
    }
}
