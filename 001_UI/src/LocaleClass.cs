/*
 * Keeps the selected language and a table that maps each language to its key-to-text dictionary.
 * The static constructor fills the table once, with one fill call per language.
 */
using System.Collections.Generic;

public static partial class Locale
{
    public enum Locales
    {
        Russian,
        English,
        Spanish,
        German,
        French,
        Chinese,
        Polish,
        Brazilian,
        Italian,
        Japanese,
        Korean,
        Turkish,
        Swedish,
        Czech
    }

    /// <summary>
    /// Defaults to English. It is a public mutable field, so any code can switch the language while
    /// the program runs.
    /// </summary>
    public static Locales Current = Locales.English;

    public static readonly Dictionary<Locales, Dictionary<string, string>> Translation = new Dictionary<Locales, Dictionary<string, string>>();
    
    /// <summary>
    /// Runs once, before any static member is first used, so Translation is already filled when it
    /// is first read.
    /// </summary>
    static Locale()
    {
        LocaleEnglish();
        LocaleRussian();
        LocaleGerman();
        LocalePolish();
        LocaleBrazilian();
        LocaleFrench();
        LocaleItalian();
        LocaleSpanish();
        LocaleJapanese();
        LocaleChinese();
        LocaleKorean();
        LocaleTurkish();
        LocaleSwedish();
        LocaleCzech();
    }
}
