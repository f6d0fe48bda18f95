/*
 * Serves localized strings as static read-only properties, one per entry key, grouped by name into
 * Tutorial, Level, Loco, Achievement name and description pairs, Credits, Hotkey, Season and a few
 * single entries. Every getter indexes Locale.Translation twice: first with Locale.Current to pick
 * the current language's table, then with a string literal equal to the property's name to pick
 * the entry. Nothing is cached or written here. The only shared state is those two Locale members,
 * so Current must name a language that Translation holds, and that table must hold the key, before
 * a property is read.
 */
using System.Collections.Generic;

public static partial class Locale
{
    /// <summary>
    /// Locale.Current is read on every access, not once. A language switch therefore changes what
    /// the next read returns. A caller that kept an earlier returned string still holds the old
    /// language's text until it reads the property again.
    /// </summary>
    public static string Tutorial35
    {
        // The outer indexer selects the table for the current language and the inner one selects
        // the entry by key. Neither step has a fallback, default or catch around it, so a language
        // or key the tables lack reaches the caller as whatever those indexers do for a missing
        // entry.
        get { return Locale.Translation[Locale.Current]["Tutorial35"]; }
    }

    /// <summary>
    /// The key is a separate string literal, not derived from the property, so renaming Tutorial36
    /// with a refactoring tool leaves the lookup on "Tutorial36". The literal, not the member name,
    /// is what each language table must contain.
    /// </summary>
    public static string Tutorial36
    {
        get { return Locale.Translation[Locale.Current]["Tutorial36"]; }
    }

    /// <summary>
    /// There is no setter. This text changes only when the translation data or Locale.Current
    /// changes, never by assigning to the property.
    /// </summary>
    public static string Tutorial37
    {
        get { return Locale.Translation[Locale.Current]["Tutorial37"]; }
    }

    /// <summary>
    /// If the table entry itself holds null, the getter returns null unchanged. No empty-string
    /// substitution or other replacement is applied on the way out.
    /// </summary>
    public static string Tutorial38
    {
        get { return Locale.Translation[Locale.Current]["Tutorial38"]; }
    }

    /// <summary>
    /// Worked example: with Locale.Current set to language A, reading Tutorial39 returns
    /// Translation[A]["Tutorial39"]. After Current becomes B, the same read returns
    /// Translation[B]["Tutorial39"] without any other call or refresh.
    /// </summary>
    public static string Tutorial39
    {
        get { return Locale.Translation[Locale.Current]["Tutorial39"]; }
    }

    /// <summary>
    /// The Tutorial properties here run from Tutorial35 to Tutorial53, nineteen independent
    /// lookups. Nothing in this class iterates them or accepts a number, so a caller that needs one
    /// by index must choose the matching property itself.
    /// </summary>
    public static string Tutorial40
    {
        get { return Locale.Translation[Locale.Current]["Tutorial40"]; }
    }

    public static string Tutorial41
    {
        get { return Locale.Translation[Locale.Current]["Tutorial41"]; }
    }

    /// <summary>
    /// Each read costs two indexer lookups because the getter keeps no copy. Code that reads this
    /// text repeatedly pays for both lookups every time, and it also always sees the current
    /// language.
    /// </summary>
    public static string Tutorial42
    {
        get { return Locale.Translation[Locale.Current]["Tutorial42"]; }
    }

    public static string Tutorial43
    {
        get { return Locale.Translation[Locale.Current]["Tutorial43"]; }
    }

    public static string Tutorial44
    {
        get { return Locale.Translation[Locale.Current]["Tutorial44"]; }
    }

    /// <summary>
    /// The returned string is the table's own value as stored. The getter applies no trimming,
    /// formatting or case change, so any spacing or placeholders in the entry reach the caller
    /// exactly as written in the data.
    /// </summary>
    public static string Tutorial45
    {
        get { return Locale.Translation[Locale.Current]["Tutorial45"]; }
    }

    public static string Tutorial46
    {
        get { return Locale.Translation[Locale.Current]["Tutorial46"]; }
    }

    public static string Tutorial47
    {
        get { return Locale.Translation[Locale.Current]["Tutorial47"]; }
    }

    public static string Tutorial48
    {
        get { return Locale.Translation[Locale.Current]["Tutorial48"]; }
    }

    public static string Tutorial49
    {
        get { return Locale.Translation[Locale.Current]["Tutorial49"]; }
    }

    public static string Tutorial50
    {
        get { return Locale.Translation[Locale.Current]["Tutorial50"]; }
    }

    public static string Tutorial51
    {
        get { return Locale.Translation[Locale.Current]["Tutorial51"]; }
    }

    public static string Tutorial52
    {
        get { return Locale.Translation[Locale.Current]["Tutorial52"]; }
    }

