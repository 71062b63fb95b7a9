using System;
using UnityEngine;

namespace GarveRex.Models
{
    /// <summary>A timeline (an object with a TimeLineEventController) that a button or area trigger starts or stops.</summary>
    [Serializable]
    public class TimeLineEventModel
    {
        public GameObject timeLineObject;
        public bool startEvent;
    }

    [Serializable]
    public class StartTimeLineEvent : TimeLineEventModel
    {
        public StartTimeLineEvent() { startEvent = true; }
    }

    [Serializable]
    public class StopTimeLineEvent : TimeLineEventModel
    {
        public StopTimeLineEvent() { startEvent = false; }
    }
}
