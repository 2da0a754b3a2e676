/*
 * Holds the current language and its string table. Load picks the stored language, or else one
 * matching the system language, or else "en", and assigns it to language. The setter reads that
 * language's JSON table from resources, saves the choice in KeyValues and notifies
 * OnLanguageChange listeners. Has and Get need a language set first, since strings is null until
 * then.
 */
using System.Collections.Generic;
using BradaLix.Collections;
using UnityEngine;

namespace BradaLix
{
    public static class Localization
    {
        public class Language
        {
            public string name;
            public string official;
            public string greeting;
        }

        public static readonly Dictionary<string, Language> languages;

        static Localization()
        {
            // Keys are the codes stored in KeyValues; official is compared with the system
            // language's enum name.
            languages = new Dictionary<string, Language>
            {
    /*en*/ { "en", new Language { name = "English", official = "English", greeting = "Hello!" } },
    /*ru*/ { "ru", new Language { name = "Русский", official = "Russian", greeting = "Привет!" } },
    /*fr*/ { "fr", new Language { name = "Français", official = "French", greeting = "Salut!" } },
    /*es*/ { "es", new Language { name = "Español", official = "Spanish", greeting = "Hola!"  } }
            };
        }

        /// <summary>
        /// Starts as an empty handler, so Invoke works with no listeners attached.
        /// </summary>
        public static UnityEngine.Events.UnityAction<string> OnLanguageChange = (language) => {};

        private static string cachedLanguage = null;
        private static Dictionary<string, string> strings = null;

        public static string language
        {
            get { return cachedLanguage; }
            set
            {
                // Assigning the current language again reloads nothing and raises no event.
                if(value == cachedLanguage)
                {
                    return;
                }

                cachedLanguage = value;

                TextAsset textAsset = Resources.Load("Texts/Locale/" + value) as TextAsset;
                JSON values = JSON.Parse(textAsset.text);
                strings = new Dictionary<string, string>();

                foreach(string key in values)
                {
                    strings.Add(key, (string)values[key]);
                }

                // Saved so the next Load starts with this language.
                KeyValues.Set("language", value);

                OnLanguageChange.Invoke(value);
            }
        }

        public static void Load()
        {
            string language = KeyValues.Get("language");

            if(string.IsNullOrEmpty(language) || !languages.ContainsKey(language))
            {
                language = "en";

                string systemLanguage = Application.systemLanguage.ToString();

                foreach(string key in languages.Keys)
                {
                    // For example, SystemLanguage.French gives "French", which matches the
                    // official name of "fr".
                    if(key == systemLanguage || languages[key].official == systemLanguage)
                    {
                        language = key;
                        break;
                    }
                }
            }

            Localization.language = language;
        }

        public static bool Has(string name)
        {
            return strings.ContainsKey(name);
        }

        public static string Get(string name)
        {
            if(!strings.ContainsKey(name))
            {
                // A missing key comes back unchanged, so an untranslated title shows its key.
                return name;
            }

            return strings[name];
        }
    }
}
