// Stand-in for I2 Localization's LocalizationManager: terms per language code added by the host; a missing text gives back the term itself; switching the language re-localizes live Localize components.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static readonly Dictionary<string, Dictionary<string, string>> s_Terms = new Dictionary<string, Dictionary<string, string>>();
        static string s_Code = "en";

        static LocalizationManager() { EngineLoop.ResetHook += () => { s_Terms.Clear(); s_Code = "en"; }; }

        public static string CurrentLanguageCode
        {
            get => s_Code;
            set { s_Code = value; foreach (var localize in Object.FindObjectsOfType<Localize>()) localize.OnLocalize(true); }
        }

        // Host side: load texts.
        public static void AddTerm(string languageCode, string term, string text)
        {
            if (!s_Terms.TryGetValue(languageCode, out var texts)) s_Terms[languageCode] = texts = new Dictionary<string, string>();
            texts[term] = text;
        }

        // The RTL and parameter options are accepted and ignored; overrideLanguage is a language code.
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            if (Term == null) return null;
            var code = overrideLanguage ?? s_Code;
            return code != null && s_Terms.TryGetValue(code, out var texts) && texts.TryGetValue(Term, out var text) ? text : Term;
        }
    }
}