    /// <summary>
    /// This is the last Tutorial key here. Nothing generates these members, so another entry needs
    /// its own property with its own literal key, plus a matching entry in every language table the
    /// current language may point at.
    /// </summary>
    public static string Tutorial53
    {
        get { return Locale.Translation[Locale.Current]["Tutorial53"]; }
    }

    /// <summary>
    /// Level keys use the plain decimal number with no padding, so "Level1" and "Level10" are
    /// unrelated entries, not prefix matches. The fifty properties from Level1 to Level50 each pass
    /// their full literal, one entry apiece.
    /// </summary>
    public static string Level1
    {
        get { return Locale.Translation[Locale.Current]["Level1"]; }
    }

    public static string Level2
    {
        get { return Locale.Translation[Locale.Current]["Level2"]; }
    }

    public static string Level3
    {
        get { return Locale.Translation[Locale.Current]["Level3"]; }
    }

    public static string Level4
    {
        get { return Locale.Translation[Locale.Current]["Level4"]; }
    }

    public static string Level5
    {
        get { return Locale.Translation[Locale.Current]["Level5"]; }
    }

    public static string Level6
    {
        get { return Locale.Translation[Locale.Current]["Level6"]; }
    }

    public static string Level7
    {
        get { return Locale.Translation[Locale.Current]["Level7"]; }
    }

    public static string Level8
    {
        get { return Locale.Translation[Locale.Current]["Level8"]; }
    }

    public static string Level9
    {
        get { return Locale.Translation[Locale.Current]["Level9"]; }
    }

    /// <summary>
    /// Like every Level property, this one takes no index. The set of reachable level entries is
    /// fixed at fifty by the members declared here, and a number outside 1 to 50 has no property to
    /// read.
    /// </summary>
    public static string Level10
    {
        get { return Locale.Translation[Locale.Current]["Level10"]; }
    }

    public static string Level11
    {
        get { return Locale.Translation[Locale.Current]["Level11"]; }
    }

    public static string Level12
    {
        get { return Locale.Translation[Locale.Current]["Level12"]; }
    }

    public static string Level13
    {
        get { return Locale.Translation[Locale.Current]["Level13"]; }
    }

    public static string Level14
    {
        get { return Locale.Translation[Locale.Current]["Level14"]; }
    }

    public static string Level15
    {
        get { return Locale.Translation[Locale.Current]["Level15"]; }
    }

    public static string Level16
    {
        get { return Locale.Translation[Locale.Current]["Level16"]; }
    }

    public static string Level17
    {
        get { return Locale.Translation[Locale.Current]["Level17"]; }
    }

    public static string Level18
    {
        get { return Locale.Translation[Locale.Current]["Level18"]; }
    }

    public static string Level19
    {
        get { return Locale.Translation[Locale.Current]["Level19"]; }
    }

    /// <summary>
    /// Worked example: if the current table holds "Level20" but not "Level21", reading Level20
    /// succeeds while reading Level21 reaches the missing-key behaviour of the inner indexer. One
    /// absent entry affects only the property that names it.
    /// </summary>
    public static string Level20
    {
        get { return Locale.Translation[Locale.Current]["Level20"]; }
    }

    public static string Level21
    {
        get { return Locale.Translation[Locale.Current]["Level21"]; }
    }

    public static string Level22
    {
        get { return Locale.Translation[Locale.Current]["Level22"]; }
    }

    public static string Level23
    {
        get { return Locale.Translation[Locale.Current]["Level23"]; }
    }

    public static string Level24
    {
        get { return Locale.Translation[Locale.Current]["Level24"]; }
    }

    public static string Level25
    {
        get { return Locale.Translation[Locale.Current]["Level25"]; }
    }

    public static string Level26
    {
        get { return Locale.Translation[Locale.Current]["Level26"]; }
    }

    public static string Level27
    {
        get { return Locale.Translation[Locale.Current]["Level27"]; }
    }

    public static string Level28
    {
        get { return Locale.Translation[Locale.Current]["Level28"]; }
    }

    public static string Level29
    {
        get { return Locale.Translation[Locale.Current]["Level29"]; }
    }

    /// <summary>
    /// All Level getters read Locale.Current at the moment of access. Two texts read one after
    /// another can therefore come from different languages if Current is changed between the reads.
    /// </summary>
    public static string Level30
    {
        get { return Locale.Translation[Locale.Current]["Level30"]; }
    }

    public static string Level31
    {
        get { return Locale.Translation[Locale.Current]["Level31"]; }
    }

    public static string Level32
    {
        get { return Locale.Translation[Locale.Current]["Level32"]; }
    }

    public static string Level33
    {
        get { return Locale.Translation[Locale.Current]["Level33"]; }
    }

