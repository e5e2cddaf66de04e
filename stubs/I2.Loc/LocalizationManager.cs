// Stand-in for I2 Localization's LocalizationManager: terms per language code added by the host; a missing text gives back the term itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static readonly Dictionary<string, Dictionary<string, string>> s_Terms = new Dictionary<string, Dictionary<string, string>>();
        static readonly Dictionary<string, string> s_NameByCode = new Dictionary<string, string>
        {
            ["en"] = "English", ["fr"] = "French", ["it"] = "Italian", ["pl"] = "Polish", ["ru"] = "Russian", ["uk"] = "Ukrainian",
            ["es"] = "Spanish", ["de"] = "German", ["ko"] = "Korean", ["hu"] = "Hungarian", ["ja"] = "Japanese", ["zh-CN"] = "Chinese (Simplified)",
        };
        static string s_Code = "en";

        public static event Action OnLocalizeEvent;

        public static string CurrentLanguageCode
        {
            get => s_Code;
            set { s_Code = value; OnLocalizeEvent?.Invoke(); }
        }

        public static string CurrentLanguage
        {
            get => s_Code != null && s_NameByCode.TryGetValue(s_Code, out var name) ? name : s_Code;
            set => CurrentLanguageCode = CodeOf(value);
        }

        static string CodeOf(string language)
        {
            foreach (var pair in s_NameByCode) if (pair.Value == language) return pair.Key;
            return language;
        }

        // Host side: load or clear texts.
        public static void AddTerm(string languageCode, string term, string text)
        {
            if (!s_Terms.TryGetValue(languageCode, out var texts)) s_Terms[languageCode] = texts = new Dictionary<string, string>();
            texts[term] = text;
        }
        public static void ClearTerms() => s_Terms.Clear();

        // The RTL and parameter options are accepted and ignored; overrideLanguage may be a name or a code.
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            if (Term == null) return null;
            var code = overrideLanguage != null ? CodeOf(overrideLanguage) : s_Code;
            return code != null && s_Terms.TryGetValue(code, out var texts) && texts.TryGetValue(Term, out var text) ? text : Term;
        }
    }
}
