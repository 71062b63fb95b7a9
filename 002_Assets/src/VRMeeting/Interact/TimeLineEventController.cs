/*
 * Stores reactions with their offsets in seconds and, once started, runs them in list order from a
 * coroutine. Each reaction waits until its offset has passed since the start. Reactions run in
 * time order only after SortReaction; before that, an entry with a smaller offset placed after a
 * larger one simply runs right after it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>A custom scene's timeline: once started, each reaction acts at its second; stopping ends the run.</summary>
    public class TimeLineEventController : MonoBehaviour
    {
        public string id;

        private List<(InteractReactionBase reaction, bool execute, float time)> reactions = new List<(InteractReactionBase, bool, float)>();
        private Coroutine playing;

        public void AddReaction(InteractReactionBase reaction, bool execute, float time)
        {
            reactions.Add((reaction, execute, time));
        }

        public void SortReaction()
        {
            // OrderBy is stable, so reactions with equal times keep the order in which they were
            // added.
            reactions = reactions.OrderBy(r => r.time).ToList();
        }

        public void StartTimeLine()
        {
            Debug.Log("[TimeLineEventController][StartTimeLine] " + id);
            // Ends any run in progress so that only one coroutine plays at a time.
            StopTimeLine();
            playing = StartCoroutine(Play());
        }

        public void StopTimeLine()
        {
            if (playing != null)
            {
                Debug.Log("[TimeLineEventController][StopTimeLine] " + id);
                StopCoroutine(playing);
                playing = null;
            }
        }

        private IEnumerator Play()
        {
            float startTime = Time.time;
            foreach ((InteractReactionBase reaction, bool execute, float time) in reactions)
            {
                // Polls once per frame. With time 2.5, the reaction fires on the first frame at
                // least 2.5 scaled seconds after start. Several reactions that are due by the same
                // frame all run in that frame.
                while (Time.time - startTime < time)
                {
                    yield return null;
                }
                reaction.React(execute);
            }
            // Clears the handle once every reaction has run, so a later StopTimeLine does nothing.
            playing = null;
        }
    }
}