    public static string Level34
    {
        get { return Locale.Translation[Locale.Current]["Level34"]; }
    }

    public static string Level35
    {
        get { return Locale.Translation[Locale.Current]["Level35"]; }
    }

    public static string Level36
    {
        get { return Locale.Translation[Locale.Current]["Level36"]; }
    }

    public static string Level37
    {
        get { return Locale.Translation[Locale.Current]["Level37"]; }
    }

    public static string Level38
    {
        get { return Locale.Translation[Locale.Current]["Level38"]; }
    }

    public static string Level39
    {
        get { return Locale.Translation[Locale.Current]["Level39"]; }
    }

    public static string Level40
    {
        get { return Locale.Translation[Locale.Current]["Level40"]; }
    }

    public static string Level41
    {
        get { return Locale.Translation[Locale.Current]["Level41"]; }
    }

    public static string Level42
    {
        get { return Locale.Translation[Locale.Current]["Level42"]; }
    }

    public static string Level43
    {
        get { return Locale.Translation[Locale.Current]["Level43"]; }
    }

    public static string Level44
    {
        get { return Locale.Translation[Locale.Current]["Level44"]; }
    }

    public static string Level45
    {
        get { return Locale.Translation[Locale.Current]["Level45"]; }
    }

    public static string Level46
    {
        get { return Locale.Translation[Locale.Current]["Level46"]; }
    }

    public static string Level47
    {
        get { return Locale.Translation[Locale.Current]["Level47"]; }
    }

    public static string Level48
    {
        get { return Locale.Translation[Locale.Current]["Level48"]; }
    }

    public static string Level49
    {
        get { return Locale.Translation[Locale.Current]["Level49"]; }
    }

    /// <summary>
    /// This is the highest Level key in this file and is written the same way as the rest: the
    /// literal "Level50" is looked up in the current language's table with no bound check on the
    /// number.
    /// </summary>
    public static string Level50
    {
        get { return Locale.Translation[Locale.Current]["Level50"]; }
    }

    /// <summary>
    /// Loco keys carry two numbers separated by an underscore, the first running 1 to 6 and the
    /// second 1 to 3, giving eighteen properties. For example, Loco4_2 reads the entry "Loco4_2",
    /// the second of the three keys whose first number is 4.
    /// </summary>
    public static string Loco1_1
    {
        get { return Locale.Translation[Locale.Current]["Loco1_1"]; }
    }

    public static string Loco1_2
    {
        get { return Locale.Translation[Locale.Current]["Loco1_2"]; }
    }

    public static string Loco1_3
    {
        get { return Locale.Translation[Locale.Current]["Loco1_3"]; }
    }

    public static string Loco2_1
    {
        get { return Locale.Translation[Locale.Current]["Loco2_1"]; }
    }

    public static string Loco2_2
    {
        get { return Locale.Translation[Locale.Current]["Loco2_2"]; }
    }

    public static string Loco2_3
    {
        get { return Locale.Translation[Locale.Current]["Loco2_3"]; }
    }

    /// <summary>
    /// The underscore is part of the literal. A key written "Loco31" or "Loco3-1" would be a
    /// different entry, and only the exact string "Loco3_1" reaches this text.
    /// </summary>
    public static string Loco3_1
    {
        get { return Locale.Translation[Locale.Current]["Loco3_1"]; }
    }

    public static string Loco3_2
    {
        get { return Locale.Translation[Locale.Current]["Loco3_2"]; }
    }

    public static string Loco3_3
    {
        get { return Locale.Translation[Locale.Current]["Loco3_3"]; }
    }

    public static string Loco4_1
    {
        get { return Locale.Translation[Locale.Current]["Loco4_1"]; }
    }

    public static string Loco4_2
    {
        get { return Locale.Translation[Locale.Current]["Loco4_2"]; }
    }

    public static string Loco4_3
    {
        get { return Locale.Translation[Locale.Current]["Loco4_3"]; }
    }

    public static string Loco5_1
    {
        get { return Locale.Translation[Locale.Current]["Loco5_1"]; }
    }

    public static string Loco5_2
    {
        get { return Locale.Translation[Locale.Current]["Loco5_2"]; }
    }

    public static string Loco5_3
    {
        get { return Locale.Translation[Locale.Current]["Loco5_3"]; }
    }

    public static string Loco6_1
    {
        get { return Locale.Translation[Locale.Current]["Loco6_1"]; }
    }

    public static string Loco6_2
    {
        get { return Locale.Translation[Locale.Current]["Loco6_2"]; }
    }

    /// <summary>
    /// This is the last Loco key, with first number 6 and second number 3. No property here
    /// combines the three entries that share a first number, so callers that need all of them read
    /// each one.
    /// </summary>
    public static string Loco6_3
    {
        get { return Locale.Translation[Locale.Current]["Loco6_3"]; }
    }

