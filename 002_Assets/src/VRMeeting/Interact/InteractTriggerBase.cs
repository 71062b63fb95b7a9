/*
 * Collects reactions and timeline events in the order they are added. When a subclass calls
 * Trigger, it replays them in that order: first every reaction, then every timeline start or stop.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>What a custom scene's button or area trigger sets off: its reactions, then the timelines it starts or stops.</summary>
    public abstract class InteractTriggerBase : MonoBehaviour
    {
        public string id;

        /// <summary>
        /// Duplicate entries are kept, and each entry runs once per Trigger.
        /// </summary>
        private readonly List<(InteractReactionBase reaction, bool execute)> reactions = new List<(InteractReactionBase, bool)>();
        private readonly List<(GameObject timeLineObject, bool startEvent)> timeLineEvents = new List<(GameObject, bool)>();

        public void AddReaction(InteractReactionBase reaction, bool execute)
        {
            reactions.Add((reaction, execute));
        }

        public void AddTimeLineEvent(GameObject timeLineObject, bool startEvent)
        {
            timeLineEvents.Add((timeLineObject, startEvent));
        }

        protected void Trigger()
        {
            Debug.Log("[" + GetType().Name + "][Trigger] " + id);
            foreach ((InteractReactionBase reaction, bool execute) in reactions)
            {
                reaction.React(execute);
            }
            foreach ((GameObject timeLineObject, bool startEvent) in timeLineEvents)
            {
                // Each timeline object must carry a TimeLineEventController, since its start or
                // stop is called directly.
                TimeLineEventController timeLine = timeLineObject.GetComponent<TimeLineEventController>();
                if (startEvent)
                {
                    // Starting a timeline that is already running restarts it from its first
                    // reaction, because StartTimeLine stops any current run first.
                    timeLine.StartTimeLine();
                }
                else
                {
                    timeLine.StopTimeLine();
                }
            }
        }
    }
}
