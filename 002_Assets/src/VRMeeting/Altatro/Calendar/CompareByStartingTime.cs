/*
 * Sorts agenda item objects in ascending order of their session's Unix start time, for example
 * 1000 before 2000; equal starts compare as 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Altatro.Calendar
{
    /// <summary>Orders agenda items by their session's start time.</summary>
    public class CompareByStartingTime : IComparer<GameObject>
    {
        public int Compare(GameObject x, GameObject y)
        {
            return x.GetComponent<CalendarItemData>().dynamicSessionData.sessionStartTime.CompareTo(y.GetComponent<CalendarItemData>().dynamicSessionData.sessionStartTime);
        }
    }
}
