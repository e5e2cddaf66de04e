/*
 * Builds a language picker and switches the game's language from it. Set gives each wired button
 * its localized upper-case language name, a translated "ON" marker when that button's code equals
 * the shared languageTag (an empty string otherwise), and a click handler. Each handler writes its
 * code to languageTag, saves it through PlayerPrefsController, switches LocalizationManager to it
 * and then calls Set again. That last call relabels every button in the new language and moves the
 * marker.
 */
using System;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;

public class LanguagePopupSetter : BasicPopupSetter
{
    [SerializeField]
    private SaveItem chineseSimplifiedButton;
    [SerializeField]
    private SaveItem englishButton;
    [SerializeField]
    private SaveItem frenchButton;
    [SerializeField]
    private SaveItem germanButton;
    [SerializeField]
    private SaveItem hungarianButton;
    [SerializeField]
    private SaveItem italianButton;
    [SerializeField]
    private SaveItem japaneseButton;
    [SerializeField]
    private SaveItem koreanButton;
    [SerializeField]
    private SaveItem polishButton;
    [SerializeField]
    private SaveItem russianButton;
    [SerializeField]
    private SaveItem ukrainianButton;
    [SerializeField]
    private SaveItem spanishButton;

    /// <summary>
    /// Shared ScriptableObject variable holding the current language code. Set reads it to place
    /// the "ON" marker, and the click handlers write it.
    /// </summary>
    [SerializeField]
    private StringVariable languageTag;

    /// <summary>
    /// Each button is skipped when it is null, so a popup can wire any subset of the twelve
    /// languages. The code comparison is exact and case-sensitive: with languageTag "fr", only
    /// frenchButton gets the translated ON text. A value such as "fr-FR" or "FR" marks no button at
    /// all.
    /// </summary>
    public void Set()
    {
        if (chineseSimplifiedButton != null)
        {
            chineseSimplifiedButton.Set(LocalizationManager.GetTranslation("Languages/CHINESE (SIMPLIFIED)").ToUpper(), string.Equals(languageTag.Value, "zh-CN") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionChineseSimplified, null);
        }
        if (englishButton != null)
        {
            englishButton.Set(LocalizationManager.GetTranslation("Languages/ENGLISH").ToUpper(), string.Equals(languageTag.Value, "en") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionEnglish, null);
        }
        if (frenchButton != null)
        {
            frenchButton.Set(LocalizationManager.GetTranslation("Languages/FRENCH").ToUpper(), string.Equals(languageTag.Value, "fr") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionFrench, null);
        }
        if (germanButton != null)
        {
            germanButton.Set(LocalizationManager.GetTranslation("Languages/GERMAN").ToUpper(), string.Equals(languageTag.Value, "de") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionGerman, null);
        }
        if (hungarianButton != null)
        {
            hungarianButton.Set(LocalizationManager.GetTranslation("Languages/HUNGARIAN").ToUpper(), string.Equals(languageTag.Value, "hu") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionHungarian, null);
        }
        if (italianButton != null)
        {
            italianButton.Set(LocalizationManager.GetTranslation("Languages/ITALIAN").ToUpper(), string.Equals(languageTag.Value, "it") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionItalian, null);
        }
        if (japaneseButton != null)
        {
            japaneseButton.Set(LocalizationManager.GetTranslation("Languages/JAPANESE").ToUpper(), string.Equals(languageTag.Value, "ja") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionJapanese, null);
        }
        if (koreanButton != null)
        {
            koreanButton.Set(LocalizationManager.GetTranslation("Languages/KOREAN").ToUpper(), string.Equals(languageTag.Value, "ko") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionKorean, null);
        }
        if (polishButton != null)
        {
            polishButton.Set(LocalizationManager.GetTranslation("Languages/POLISH").ToUpper(), string.Equals(languageTag.Value, "pl") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionPolish, null);
        }
        if (russianButton != null)
        {
            russianButton.Set(LocalizationManager.GetTranslation("Languages/RUSSIAN").ToUpper(), string.Equals(languageTag.Value, "ru") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionRussian, null);
        }
        if (ukrainianButton != null)
        {
            ukrainianButton.Set(LocalizationManager.GetTranslation("Languages/UKRAINIAN").ToUpper(), string.Equals(languageTag.Value, "uk") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionUkrainian, null);
        }
        if (spanishButton != null)
        {
            spanishButton.Set(LocalizationManager.GetTranslation("Languages/SPANISH").ToUpper(), string.Equals(languageTag.Value, "es") ? LocalizationManager.GetTranslation("ON").ToUpper() : string.Empty, PassToFunctionSpanish, null);
        }
    }

    /// <summary>
    /// The order matters. languageTag must change before Set so the marker moves, and
    /// CurrentLanguageCode must change before Set so the button names come back already translated
    /// into the chosen language.
    /// </summary>
    private void PassToFunctionChineseSimplified()
    {
        languageTag.Value = "zh-CN";
        // Persists the choice so it can be restored on a later run; the handlers below repeat
        // these same three steps.
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        // Rebuilds every button label and the marker for the new state.
        Set();
    }

    /// <summary>
    /// Same steps as the handler above, with code "en".
    /// </summary>
    private void PassToFunctionEnglish()
    {
        languageTag.Value = "en";
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        Set();
    }

    /// <summary>
    /// Same steps with code "fr".
    /// </summary>
    private void PassToFunctionFrench()
    {
        languageTag.Value = "fr";
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        Set();
    }

    /// <summary>
    /// Same steps with code "de".
    /// </summary>
    private void PassToFunctionGerman()
    {
        languageTag.Value = "de";
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        Set();
    }

    /// <summary>
    /// Same steps with code "hu".
    /// </summary>
    private void PassToFunctionHungarian()
    {
        languageTag.Value = "hu";
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        Set();
    }

    /// <summary>
    /// Same steps with code "it".
    /// </summary>
    private void PassToFunctionItalian()
    {
        languageTag.Value = "it";
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        Set();
    }

    /// <summary>
    /// Same steps with code "ja".
    /// </summary>
    private void PassToFunctionJapanese()
    {
        languageTag.Value = "ja";
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        Set();
    }

    /// <summary>
    /// Same steps with code "ko".
    /// </summary>
    private void PassToFunctionKorean()
    {
        languageTag.Value = "ko";
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        Set();
    }

    /// <summary>
    /// Same steps with code "pl".
    /// </summary>
    private void PassToFunctionPolish()
    {
        languageTag.Value = "pl";
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        Set();
    }

    /// <summary>
    /// Same steps with code "ru".
    /// </summary>
    private void PassToFunctionRussian()
    {
        languageTag.Value = "ru";
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        Set();
    }

    /// <summary>
    /// Same steps with code "uk".
    /// </summary>
    private void PassToFunctionUkrainian()
    {
        languageTag.Value = "uk";
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        Set();
    }

    /// <summary>
    /// Same steps with code "es".
    /// </summary>
    private void PassToFunctionSpanish()
    {
        languageTag.Value = "es";
        PlayerPrefsController.SetLanguage(languageTag.Value);
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
        Set();
    }
}
