// Stand-in for the SmartLocalization package: LanguageManager reading the language files shipped under Resources/Localization.
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        private const string DefaultLanguage = "en-US";

        private static LanguageManager instance;

        private readonly Dictionary<string, string> languageDatabase = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                    instance.ChangeLanguage(DefaultLanguage);
                }
                return instance;
            }
        }

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public void ChangeLanguage(string languageCode)
        {
            TextAsset languageFile = Resources.Load<TextAsset>("Localization/Language." + languageCode);
            if (languageFile == null)
            {
                Debug.LogError("[LanguageManager][ChangeLanguage] no language file for " + languageCode);
                return;
            }
            languageDatabase.Clear();
            foreach (XElement data in XDocument.Parse(languageFile.text).Root.Elements("data"))
            {
                languageDatabase[(string)data.Attribute("name")] = (string)data.Element("value");
            }
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
        }

        public string GetTextValue(string key)
        {
            string value;
            return languageDatabase.TryGetValue(key, out value) ? value : null;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
