/*
 * String-keyed settings store whose key set is fixed by the constructor; setProperty changes only
 * those keys, getProperty reads them, and checkProperty compares a stored value with an expected
 * one.
 */
using System;
using System.Collections.Generic;

namespace BRARIBEX.Speech
{
    class Properties
    {
        private Dictionary<String, String> prop = new Dictionary<String, String>();

        public Properties()
        {
            prop.Add("microphoneSource", "default");
            prop.Add("silenceDetector", "enable");
            prop.Add("VAD", "enable");
            prop.Add("enableSpeakStatusCaption", "disable");
            prop.Add("CloudSS", "enable");
        }

        /// <summary>
        /// Unknown keys are ignored, so the key set never grows; a null key makes ContainsKey throw
        /// ArgumentNullException, which is caught and logged.
        /// </summary>
        public void setProperty(String key, String value)
        {
            try
            {
                if (prop.ContainsKey(key))
                {
                    prop[key] = value;
                }
            }
            catch (System.ArgumentNullException  e)
            {
                UnityLog.LogError(e.Message);
            }
        }

        /// <summary>
        /// An unknown key returns null; a null key is caught, logged and also yields null.
        /// </summary>
        public String getProperty(String key)
        {
            String result = null;

            try
            {
                prop.TryGetValue(key, out result);
            }
            catch (System.ArgumentNullException  e)
            {
                UnityLog.LogError(e.Message);
            }

            return result;
        }

        /// <summary>
        /// string.Equals treats null as equal to null, so an unknown key checked against null gives
        /// true; with the defaults, checkProperty("VAD", "enable") gives true.
        /// </summary>
        public bool checkProperty(string key, string value)
        {
            return string.Equals(getProperty(key), value) ? true : false;
        }
    }
}
