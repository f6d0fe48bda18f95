using System.Collections.Generic;

public static partial class Locale
{
    /// <summary>
    /// No translated text exists for these languages: each table is a copy of the English one
    /// with its own Steam language code and the language's own name.
    /// </summary>
    static void LocaleCopy(Locales locale, string steamId, string localeName)
    {
        Translation[locale] = new Dictionary<string, string>(Translation[Locales.English]);
        Translation[locale]["STEAM_ID"] = steamId;
        Translation[locale]["LocaleName"] = localeName;
    }

    static void LocaleGerman() => LocaleCopy(Locales.German, "german", "Deutsch");
    static void LocalePolish() => LocaleCopy(Locales.Polish, "polish", "Polski");
    static void LocaleBrazilian() => LocaleCopy(Locales.Brazilian, "brazilian", "Português (Brasil)");
    static void LocaleFrench() => LocaleCopy(Locales.French, "french", "Français");
    static void LocaleItalian() => LocaleCopy(Locales.Italian, "italian", "Italiano");
    static void LocaleSpanish() => LocaleCopy(Locales.Spanish, "spanish", "Español");
    static void LocaleJapanese() => LocaleCopy(Locales.Japanese, "japanese", "日本語");
    static void LocaleKorean() => LocaleCopy(Locales.Korean, "koreana", "한국어");
    static void LocaleTurkish() => LocaleCopy(Locales.Turkish, "turkish", "Türkçe");
    static void LocaleSwedish() => LocaleCopy(Locales.Swedish, "swedish", "Svenska");
    static void LocaleCzech() => LocaleCopy(Locales.Czech, "czech", "Čeština");
}