    /// <summary>
    /// Achievement text comes in _NAME and _DESC properties read separately. Showing one
    /// achievement in full takes two reads, four indexer steps in all, and both keys must exist in
    /// the current language's table.
    /// </summary>
    public static string AchievementBeginner_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementBeginner_NAME"]; }
    }

    /// <summary>
    /// This _DESC entry relates to the _NAME above only through the shared stem of the key. The
    /// code keeps no link between them, so each can be read, and each can be absent, independently
    /// of the other.
    /// </summary>
    public static string AchievementBeginner_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementBeginner_DESC"]; }
    }

    public static string AchievementStargazer_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementStargazer_NAME"]; }
    }

    public static string AchievementStargazer_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementStargazer_DESC"]; }
    }

    public static string AchievementAstronomer_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementAstronomer_NAME"]; }
    }

    public static string AchievementAstronomer_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementAstronomer_DESC"]; }
    }

    public static string AchievementAchiever_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementAchiever_NAME"]; }
    }

    public static string AchievementAchiever_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementAchiever_DESC"]; }
    }

    public static string AchievementVoyager_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementVoyager_NAME"]; }
    }

    public static string AchievementVoyager_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementVoyager_DESC"]; }
    }

    /// <summary>
    /// The properties with an Age stem, from SteamAge to SpaceAge, are independent lookups like the
    /// rest. Any order or progression among them belongs to the callers, since each getter knows
    /// only its own key.
    /// </summary>
    public static string AchievementSteamAge_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementSteamAge_NAME"]; }
    }

    public static string AchievementSteamAge_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementSteamAge_DESC"]; }
    }

    public static string AchievementIndustrialAge_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementIndustrialAge_NAME"]; }
    }

    public static string AchievementIndustrialAge_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementIndustrialAge_DESC"]; }
    }

    public static string AchievementElectricalAge_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementElectricalAge_NAME"]; }
    }

    public static string AchievementElectricalAge_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementElectricalAge_DESC"]; }
    }

    public static string AchievementGlobalisationAge_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementGlobalisationAge_NAME"]; }
    }

    public static string AchievementGlobalisationAge_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementGlobalisationAge_DESC"]; }
    }

    public static string AchievementSpaceAge_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementSpaceAge_NAME"]; }
    }

    public static string AchievementSpaceAge_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementSpaceAge_DESC"]; }
    }

    public static string AchievementDealmaker_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementDealmaker_NAME"]; }
    }

    public static string AchievementDealmaker_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementDealmaker_DESC"]; }
    }

    /// <summary>
    /// AchievementNonStop_NAME and AchievementNonStopFreeze_NAME are distinct keys even though one
    /// stem begins with the other. Each getter passes its whole literal, so they resolve to
    /// separate entries.
    /// </summary>
    public static string AchievementNonStop_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementNonStop_NAME"]; }
    }

    public static string AchievementNonStop_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementNonStop_DESC"]; }
    }

    public static string AchievementMegaRailroad_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementMegaRailroad_NAME"]; }
    }

    public static string AchievementMegaRailroad_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementMegaRailroad_DESC"]; }
    }

    public static string AchievementCloseCall_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementCloseCall_NAME"]; }
    }

    public static string AchievementCloseCall_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementCloseCall_DESC"]; }
    }

    public static string AchievementJuggler_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementJuggler_NAME"]; }
    }

    public static string AchievementJuggler_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementJuggler_DESC"]; }
    }

    public static string AchievementVandal_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementVandal_NAME"]; }
    }

    public static string AchievementVandal_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementVandal_DESC"]; }
    }

    /// <summary>
    /// Vandal and LuckyVandal are likewise separate stems. Reading this pair never touches the
    /// Vandal entries, and a translation present for one pair says nothing about whether the other
    /// is present.
    /// </summary>
    public static string AchievementLuckyVandal_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementLuckyVandal_NAME"]; }
    }

    public static string AchievementLuckyVandal_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementLuckyVandal_DESC"]; }
    }

    public static string AchievementOuroboros_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementOuroboros_NAME"]; }
    }

    public static string AchievementOuroboros_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementOuroboros_DESC"]; }
    }

    public static string AchievementHighlander_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementHighlander_NAME"]; }
    }

    public static string AchievementHighlander_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementHighlander_DESC"]; }
    }

    public static string AchievementFullGarage_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementFullGarage_NAME"]; }
    }

    public static string AchievementFullGarage_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementFullGarage_DESC"]; }
    }

    public static string AchievementUpgradeComplete_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementUpgradeComplete_NAME"]; }
    }

    public static string AchievementUpgradeComplete_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementUpgradeComplete_DESC"]; }
    }

    public static string AchievementTheTortoise_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementTheTortoise_NAME"]; }
    }

    public static string AchievementTheTortoise_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementTheTortoise_DESC"]; }
    }

    /// <summary>
    /// TheHare and TheHareWithAnEspresso are separate pairs whose keys differ only by a suffix.
    /// Each property names its complete key, so a typo in one literal affects only that single
    /// property.
    /// </summary>
    public static string AchievementTheHare_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementTheHare_NAME"]; }
    }

    public static string AchievementTheHare_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementTheHare_DESC"]; }
    }

    public static string AchievementTheHareWithAnEspresso_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementTheHareWithAnEspresso_NAME"]; }
    }

    public static string AchievementTheHareWithAnEspresso_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementTheHareWithAnEspresso_DESC"]; }
    }

    public static string AchievementGetOutMyWay_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementGetOutMyWay_NAME"]; }
    }

    public static string AchievementGetOutMyWay_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementGetOutMyWay_DESC"]; }
    }

    public static string AchievementCriticalCare_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementCriticalCare_NAME"]; }
    }

    public static string AchievementCriticalCare_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementCriticalCare_DESC"]; }
    }

    public static string AchievementBridgemania_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementBridgemania_NAME"]; }
    }

    public static string AchievementBridgemania_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementBridgemania_DESC"]; }
    }

    public static string AchievementOneWay_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementOneWay_NAME"]; }
    }

    public static string AchievementOneWay_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementOneWay_DESC"]; }
    }

    public static string AchievementSquander_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementSquander_NAME"]; }
    }

    public static string AchievementSquander_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementSquander_DESC"]; }
    }

    public static string AchievementToTheEyeballs_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementToTheEyeballs_NAME"]; }
    }

    public static string AchievementToTheEyeballs_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementToTheEyeballs_DESC"]; }
    }

    public static string AchievementIndividualDelivery_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementIndividualDelivery_NAME"]; }
    }

    public static string AchievementIndividualDelivery_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementIndividualDelivery_DESC"]; }
    }

    /// <summary>
    /// The achievement pairs are not ordered or numbered in code. Their sequence in this file is
    /// declaration order only and has no effect on lookups or on what a caller receives.
    /// </summary>
    public static string AchievementJewelryAccuracy_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementJewelryAccuracy_NAME"]; }
    }

    public static string AchievementJewelryAccuracy_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementJewelryAccuracy_DESC"]; }
    }

    public static string AchievementAtTheLastMoment_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementAtTheLastMoment_NAME"]; }
    }

    public static string AchievementAtTheLastMoment_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementAtTheLastMoment_DESC"]; }
    }

    public static string AchievementMultilevelRoad_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementMultilevelRoad_NAME"]; }
    }

    public static string AchievementMultilevelRoad_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementMultilevelRoad_DESC"]; }
    }

    public static string AchievementRelocation_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementRelocation_NAME"]; }
    }

    public static string AchievementRelocation_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementRelocation_DESC"]; }
    }

    public static string AchievementCommonCause_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementCommonCause_NAME"]; }
    }

    public static string AchievementCommonCause_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementCommonCause_DESC"]; }
    }

    public static string AchievementForgotSomething_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementForgotSomething_NAME"]; }
    }

    public static string AchievementForgotSomething_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementForgotSomething_DESC"]; }
    }

    public static string AchievementWithoutALunchBreak_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementWithoutALunchBreak_NAME"]; }
    }

    public static string AchievementWithoutALunchBreak_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementWithoutALunchBreak_DESC"]; }
    }

    public static string AchievementPrickOfConscience_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementPrickOfConscience_NAME"]; }
    }

    public static string AchievementPrickOfConscience_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementPrickOfConscience_DESC"]; }
    }

    public static string AchievementBuilder_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementBuilder_NAME"]; }
    }

    public static string AchievementBuilder_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementBuilder_DESC"]; }
    }

    public static string AchievementOverseer_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementOverseer_NAME"]; }
    }

    public static string AchievementOverseer_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementOverseer_DESC"]; }
    }

    public static string AchievementEngineer_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementEngineer_NAME"]; }
    }

    public static string AchievementEngineer_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementEngineer_DESC"]; }
    }

    public static string AchievementBbq_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementBbq_NAME"]; }
    }

    public static string AchievementBbq_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementBbq_DESC"]; }
    }

    public static string AchievementWoodcutter_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementWoodcutter_NAME"]; }
    }

    public static string AchievementWoodcutter_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementWoodcutter_DESC"]; }
    }

    public static string AchievementJustInTime_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementJustInTime_NAME"]; }
    }

    public static string AchievementJustInTime_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementJustInTime_DESC"]; }
    }

    public static string AchievementSabotage_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementSabotage_NAME"]; }
    }

    public static string AchievementSabotage_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementSabotage_DESC"]; }
    }

    /// <summary>
    /// Every _NAME getter follows the same two-step path and returns a string reference straight
    /// from the table. When language tables are replaced, later reads return the new values with no
    /// reset needed here.
    /// </summary>
    public static string AchievementMissedIt_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementMissedIt_NAME"]; }
    }

    public static string AchievementMissedIt_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementMissedIt_DESC"]; }
    }

    public static string AchievementItsNoCoincidence_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementItsNoCoincidence_NAME"]; }
    }

    public static string AchievementItsNoCoincidence_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementItsNoCoincidence_DESC"]; }
    }

    public static string AchievementNeedToThink_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementNeedToThink_NAME"]; }
    }

    public static string AchievementNeedToThink_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementNeedToThink_DESC"]; }
    }

    public static string AchievementLivingItLarge_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementLivingItLarge_NAME"]; }
    }

    public static string AchievementLivingItLarge_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementLivingItLarge_DESC"]; }
    }

    public static string AchievementEnvironmentalActivist_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementEnvironmentalActivist_NAME"]; }
    }

    public static string AchievementEnvironmentalActivist_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementEnvironmentalActivist_DESC"]; }
    }

    public static string AchievementBridgeBuilder_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementBridgeBuilder_NAME"]; }
    }

    public static string AchievementBridgeBuilder_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementBridgeBuilder_DESC"]; }
    }

    public static string AchievementMetroBuilder_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementMetroBuilder_NAME"]; }
    }

    public static string AchievementMetroBuilder_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementMetroBuilder_DESC"]; }
    }

    public static string AchievementWillWork_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementWillWork_NAME"]; }
    }

    public static string AchievementWillWork_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementWillWork_DESC"]; }
    }

    public static string AchievementRailroadTycoon_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementRailroadTycoon_NAME"]; }
    }

    public static string AchievementRailroadTycoon_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementRailroadTycoon_DESC"]; }
    }

    public static string AchievementInnovator_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementInnovator_NAME"]; }
    }

    public static string AchievementInnovator_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementInnovator_DESC"]; }
    }

    public static string AchievementMiscalculation_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementMiscalculation_NAME"]; }
    }

    public static string AchievementMiscalculation_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementMiscalculation_DESC"]; }
    }

    public static string AchievementLargeConstruction_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementLargeConstruction_NAME"]; }
    }

    public static string AchievementLargeConstruction_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementLargeConstruction_DESC"]; }
    }

    public static string AchievementForgotten_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementForgotten_NAME"]; }
    }

    public static string AchievementForgotten_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementForgotten_DESC"]; }
    }

    public static string AchievementSpaceColonization_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementSpaceColonization_NAME"]; }
    }

    public static string AchievementSpaceColonization_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementSpaceColonization_DESC"]; }
    }

    public static string AchievementFutureTech_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementFutureTech_NAME"]; }
    }

    public static string AchievementFutureTech_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementFutureTech_DESC"]; }
    }

    public static string AchievementCassini_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementCassini_NAME"]; }
    }

    public static string AchievementCassini_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementCassini_DESC"]; }
    }

    /// <summary>
    /// This key has no Achievement prefix. The literal matches the property name exactly, so the
    /// translation data must hold "Exoplanetologist_NAME" under that exact spelling for the read to
    /// resolve.
    /// </summary>
    public static string Exoplanetologist_NAME
    {
        get { return Locale.Translation[Locale.Current]["Exoplanetologist_NAME"]; }
    }

    public static string Exoplanetologist_DESC
    {
        get { return Locale.Translation[Locale.Current]["Exoplanetologist_DESC"]; }
    }

    public static string AchievementNoStars_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementNoStars_NAME"]; }
    }

    public static string AchievementNoStars_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementNoStars_DESC"]; }
    }

    /// <summary>
    /// The DoNotUseTimeFreeze, DoNotUseBooster and TimeFreezeAndBooster pairs share no state or
    /// logic here. Each simply returns its own entry, and any relation among them lies outside
    /// these getters.
    /// </summary>
    public static string AchievementDoNotUseTimeFreeze_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementDoNotUseTimeFreeze_NAME"]; }
    }

    public static string AchievementDoNotUseTimeFreeze_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementDoNotUseTimeFreeze_DESC"]; }
    }

    public static string AchievementDoNotUseBooster_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementDoNotUseBooster_NAME"]; }
    }

    public static string AchievementDoNotUseBooster_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementDoNotUseBooster_DESC"]; }
    }

    public static string AchievementNonStopFreeze_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementNonStopFreeze_NAME"]; }
    }

    /// <summary>
    /// The partner of AchievementNonStopFreeze_NAME reads the key with no _DESC suffix. The tables
    /// must hold an entry named exactly "AchievementNonStopFreeze" for this property to return
    /// text.
    /// </summary>
    public static string AchievementNonStopFreeze
    {
        get { return Locale.Translation[Locale.Current]["AchievementNonStopFreeze"]; }
    }

    public static string AchievementCrashSlowTrain_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementCrashSlowTrain_NAME"]; }
    }

    public static string AchievementCrashSlowTrain_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementCrashSlowTrain_DESC"]; }
    }

    public static string AchievementTimeFreezeAndBooster_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementTimeFreezeAndBooster_NAME"]; }
    }

    public static string AchievementTimeFreezeAndBooster_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementTimeFreezeAndBooster_DESC"]; }
    }

    /// <summary>
    /// This is the last achievement pair, read like the others through Locale.Current then the key.
    /// Adding another pair means two new properties and two new entries in each language table.
    /// </summary>
    public static string AchievementFinishWhileFrozen_NAME
    {
        get { return Locale.Translation[Locale.Current]["AchievementFinishWhileFrozen_NAME"]; }
    }

    public static string AchievementFinishWhileFrozen_DESC
    {
        get { return Locale.Translation[Locale.Current]["AchievementFinishWhileFrozen_DESC"]; }
    }

    /// <summary>
    /// "Credits" with no number is its own entry, separate from Credits0 through Credits19. The
    /// twenty-one credit properties are read one by one, and nothing here counts or loops over
    /// them.
    /// </summary>
    public static string Credits
    {
        get { return Locale.Translation[Locale.Current]["Credits"]; }
    }

    /// <summary>
    /// Numbering starts at 0 for these keys. Credits0 is the first numbered entry, and its text is
    /// not taken from "Credits" above.
    /// </summary>
    public static string Credits0
    {
        get { return Locale.Translation[Locale.Current]["Credits0"]; }
    }

    public static string Credits1
    {
        get { return Locale.Translation[Locale.Current]["Credits1"]; }
    }

    public static string Credits2
    {
        get { return Locale.Translation[Locale.Current]["Credits2"]; }
    }

    public static string Credits3
    {
        get { return Locale.Translation[Locale.Current]["Credits3"]; }
    }

    public static string Credits4
    {
        get { return Locale.Translation[Locale.Current]["Credits4"]; }
    }

    public static string Credits5
    {
        get { return Locale.Translation[Locale.Current]["Credits5"]; }
    }

    public static string Credits6
    {
        get { return Locale.Translation[Locale.Current]["Credits6"]; }
    }

    public static string Credits7
    {
        get { return Locale.Translation[Locale.Current]["Credits7"]; }
    }

    public static string Credits8
    {
        get { return Locale.Translation[Locale.Current]["Credits8"]; }
    }

    public static string Credits9
    {
        get { return Locale.Translation[Locale.Current]["Credits9"]; }
    }

    public static string Credits10
    {
        get { return Locale.Translation[Locale.Current]["Credits10"]; }
    }

    public static string Credits11
    {
        get { return Locale.Translation[Locale.Current]["Credits11"]; }
    }

    public static string Credits12
    {
        get { return Locale.Translation[Locale.Current]["Credits12"]; }
    }

    public static string Credits13
    {
        get { return Locale.Translation[Locale.Current]["Credits13"]; }
    }

    public static string Credits14
    {
        get { return Locale.Translation[Locale.Current]["Credits14"]; }
    }

    public static string Credits15
    {
        get { return Locale.Translation[Locale.Current]["Credits15"]; }
    }

    public static string Credits16
    {
        get { return Locale.Translation[Locale.Current]["Credits16"]; }
    }

    public static string Credits17
    {
        get { return Locale.Translation[Locale.Current]["Credits17"]; }
    }

    public static string Credits18
    {
        get { return Locale.Translation[Locale.Current]["Credits18"]; }
    }

    public static string Credits19
    {
        // Credits19 is the highest numbered credit key. A caller walking the numbered credits by
        // hand stops here, because no Credits20 property exists in this class.
        get { return Locale.Translation[Locale.Current]["Credits19"]; }
    }

    /// <summary>
    /// The getter does no formatting. If the stored text expects a value to be inserted, the caller
    /// has to supply it, since the property takes no arguments.
    /// </summary>
    public static string TooltipTimeLimit
    {
        get { return Locale.Translation[Locale.Current]["TooltipTimeLimit"]; }
    }

    /// <summary>
    /// Names such as SaveSettings and AntiAliasing denote only entry keys. Reading them performs no
    /// action and changes no setting, because each getter only indexes the translation tables.
    /// </summary>
    public static string SaveSettings
    {
        get { return Locale.Translation[Locale.Current]["SaveSettings"]; }
    }

    /// <summary>
    /// The seven Hotkey properties return only the stored string for their key. Nothing here binds,
    /// reads or checks input.
    /// </summary>
    public static string HotkeyZoomIn
    {
        get { return Locale.Translation[Locale.Current]["HotkeyZoomIn"]; }
    }

    public static string HotkeyZoomOut
    {
        get { return Locale.Translation[Locale.Current]["HotkeyZoomOut"]; }
    }

    public static string HotkeyNextTrain
    {
        get { return Locale.Translation[Locale.Current]["HotkeyNextTrain"]; }
    }

    public static string HotkeyUp
    {
        get { return Locale.Translation[Locale.Current]["HotkeyUp"]; }
    }

    public static string HotkeyDown
    {
        get { return Locale.Translation[Locale.Current]["HotkeyDown"]; }
    }

    public static string HotkeyLeft
    {
        get { return Locale.Translation[Locale.Current]["HotkeyLeft"]; }
    }

    public static string HotkeyRight
    {
        get { return Locale.Translation[Locale.Current]["HotkeyRight"]; }
    }

    /// <summary>
    /// Only the text for this key is returned. No time value is read or computed here.
    /// </summary>
    public static string MissionTime
    {
        get { return Locale.Translation[Locale.Current]["MissionTime"]; }
    }

    public static string TooltipProduces
    {
        get { return Locale.Translation[Locale.Current]["TooltipProduces"]; }
    }

    /// <summary>
    /// TooltipProducesRelease is a separate key, not a variant derived from TooltipProduces. The
    /// caller decides which of the two to read, and each must exist on its own in the current
    /// table.
    /// </summary>
    public static string TooltipProducesRelease
    {
        get { return Locale.Translation[Locale.Current]["TooltipProducesRelease"]; }
    }

    public static string NotEnoughFunds
    {
        get { return Locale.Translation[Locale.Current]["NotEnoughFunds"]; }
    }

    public static string AntiAliasing
    {
        get { return Locale.Translation[Locale.Current]["AntiAliasing"]; }
    }

    /// <summary>
    /// Season keys run from Season1 to Season5, with one property each. A season number outside
    /// that range has no matching property in this class.
    /// </summary>
    public static string Season1
    {
        get { return Locale.Translation[Locale.Current]["Season1"]; }
    }

    public static string Season2
    {
        get { return Locale.Translation[Locale.Current]["Season2"]; }
    }

    public static string Season3
    {
        get { return Locale.Translation[Locale.Current]["Season3"]; }
    }

    public static string Season4
    {
        get { return Locale.Translation[Locale.Current]["Season4"]; }
    }

    public static string Season5
    {
        get { return Locale.Translation[Locale.Current]["Season5"]; }
    }

    /// <summary>
    /// The digit is part of the key literal. The getter neither inserts nor reads any number, so
    /// changing a threshold elsewhere in the program leaves this text unchanged unless the table
    /// entry is edited too.
    /// </summary>
    public static string Earn5StartToGetRanked
    {
        get { return Locale.Translation[Locale.Current]["Earn5StartToGetRanked"]; }
    }

    /// <summary>
    /// Only the stored phrase is returned. Any figure shown with it has to be joined by the caller,
    /// because this getter and YourBestTimeIs below take no parameters.
    /// </summary>
    public static string YouDidItBetterThan
    {
        get { return Locale.Translation[Locale.Current]["YouDidItBetterThan"]; }
    }

    public static string YourBestTimeIs
    {
        get { return Locale.Translation[Locale.Current]["YourBestTimeIs"]; }
    }

    /// <summary>
    /// Reading SkipTutorial or ContinueTutorial returns text and nothing more. The getters trigger
    /// no skipping or continuing and change no progress state.
    /// </summary>
    public static string SkipTutorial
    {
        get { return Locale.Translation[Locale.Current]["SkipTutorial"]; }
    }

    public static string ContinueTutorial
    {
        get { return Locale.Translation[Locale.Current]["ContinueTutorial"]; }
    }

    /// <summary>
    /// Likewise only a lookup: reading ResetProgress clears nothing and writes nothing. It returns
    /// the entry for its key from the table of whichever language Locale.Current names at that
    /// moment.
    /// </summary>
    public static string ResetProgress
    {
        get { return Locale.Translation[Locale.Current]["ResetProgress"]; }
    }
}
