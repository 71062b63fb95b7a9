/*
 * Fills one agenda row from a dynamic session: the start and end times as local 24-hour clock
 * text, and the room ID.
 */
using System;
using TMPro;
using UnityEngine;
using VRMeeting.Altatro.Calendar;

namespace VRMeeting.Altatro.Bulletin
{
    /// <summary>A session on a space's agenda: its time (local) and its room.</summary>
    public class AltatroBulletinAgendaItemView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI timeText;
        [SerializeField] private TextMeshProUGUI roomText;

        public void SetUi(AltatroBulletinAgendaController agendaController, CalendarItemData itemData)
        {
            // Session times are Unix seconds, and LocalDateTime converts them to the device's time
            // zone. For example, 0 shows as "08:00" on a UTC+8 device.
            DateTime start = DateTimeOffset.FromUnixTimeSeconds(itemData.dynamicSessionData.sessionStartTime).LocalDateTime;
            DateTime end = DateTimeOffset.FromUnixTimeSeconds(itemData.dynamicSessionData.sessionEndTime).LocalDateTime;
            timeText.text = start.ToString("HH:mm") + " - " + end.ToString("HH:mm");
            roomText.text = itemData.dynamicSessionData.dynamicRoomId;
        }
    }
}
