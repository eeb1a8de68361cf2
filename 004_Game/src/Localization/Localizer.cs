/*
 * The game's texts per language. Reload reads them from the configs' localizations (one XML per
 * language, as the server sends them) or, while no configs are downloaded, from the XML text assets
 * the game ships in Resources/localization. Each XML is
 *   <localization language="EN"><text key="ok" value="OK"/>...</localization>
 * (a text's value may also be the element's content). The chosen language is kept in PlayerPrefs.
 * A key missing in the chosen language is looked up in English, and else shown as the key itself.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    public sealed class Localizer
    {
        private const string PREFS_LANGUAGE = "lclzrlngg";
        private const string DEFAULT_LANGUAGE = "EN";
        private const string RESOURCES_DIR = "localization";

        private static Localizer instance;

        private readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private string language = DEFAULT_LANGUAGE;

        public static Localizer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Localizer();
                    instance.Reload();
                }
                return instance;
            }
        }

        public void Reload()
        {
            texts.Clear();

            string[] languages = Configs.Languages;
            string[] localizations = Configs.Localizations;
            if (languages != null && localizations != null && localizations.Length > 0)
            {
                for (int i = 0; i < localizations.Length && i < languages.Length; i++)
                {
                    AddTexts(languages[i], localizations[i]);
                }
            }
            else
            {
                foreach (var asset in Resources.LoadAll<TextAsset>(RESOURCES_DIR))
                {
                    AddTexts(null, asset.text);
                }
            }

            // The saved language if it is loaded, else English, else the first loaded one.
            string saved = PlayerPrefs.GetString(PREFS_LANGUAGE, language);
            if (texts.ContainsKey(saved))
                language = saved;
            else if (texts.ContainsKey(DEFAULT_LANGUAGE))
                language = DEFAULT_LANGUAGE;
            else
                foreach (var loaded in texts.Keys) { language = loaded.ToUpperInvariant(); break; }
        }

        private void AddTexts(string languageName, string xml)
        {
            try
            {
                XElement root = XDocument.Parse(xml).Root;
                languageName = languageName ?? (string)root.Attribute("language") ?? DEFAULT_LANGUAGE;

                Dictionary<string, string> table;
                if (!texts.TryGetValue(languageName, out table))
                {
                    texts[languageName] = table = new Dictionary<string, string>();
                }

                foreach (XElement text in root.Descendants())
                {
                    string key = (string)text.Attribute("key");
                    if (key != null)
                    {
                        table[key] = (string)text.Attribute("value") ?? text.Value;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorF("Can't read localization {0}: {1}", languageName, e.Message);
            }
        }

        public string GetLanguage()
        {
            return language;
        }

        public void SetLanguage(string language)
        {
            if (language == null || !texts.ContainsKey(language))
            {
                Debug.LogWarningF("Language {0} is not loaded", language);
                return;
            }

            this.language = language.ToUpperInvariant();
            PlayerPrefs.SetString(PREFS_LANGUAGE, this.language);
            PlayerPrefs.Save();
        }

        private bool TryGetText(string key, out string text)
        {
            Dictionary<string, string> table;
            if (key != null
                && ((texts.TryGetValue(language, out table) && table.TryGetValue(key, out text))
                    || (texts.TryGetValue(DEFAULT_LANGUAGE, out table) && table.TryGetValue(key, out text))))
            {
                return true;
            }

            text = key;
            return false;
        }

        public string Localize(string key)
        {
            string text;
            TryGetText(key, out text);
            return text;
        }

        /// <summary>
        /// Gives the text of the key filled with the arguments; false when the key is unknown (the
        /// text is then the key itself) or the text does not fit the arguments (it is then unfilled).
        /// </summary>
        public bool LocalizeAndFormat(string key, out string text, params object[] args)
        {
            bool found = TryGetText(key, out text);
            if (args != null && args.Length > 0 && text != null)
            {
                try
                {
                    text = string.Format(text, args);
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            return found;
        }

        public static void LocalizeAndShow(Text label, string key, params object[] args)
        {
            string text;
            Instance.LocalizeAndFormat(key, out text, args);
            label.text = text;
        }
    }
}
