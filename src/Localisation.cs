/*
 * Singleton MonoBehaviour that owns the Language assets and the current language. Static calls
 * find it lazily with FindObjectOfType and initialise it. Init tries the device language and then
 * the default. A language is accepted only if it is listed in enabledLanguages and has an asset in
 * languages. If both fail, an empty Language is created. Choosing a language builds its dictionary
 * and raises LanguageDidChange. The static getters for strings, language code and right-to-left
 * all go through the instance.
 */
using System;
using UnityEngine;

public class Localisation : MonoBehaviour
{
    /// <summary>
    /// Raised after the new language is set and its dictionary is built.
    /// </summary>
    public static event Action<SystemLanguage> LanguageDidChange;

    public enum Currency
    {
        USD, MXD, CAD, GBP, EUR, SEK, NOK, DKK,
        AUD, NZD, CNY, JPY, HKD, SGD, TWD, INR,
        IDR, ILS, RUB, SAR, ZAR, TRL, AED
    }

    public Language[] languages;
    public SystemLanguage defaultLanguage;

    public SystemLanguage debugForceLanguage = SystemLanguage.Unknown;

    public Currency debugCurrency;

    public SystemLanguage[] enabledLanguages;

    public static string GetString(string key)
    {
        return Instance.Get(key);
    }

    public static string SafeGetString(string key)
    {
        return Instance.SafeGet(key);
    }

    private static Localisation instance;
    /// <summary>
    /// The first static access can run Init before this object's Awake; the initialised flag then
    /// stops Awake from running it again. If no Localisation exists, the getter returns null.
    /// </summary>
    private static Localisation Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(Localisation)) as Localisation;
                if (instance != null)
                    instance.Init();
            }

            return instance;
        }
    }

    public static bool IsArabic()
    {
        return GetLanguage() == SystemLanguage.Arabic;
    }

    public SystemLanguage[] SpreadsheetLanguageColumnsOrder = new SystemLanguage[] {
        SystemLanguage.English,
        SystemLanguage.Swedish,
        SystemLanguage.French,
        SystemLanguage.German,
        SystemLanguage.Italian,
        SystemLanguage.Spanish,
        SystemLanguage.Japanese,
        SystemLanguage.Korean,
        SystemLanguage.Chinese,
        SystemLanguage.Turkish,
        SystemLanguage.Arabic,
        SystemLanguage.Thai
    };
    
    public bool enabledLoremIpsum = false;
    
    private Language currLanguage;
    
    private bool initialised = false;
    
    public static Language GetCurrLanguage()
    {
        return Instance.currLanguage;
    }

    public static SystemLanguage GetLanguage()
    {
        return Instance.currLanguage.language;
    }

    public static Currency GetDebugCurrency()
    {
        return Instance.debugCurrency;
    }

    public static bool IsLanguageRightToLeft()
    {
        return IsArabic();
    }

    private static bool SetLanguage(SystemLanguage language)
    {
        return Instance.SetLang(language);
    }

    /// <summary>
    /// Any language not listed also maps to "en"; Chinese maps to "zh-Hans".
    /// </summary>
    public static string GetLanguageCode()
    {
        SystemLanguage lang = GetLanguage();
        switch (lang)
        {
            case SystemLanguage.English:
                return "en";
            case SystemLanguage.Korean:
                return "ko";
            case SystemLanguage.Japanese:
                return "ja";
            case SystemLanguage.German:
                return "de";
            case SystemLanguage.Swedish:
                return "sv";
            case SystemLanguage.French:
                return "fr";
            case SystemLanguage.Spanish:
                return "es";
            case SystemLanguage.Italian:
                return "it";
            case SystemLanguage.Chinese:
                return "zh-Hans";
            case SystemLanguage.Turkish:
                return "tr";
            case SystemLanguage.Arabic:
                return "ar";
            case SystemLanguage.Thai:
                return "th";
            default:
                return "en";
        }
    }
    
    // Non-static methods//

    private string Get(string key)
    {
        // The indexer goes through GetValue, so a missing key gives an empty string, just as
        // SafeGet does.
        return currLanguage[key];
    }

    private string SafeGet(string key)
    {
        return currLanguage.SafeGetValue(key);
    }

    private bool IsLangEnabled(SystemLanguage lang)
    {
        foreach (SystemLanguage elang in enabledLanguages)
        {
            if (lang == elang)
            {
                return true;
            }
        }
        return false;
    }

    public bool SetLang(SystemLanguage lang)
    {
        // The language must be enabled and have an asset; the first asset that matches is used,
        // and its dictionary is rebuilt on every switch.
        if (!IsLangEnabled(lang)) { return false; }

        foreach (Language language in languages)
        {
            if (language.language == lang)
            {
                currLanguage = language;
                currLanguage.Initialise();

                // Checked for null because the event may have no subscribers.
                if (LanguageDidChange != null)
                {
                    LanguageDidChange(currLanguage.language);
                }

                return true;
            }
        }

        return false;
    }

    private void Awake()
    {
        if (!initialised)
        {
            Init();
        }
    }

    private void Init()
    {
        initialised = true;
        // Any instance whose Awake runs uninitialised claims the static reference, so a later
        // object replaces an earlier one.
        instance = this;
        DontDestroyOnLoad(gameObject);

        // Short-circuits, so the default language is tried only if the device language fails.
        if (!SetLang(DeviceUtils.GetCurrentLanguage()) &&
            !SetLang(defaultLanguage))
        {
            Debug.LogError("No language available. System [" + DeviceUtils.GetCurrentLanguage() + "] and [" + defaultLanguage + "] do not exist.");           
            // Keeps currLanguage non-null; its language is Unknown, so GetLanguageCode falls back
            // to "en".
            currLanguage = ScriptableObject.CreateInstance<Language>(); 
        }
    }
}
