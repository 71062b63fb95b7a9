/*
 * Gathers an ID, a multiplayer flag, a collider, a scene object, three button state objects and
 * two lists, all readonly after construction.
 */
using System.Collections.Generic;
using UnityEngine;
using GarveRex.Models;

namespace GarveRex.Events
{
    public class AddInteractButton
    {
        public readonly string uniqueID;
        public readonly bool enableMultiPlayer;
        public readonly BoxCollider boxCollider;
        public readonly GameObject theGameobject;
        public readonly GameObject normalButton;
        public readonly GameObject hoverButton;
        public readonly GameObject pressedButton;
        /// <summary>
        /// Readonly only fixes which list is referenced; items can still be added or removed
        /// through this field or through any other holder of the same list.
        /// </summary>
        public readonly List<InteractReaction> listReaction;
        public readonly List<TimeLineEventModel> listTimeLineEvent;

        /// <summary>
        /// Assigns each argument to its field in order, without validation or copying.
        /// </summary>
        public AddInteractButton(string id, bool multiPlayer, BoxCollider collider, GameObject go, GameObject normal, GameObject hover, GameObject pressed, List<InteractReaction> reactionList, List<TimeLineEventModel> listTimeLineEvent)
        {
            uniqueID = id;
            enableMultiPlayer = multiPlayer;
            boxCollider = collider;
            theGameobject = go;
            normalButton = normal;
            hoverButton = hover;
            pressedButton = pressed;
            listReaction = reactionList;
            this.listTimeLineEvent = listTimeLineEvent;
        }
    }
}
