/*
 * Two JSON envelopes with the same code, reason and result fields: Response reads result as one
 * string, ResponseArray as a list of strings. A payload whose result is a JSON array has to go to
 * ResponseArray, because Newtonsoft throws when reading an array into the string Result.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRARIBEX.Speech
{
    [Serializable]
    class Response
    {
        private int _code;
        private String _reason;
        private String _result;

        /// <summary>
        /// A payload without a code leaves Code at 0, the same value as ErrorCode.Success.
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public int Code
        {
            get { return _code; }
            set { _code = value; }
        }

        [JsonProperty(PropertyName = "reason")]
        public String Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }

        [JsonProperty(PropertyName = "result")]
        public String Result
        {
            get { return _result; }
            set { _result = value; }
        }
    }
    /// <summary>
    /// For example, result ["a","b"] gives a Result list of two entries; without a result field the
    /// list stays null.
    /// </summary>
    class ResponseArray
    {
        private int _code;
        private String _reason;
        private List<String> _result;

        [JsonProperty(PropertyName = "code")]
        public int Code
        {
            get { return _code; }
            set { _code = value; }
        }

        [JsonProperty(PropertyName = "reason")]
        public String Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }

        [JsonProperty(PropertyName = "result")]
        public List<String> Result
        {
            get { return _result; }
            set { _result = value; }
        }
    }
}
