/*
 * JSON-serializable meeting settings holding a timezone offset and a list of user strings; each
 * JsonProperty name matches its property name, and userList stays null until it is assigned or
 * read from JSON that contains it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRARIBEX.Speech
{
    [Serializable]
    public class MeetingConfig
    {
        private int _timezoneOffset;
        private List<string> _userList;

        [JsonProperty(PropertyName = "timezoneOffset")]
        public int timezoneOffset
        {
            get { return _timezoneOffset; }
            set { _timezoneOffset = value; }
        }

        [JsonProperty(PropertyName = "userList")]
        public List<string> userList
        {
            get { return _userList; }
            set { _userList = value; }
        }
    }

}
