/*
 * JSON record for one caption line: speaker fields, a client timestamp, a completion flag,
 * recognizer result fields, a token timestamp and translations. Each property maps to a JSON name
 * equal to its own, and every value except isCompleted is a string or a string dictionary, so
 * durations and offsets travel as text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRARIBEX.Speech
{
    [Serializable]
    public class Caption
    {
        private string _uid;
        private string _userName;
        private string _clientTs;
        /// <summary>
        /// SpeechToSpeechTranslator sets true for final results and false for partial ones; JSON
        /// without the field leaves false.
        /// </summary>
        private bool _isCompleted;
        private string _resultId;
        private string _resultReason;
        private string _text;
        /// <summary>
        /// Copied as text from the recognizer's Duration and Offset entries, with no unit
        /// conversion here.
        /// </summary>
        private string _duration;
        private string _offset;
        private string _tokenTs;
        /// <summary>
        /// Keyed by locale, e.g. "en" → translated text; SpeechToSpeechTranslator stores the
        /// recognizer's dictionary instance itself, not a copy.
        /// </summary>
        private Dictionary<string, string> _translation;

        [JsonProperty(PropertyName = "uid")]
        public string uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        [JsonProperty(PropertyName = "userName")]
        public string userName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        [JsonProperty(PropertyName = "clientTs")]
        public string clientTs
        {
            get { return _clientTs; }
            set { _clientTs = value; }
        }

        [JsonProperty(PropertyName = "isCompleted")]
        public bool isCompleted
        {
            get { return _isCompleted; }
            set { _isCompleted = value; }
        }

        [JsonProperty(PropertyName = "resultId")]
        public string resultId
        {
            get { return _resultId; }
            set { _resultId = value; }
        }

        [JsonProperty(PropertyName = "resultReason")]
        public string resultReason
        {
            get { return _resultReason; }
            set { _resultReason = value; }
        }

        [JsonProperty(PropertyName = "text")]
        public string text
        {
            get { return _text; }
            set { _text = value; }
        }

        [JsonProperty(PropertyName = "duration")]
        public string duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        [JsonProperty(PropertyName = "offset")]
        public string offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        [JsonProperty(PropertyName = "tokenTs")]
        public string tokenTs
        {
            get { return _tokenTs; }
            set { _tokenTs = value; }
        }

        [JsonProperty(PropertyName = "translation")]
        public Dictionary<string, string> translation
        {
            get { return _translation; }
            set { _translation = value; }
        }
    }

}
