/*
 * Turns fixed text keys into strings for the add-on level packs: the dlc4, DLC5 and DLC6 levels
 * and chapters, the Loco, TVW_Promo, ugc4, ugc5 and ugc6 groups, and two single entries. Every
 * member is a static read-only property whose getter reads Translation[Current] and then indexes
 * that result with a key spelled exactly like the property's own name. Nothing is cached, so each
 * read repeats both lookups and always reflects whatever Current holds at that moment. The
 * properties only read Translation and Current and never write to them. The order of declarations
 * has no effect on lookup.
 */
using System.Collections.Generic;

public static partial class Locale
{
    /// <summary>
    /// A read runs two indexer steps in order: Translation[Current] selects one table, then
    /// ["dlc4s2_2_desc"] selects the entry in it. If Current changes from one value to another
    /// between two reads, the first read returns the first table's text and the second read returns
    /// the second table's text.
    /// </summary>
    public static string dlc4s2_2_desc => Translation[Current]["dlc4s2_2_desc"];

    /// <summary>
    /// Desc keys and Level keys alternate in this run, but nothing in the code ties a desc key to
    /// the Level key beside it. For example, dlc4s2_2_desc sits next to DLC4_Level14, and no
    /// arithmetic here turns one number into the other.
    /// </summary>
    public static string DLC4_Level14 => Translation[Current]["DLC4_Level14"];

    public static string dlc4s2_3_desc => Translation[Current]["dlc4s2_3_desc"];

    /// <summary>
    /// Copying one of these values into a field or variable fixes the text as it was at the moment
    /// of that read. Only reading the property again picks up a later change of Current.
    /// </summary>
    public static string DLC4_Level15 => Translation[Current]["DLC4_Level15"];

    public static string dlc4s2_4_desc => Translation[Current]["dlc4s2_4_desc"];

    public static string DLC4_Level16 => Translation[Current]["DLC4_Level16"];

    public static string dlc4s2_5_desc => Translation[Current]["dlc4s2_5_desc"];

    /// <summary>
    /// The key string is a literal inside the getter, separate from the property name. Renaming the
    /// property leaves the key unchanged, while editing the literal changes which entry is read
    /// even though callers keep using the same property name.
    /// </summary>
    public static string DLC4_Level17 => Translation[Current]["DLC4_Level17"];

    public static string dlc4s2_6_desc => Translation[Current]["dlc4s2_6_desc"];

    public static string DLC4_Level18 => Translation[Current]["DLC4_Level18"];

    public static string dlc4s2_7_desc => Translation[Current]["dlc4s2_7_desc"];

    public static string DLC4_Level19 => Translation[Current]["DLC4_Level19"];

    public static string dlc4s2_8_desc => Translation[Current]["dlc4s2_8_desc"];

    public static string DLC4_Level20 => Translation[Current]["DLC4_Level20"];

    public static string dlc4s2_9_desc => Translation[Current]["dlc4s2_9_desc"];

    public static string DLC4_Level21 => Translation[Current]["DLC4_Level21"];

    /// <summary>
    /// The desc numbering rolls over from s2_9 to s3_0, so the second digit runs 0 to 9 within each
    /// s block. The Level numbers on the neighbouring lines simply go up by one at each step.
    /// </summary>
    public static string dlc4s3_0_desc => Translation[Current]["dlc4s3_0_desc"];

    public static string DLC4_Level22 => Translation[Current]["DLC4_Level22"];

    public static string dlc4s3_1_desc => Translation[Current]["dlc4s3_1_desc"];

    public static string DLC4_Level23 => Translation[Current]["DLC4_Level23"];

    public static string dlc4s3_2_desc => Translation[Current]["dlc4s3_2_desc"];

    public static string DLC4_Level24 => Translation[Current]["DLC4_Level24"];

    public static string dlc4s3_3_desc => Translation[Current]["dlc4s3_3_desc"];

    public static string DLC4_Level25 => Translation[Current]["DLC4_Level25"];

    public static string dlc4s3_4_desc => Translation[Current]["dlc4s3_4_desc"];

    public static string DLC4_Level26 => Translation[Current]["DLC4_Level26"];

    public static string dlc4s3_5_desc => Translation[Current]["dlc4s3_5_desc"];

    public static string DLC4_Level27 => Translation[Current]["DLC4_Level27"];

    public static string dlc4s3_6_desc => Translation[Current]["dlc4s3_6_desc"];

    public static string DLC4_Level28 => Translation[Current]["DLC4_Level28"];

    public static string dlc4s3_7_desc => Translation[Current]["dlc4s3_7_desc"];

    public static string DLC4_Level29 => Translation[Current]["DLC4_Level29"];

    public static string dlc4s3_8_desc => Translation[Current]["dlc4s3_8_desc"];

    public static string DLC4_Level30 => Translation[Current]["DLC4_Level30"];

    /// <summary>
    /// This desc key closes the run without a Level key after it. The run has 18 desc keys (s2_2 to
    /// s2_9, then s3_0 to s3_9) and 17 Level keys (DLC4_Level14 to DLC4_Level30).
    /// </summary>
    public static string dlc4s3_9_desc => Translation[Current]["dlc4s3_9_desc"];

    /// <summary>
    /// Chapter keys are numbered from 1: DLC4 has three, from DLC4_Chapter1 to DLC4_Chapter3.
    /// </summary>
    public static string DLC4_Chapter1 => Translation[Current]["DLC4_Chapter1"];

    public static string DLC4_Chapter2 => Translation[Current]["DLC4_Chapter2"];

    public static string DLC4_Chapter3 => Translation[Current]["DLC4_Chapter3"];

    /// <summary>
    /// Six Loco keys share the suffix _7, with the number before the underscore running from 1 to
    /// 6. The next two groups reuse the same six leading numbers with the suffixes _8 and _9.
    /// </summary>
    public static string Loco1_7 => Translation[Current]["Loco1_7"];

    public static string Loco2_7 => Translation[Current]["Loco2_7"];

    public static string Loco3_7 => Translation[Current]["Loco3_7"];

    public static string Loco4_7 => Translation[Current]["Loco4_7"];

    public static string Loco5_7 => Translation[Current]["Loco5_7"];

    public static string Loco6_7 => Translation[Current]["Loco6_7"];

    /// <summary>
    /// The same six leading numbers as the _7 group, now with the suffix _8. Each key is still a
    /// separate entry, so Loco1_8 and Loco1_7 can hold different text.
    /// </summary>
    public static string Loco1_8 => Translation[Current]["Loco1_8"];

    public static string Loco2_8 => Translation[Current]["Loco2_8"];

    public static string Loco3_8 => Translation[Current]["Loco3_8"];

    public static string Loco4_8 => Translation[Current]["Loco4_8"];

    public static string Loco5_8 => Translation[Current]["Loco5_8"];

    public static string Loco6_8 => Translation[Current]["Loco6_8"];

    /// <summary>
    /// DLC5 has two chapter keys, DLC5_Chapter1 and DLC5_Chapter2, one fewer than the three DLC4
    /// chapters.
    /// </summary>
    public static string DLC5_Chapter1 => Translation[Current]["DLC5_Chapter1"];

    public static string DLC5_Chapter2 => Translation[Current]["DLC5_Chapter2"];

    /// <summary>
    /// The key is passed exactly as written, in lower case, unlike the upper-case DLC5_ keys around
    /// it. Whether a key written with a different case would still match depends on how
    /// Translation's tables compare their keys.
    /// </summary>
    public static string dlc5_title => Translation[Current]["dlc5_title"];

    /// <summary>
    /// DLC5 Level keys run from 1 to 20 without zero padding, so the fifth key is "DLC5_Level5" and
    /// not "DLC5_Level05". Any code that builds these keys from numbers has to match that format.
    /// </summary>
    public static string DLC5_Level1 => Translation[Current]["DLC5_Level1"];

    public static string DLC5_Level2 => Translation[Current]["DLC5_Level2"];

    public static string DLC5_Level3 => Translation[Current]["DLC5_Level3"];

    public static string DLC5_Level4 => Translation[Current]["DLC5_Level4"];

    public static string DLC5_Level5 => Translation[Current]["DLC5_Level5"];

    public static string DLC5_Level6 => Translation[Current]["DLC5_Level6"];

    public static string DLC5_Level7 => Translation[Current]["DLC5_Level7"];

    public static string DLC5_Level8 => Translation[Current]["DLC5_Level8"];

    public static string DLC5_Level9 => Translation[Current]["DLC5_Level9"];

    public static string DLC5_Level10 => Translation[Current]["DLC5_Level10"];

    public static string DLC5_Level11 => Translation[Current]["DLC5_Level11"];

    public static string DLC5_Level12 => Translation[Current]["DLC5_Level12"];

    public static string DLC5_Level13 => Translation[Current]["DLC5_Level13"];

    public static string DLC5_Level14 => Translation[Current]["DLC5_Level14"];

    public static string DLC5_Level15 => Translation[Current]["DLC5_Level15"];

    public static string DLC5_Level16 => Translation[Current]["DLC5_Level16"];

    public static string DLC5_Level17 => Translation[Current]["DLC5_Level17"];

    public static string DLC5_Level18 => Translation[Current]["DLC5_Level18"];

    public static string DLC5_Level19 => Translation[Current]["DLC5_Level19"];

    public static string DLC5_Level20 => Translation[Current]["DLC5_Level20"];

    /// <summary>
    /// Here the title comes before the chapter keys, while for DLC5 it comes after them. Since
    /// every property is looked up only by its own literal, this difference in order changes
    /// nothing.
    /// </summary>
    public static string dlc6_title => Translation[Current]["dlc6_title"];

    public static string DLC6_Chapter1 => Translation[Current]["DLC6_Chapter1"];

    public static string DLC6_Chapter2 => Translation[Current]["DLC6_Chapter2"];

    /// <summary>
    /// DLC6 repeats DLC5's Level numbering from 1 to 20 without padding. The different prefix makes
    /// every key distinct, so DLC6_Level1 and DLC5_Level1 are separate entries.
    /// </summary>
    public static string DLC6_Level1 => Translation[Current]["DLC6_Level1"];

    public static string DLC6_Level2 => Translation[Current]["DLC6_Level2"];

    public static string DLC6_Level3 => Translation[Current]["DLC6_Level3"];

    public static string DLC6_Level4 => Translation[Current]["DLC6_Level4"];

    public static string DLC6_Level5 => Translation[Current]["DLC6_Level5"];

    public static string DLC6_Level6 => Translation[Current]["DLC6_Level6"];

    public static string DLC6_Level7 => Translation[Current]["DLC6_Level7"];

    public static string DLC6_Level8 => Translation[Current]["DLC6_Level8"];

    public static string DLC6_Level9 => Translation[Current]["DLC6_Level9"];

    public static string DLC6_Level10 => Translation[Current]["DLC6_Level10"];

    public static string DLC6_Level11 => Translation[Current]["DLC6_Level11"];

    public static string DLC6_Level12 => Translation[Current]["DLC6_Level12"];

    public static string DLC6_Level13 => Translation[Current]["DLC6_Level13"];

    public static string DLC6_Level14 => Translation[Current]["DLC6_Level14"];

    public static string DLC6_Level15 => Translation[Current]["DLC6_Level15"];

    public static string DLC6_Level16 => Translation[Current]["DLC6_Level16"];

    public static string DLC6_Level17 => Translation[Current]["DLC6_Level17"];

    public static string DLC6_Level18 => Translation[Current]["DLC6_Level18"];

    public static string DLC6_Level19 => Translation[Current]["DLC6_Level19"];

    public static string DLC6_Level20 => Translation[Current]["DLC6_Level20"];

    /// <summary>
    /// The third Loco group uses the suffix _9 and again covers the leading numbers 1 to 6, which
    /// gives 18 Loco keys across the three groups.
    /// </summary>
    public static string Loco1_9 => Translation[Current]["Loco1_9"];

    public static string Loco2_9 => Translation[Current]["Loco2_9"];

    public static string Loco3_9 => Translation[Current]["Loco3_9"];

    public static string Loco4_9 => Translation[Current]["Loco4_9"];

    public static string Loco5_9 => Translation[Current]["Loco5_9"];

    public static string Loco6_9 => Translation[Current]["Loco6_9"];

    /// <summary>
    /// Six promo keys, TVW_Promo1 to TVW_Promo6, numbered from 1 without padding. Each one reads
    /// its own entry in the current table.
    /// </summary>
    public static string TVW_Promo1 => Translation[Current]["TVW_Promo1"];

    public static string TVW_Promo2 => Translation[Current]["TVW_Promo2"];

    public static string TVW_Promo3 => Translation[Current]["TVW_Promo3"];

    public static string TVW_Promo4 => Translation[Current]["TVW_Promo4"];

    public static string TVW_Promo5 => Translation[Current]["TVW_Promo5"];

    public static string TVW_Promo6 => Translation[Current]["TVW_Promo6"];

    /// <summary>
    /// A single key that is not part of any numbered group, read in the same way as the others.
    /// </summary>
    public static string SkipLevel => Translation[Current]["SkipLevel"];

    /// <summary>
    /// Another single key, read in the same two-step way from the table that Current selects.
    /// </summary>
    public static string TooltipStores => Translation[Current]["TooltipStores"];

    /// <summary>
    /// ugc4 name keys run from 01 to 50 and are zero-padded to two digits, so the fifth key is
    /// "ugc4_name_05". This is the opposite of the unpadded DLC Level keys, so each group's own
    /// number format has to be kept.
    /// </summary>
    public static string ugc4_name_01 => Translation[Current]["ugc4_name_01"];

    public static string ugc4_name_02 => Translation[Current]["ugc4_name_02"];

    public static string ugc4_name_03 => Translation[Current]["ugc4_name_03"];

    public static string ugc4_name_04 => Translation[Current]["ugc4_name_04"];

    public static string ugc4_name_05 => Translation[Current]["ugc4_name_05"];

    public static string ugc4_name_06 => Translation[Current]["ugc4_name_06"];

    public static string ugc4_name_07 => Translation[Current]["ugc4_name_07"];

    public static string ugc4_name_08 => Translation[Current]["ugc4_name_08"];

    public static string ugc4_name_09 => Translation[Current]["ugc4_name_09"];

    public static string ugc4_name_10 => Translation[Current]["ugc4_name_10"];

    public static string ugc4_name_11 => Translation[Current]["ugc4_name_11"];

    public static string ugc4_name_12 => Translation[Current]["ugc4_name_12"];

    public static string ugc4_name_13 => Translation[Current]["ugc4_name_13"];

    public static string ugc4_name_14 => Translation[Current]["ugc4_name_14"];

    public static string ugc4_name_15 => Translation[Current]["ugc4_name_15"];

    public static string ugc4_name_16 => Translation[Current]["ugc4_name_16"];

    public static string ugc4_name_17 => Translation[Current]["ugc4_name_17"];

    public static string ugc4_name_18 => Translation[Current]["ugc4_name_18"];

    public static string ugc4_name_19 => Translation[Current]["ugc4_name_19"];

    public static string ugc4_name_20 => Translation[Current]["ugc4_name_20"];

    public static string ugc4_name_21 => Translation[Current]["ugc4_name_21"];

    public static string ugc4_name_22 => Translation[Current]["ugc4_name_22"];

    public static string ugc4_name_23 => Translation[Current]["ugc4_name_23"];

    public static string ugc4_name_24 => Translation[Current]["ugc4_name_24"];

    public static string ugc4_name_25 => Translation[Current]["ugc4_name_25"];

    public static string ugc4_name_26 => Translation[Current]["ugc4_name_26"];

    public static string ugc4_name_27 => Translation[Current]["ugc4_name_27"];

    public static string ugc4_name_28 => Translation[Current]["ugc4_name_28"];

    public static string ugc4_name_29 => Translation[Current]["ugc4_name_29"];

    public static string ugc4_name_30 => Translation[Current]["ugc4_name_30"];

    public static string ugc4_name_31 => Translation[Current]["ugc4_name_31"];

    public static string ugc4_name_32 => Translation[Current]["ugc4_name_32"];

    public static string ugc4_name_33 => Translation[Current]["ugc4_name_33"];

    public static string ugc4_name_34 => Translation[Current]["ugc4_name_34"];

    public static string ugc4_name_35 => Translation[Current]["ugc4_name_35"];

    public static string ugc4_name_36 => Translation[Current]["ugc4_name_36"];

    public static string ugc4_name_37 => Translation[Current]["ugc4_name_37"];

    public static string ugc4_name_38 => Translation[Current]["ugc4_name_38"];

    public static string ugc4_name_39 => Translation[Current]["ugc4_name_39"];

    public static string ugc4_name_40 => Translation[Current]["ugc4_name_40"];

    public static string ugc4_name_41 => Translation[Current]["ugc4_name_41"];

    public static string ugc4_name_42 => Translation[Current]["ugc4_name_42"];

    public static string ugc4_name_43 => Translation[Current]["ugc4_name_43"];

    public static string ugc4_name_44 => Translation[Current]["ugc4_name_44"];

    public static string ugc4_name_45 => Translation[Current]["ugc4_name_45"];

    public static string ugc4_name_46 => Translation[Current]["ugc4_name_46"];

    public static string ugc4_name_47 => Translation[Current]["ugc4_name_47"];

    public static string ugc4_name_48 => Translation[Current]["ugc4_name_48"];

    public static string ugc4_name_49 => Translation[Current]["ugc4_name_49"];

    public static string ugc4_name_50 => Translation[Current]["ugc4_name_50"];

    /// <summary>
    /// The 50 ugc4 desc keys use the pattern s&lt;block&gt;_&lt;digit&gt;, with block 1 to 5 and
    /// digit 0 to 9. That gives 5 × 10 = 50, the same count as the ugc4 names, but no code in this
    /// class maps a desc key to a name key.
    /// </summary>
    public static string ugc4s1_0_desc => Translation[Current]["ugc4s1_0_desc"];

    public static string ugc4s1_1_desc => Translation[Current]["ugc4s1_1_desc"];

    public static string ugc4s1_2_desc => Translation[Current]["ugc4s1_2_desc"];

    public static string ugc4s1_3_desc => Translation[Current]["ugc4s1_3_desc"];

    public static string ugc4s1_4_desc => Translation[Current]["ugc4s1_4_desc"];

    public static string ugc4s1_5_desc => Translation[Current]["ugc4s1_5_desc"];

    public static string ugc4s1_6_desc => Translation[Current]["ugc4s1_6_desc"];

    public static string ugc4s1_7_desc => Translation[Current]["ugc4s1_7_desc"];

    public static string ugc4s1_8_desc => Translation[Current]["ugc4s1_8_desc"];

    public static string ugc4s1_9_desc => Translation[Current]["ugc4s1_9_desc"];

    public static string ugc4s2_0_desc => Translation[Current]["ugc4s2_0_desc"];

    public static string ugc4s2_1_desc => Translation[Current]["ugc4s2_1_desc"];

    public static string ugc4s2_2_desc => Translation[Current]["ugc4s2_2_desc"];

    public static string ugc4s2_3_desc => Translation[Current]["ugc4s2_3_desc"];

    public static string ugc4s2_4_desc => Translation[Current]["ugc4s2_4_desc"];

    public static string ugc4s2_5_desc => Translation[Current]["ugc4s2_5_desc"];

    public static string ugc4s2_6_desc => Translation[Current]["ugc4s2_6_desc"];

    public static string ugc4s2_7_desc => Translation[Current]["ugc4s2_7_desc"];

    public static string ugc4s2_8_desc => Translation[Current]["ugc4s2_8_desc"];

    public static string ugc4s2_9_desc => Translation[Current]["ugc4s2_9_desc"];

    public static string ugc4s3_0_desc => Translation[Current]["ugc4s3_0_desc"];

    public static string ugc4s3_1_desc => Translation[Current]["ugc4s3_1_desc"];

    public static string ugc4s3_2_desc => Translation[Current]["ugc4s3_2_desc"];

    public static string ugc4s3_3_desc => Translation[Current]["ugc4s3_3_desc"];

    public static string ugc4s3_4_desc => Translation[Current]["ugc4s3_4_desc"];

    public static string ugc4s3_5_desc => Translation[Current]["ugc4s3_5_desc"];

    public static string ugc4s3_6_desc => Translation[Current]["ugc4s3_6_desc"];

    public static string ugc4s3_7_desc => Translation[Current]["ugc4s3_7_desc"];

    public static string ugc4s3_8_desc => Translation[Current]["ugc4s3_8_desc"];

    public static string ugc4s3_9_desc => Translation[Current]["ugc4s3_9_desc"];

    /// <summary>
    /// The fourth desc block continues the same scheme, with keys ugc4s4_0_desc to ugc4s4_9_desc.
    /// </summary>
    public static string ugc4s4_0_desc => Translation[Current]["ugc4s4_0_desc"];

    public static string ugc4s4_1_desc => Translation[Current]["ugc4s4_1_desc"];

    public static string ugc4s4_2_desc => Translation[Current]["ugc4s4_2_desc"];

    public static string ugc4s4_3_desc => Translation[Current]["ugc4s4_3_desc"];

    public static string ugc4s4_4_desc => Translation[Current]["ugc4s4_4_desc"];

    public static string ugc4s4_5_desc => Translation[Current]["ugc4s4_5_desc"];

    public static string ugc4s4_6_desc => Translation[Current]["ugc4s4_6_desc"];

    public static string ugc4s4_7_desc => Translation[Current]["ugc4s4_7_desc"];

    public static string ugc4s4_8_desc => Translation[Current]["ugc4s4_8_desc"];

    public static string ugc4s4_9_desc => Translation[Current]["ugc4s4_9_desc"];

    public static string ugc4s5_0_desc => Translation[Current]["ugc4s5_0_desc"];

    public static string ugc4s5_1_desc => Translation[Current]["ugc4s5_1_desc"];

    public static string ugc4s5_2_desc => Translation[Current]["ugc4s5_2_desc"];

    public static string ugc4s5_3_desc => Translation[Current]["ugc4s5_3_desc"];

    public static string ugc4s5_4_desc => Translation[Current]["ugc4s5_4_desc"];

    public static string ugc4s5_5_desc => Translation[Current]["ugc4s5_5_desc"];

    public static string ugc4s5_6_desc => Translation[Current]["ugc4s5_6_desc"];

    public static string ugc4s5_7_desc => Translation[Current]["ugc4s5_7_desc"];

    public static string ugc4s5_8_desc => Translation[Current]["ugc4s5_8_desc"];

    /// <summary>
    /// ugc4s5_9_desc is the last key in the 5 × 10 desc grid. The ugc5 names follow it.
    /// </summary>
    public static string ugc4s5_9_desc => Translation[Current]["ugc4s5_9_desc"];

    /// <summary>
    /// ugc5 name keys repeat the ugc4 pattern: two-digit zero-padded numbers from 01 to 50 under
    /// their own prefix, so they never collide with ugc4 entries.
    /// </summary>
    public static string ugc5_name_01 => Translation[Current]["ugc5_name_01"];

    public static string ugc5_name_02 => Translation[Current]["ugc5_name_02"];

    public static string ugc5_name_03 => Translation[Current]["ugc5_name_03"];

    public static string ugc5_name_04 => Translation[Current]["ugc5_name_04"];

    public static string ugc5_name_05 => Translation[Current]["ugc5_name_05"];

    public static string ugc5_name_06 => Translation[Current]["ugc5_name_06"];

    public static string ugc5_name_07 => Translation[Current]["ugc5_name_07"];

    public static string ugc5_name_08 => Translation[Current]["ugc5_name_08"];

    public static string ugc5_name_09 => Translation[Current]["ugc5_name_09"];

    public static string ugc5_name_10 => Translation[Current]["ugc5_name_10"];

    public static string ugc5_name_11 => Translation[Current]["ugc5_name_11"];

    public static string ugc5_name_12 => Translation[Current]["ugc5_name_12"];

    public static string ugc5_name_13 => Translation[Current]["ugc5_name_13"];

    public static string ugc5_name_14 => Translation[Current]["ugc5_name_14"];

    public static string ugc5_name_15 => Translation[Current]["ugc5_name_15"];

    public static string ugc5_name_16 => Translation[Current]["ugc5_name_16"];

    public static string ugc5_name_17 => Translation[Current]["ugc5_name_17"];

    public static string ugc5_name_18 => Translation[Current]["ugc5_name_18"];

    public static string ugc5_name_19 => Translation[Current]["ugc5_name_19"];

    public static string ugc5_name_20 => Translation[Current]["ugc5_name_20"];

    public static string ugc5_name_21 => Translation[Current]["ugc5_name_21"];

    public static string ugc5_name_22 => Translation[Current]["ugc5_name_22"];

    public static string ugc5_name_23 => Translation[Current]["ugc5_name_23"];

    public static string ugc5_name_24 => Translation[Current]["ugc5_name_24"];

    public static string ugc5_name_25 => Translation[Current]["ugc5_name_25"];

    public static string ugc5_name_26 => Translation[Current]["ugc5_name_26"];

    public static string ugc5_name_27 => Translation[Current]["ugc5_name_27"];

    public static string ugc5_name_28 => Translation[Current]["ugc5_name_28"];

    public static string ugc5_name_29 => Translation[Current]["ugc5_name_29"];

    public static string ugc5_name_30 => Translation[Current]["ugc5_name_30"];

    public static string ugc5_name_31 => Translation[Current]["ugc5_name_31"];

    public static string ugc5_name_32 => Translation[Current]["ugc5_name_32"];

    public static string ugc5_name_33 => Translation[Current]["ugc5_name_33"];

    public static string ugc5_name_34 => Translation[Current]["ugc5_name_34"];

    public static string ugc5_name_35 => Translation[Current]["ugc5_name_35"];

    public static string ugc5_name_36 => Translation[Current]["ugc5_name_36"];

    public static string ugc5_name_37 => Translation[Current]["ugc5_name_37"];

    public static string ugc5_name_38 => Translation[Current]["ugc5_name_38"];

    public static string ugc5_name_39 => Translation[Current]["ugc5_name_39"];

    public static string ugc5_name_40 => Translation[Current]["ugc5_name_40"];

    public static string ugc5_name_41 => Translation[Current]["ugc5_name_41"];

    public static string ugc5_name_42 => Translation[Current]["ugc5_name_42"];

    public static string ugc5_name_43 => Translation[Current]["ugc5_name_43"];

    public static string ugc5_name_44 => Translation[Current]["ugc5_name_44"];

    public static string ugc5_name_45 => Translation[Current]["ugc5_name_45"];

    public static string ugc5_name_46 => Translation[Current]["ugc5_name_46"];

    public static string ugc5_name_47 => Translation[Current]["ugc5_name_47"];

    public static string ugc5_name_48 => Translation[Current]["ugc5_name_48"];

    public static string ugc5_name_49 => Translation[Current]["ugc5_name_49"];

    public static string ugc5_name_50 => Translation[Current]["ugc5_name_50"];

    /// <summary>
    /// Level names of the ugc6 pack, 01 to 52; level panels look them up by reflection.
    /// </summary>
    public static string ugc6_name_01 => Translation[Current]["ugc6_name_01"];
    /// <summary>
    /// This group continues from ugc6_name_01 above and goes two further than the ugc4 and ugc5
    /// name groups, ending at 52 instead of 50.
    /// </summary>
    public static string ugc6_name_02 => Translation[Current]["ugc6_name_02"];
    public static string ugc6_name_03 => Translation[Current]["ugc6_name_03"];
    public static string ugc6_name_04 => Translation[Current]["ugc6_name_04"];
    public static string ugc6_name_05 => Translation[Current]["ugc6_name_05"];
    public static string ugc6_name_06 => Translation[Current]["ugc6_name_06"];
    public static string ugc6_name_07 => Translation[Current]["ugc6_name_07"];
    public static string ugc6_name_08 => Translation[Current]["ugc6_name_08"];
    public static string ugc6_name_09 => Translation[Current]["ugc6_name_09"];
    public static string ugc6_name_10 => Translation[Current]["ugc6_name_10"];
    public static string ugc6_name_11 => Translation[Current]["ugc6_name_11"];
    public static string ugc6_name_12 => Translation[Current]["ugc6_name_12"];
    public static string ugc6_name_13 => Translation[Current]["ugc6_name_13"];
    public static string ugc6_name_14 => Translation[Current]["ugc6_name_14"];
    public static string ugc6_name_15 => Translation[Current]["ugc6_name_15"];
    public static string ugc6_name_16 => Translation[Current]["ugc6_name_16"];
    public static string ugc6_name_17 => Translation[Current]["ugc6_name_17"];
    public static string ugc6_name_18 => Translation[Current]["ugc6_name_18"];
    public static string ugc6_name_19 => Translation[Current]["ugc6_name_19"];
    public static string ugc6_name_20 => Translation[Current]["ugc6_name_20"];
    public static string ugc6_name_21 => Translation[Current]["ugc6_name_21"];
    public static string ugc6_name_22 => Translation[Current]["ugc6_name_22"];
    public static string ugc6_name_23 => Translation[Current]["ugc6_name_23"];
    public static string ugc6_name_24 => Translation[Current]["ugc6_name_24"];
    public static string ugc6_name_25 => Translation[Current]["ugc6_name_25"];
    public static string ugc6_name_26 => Translation[Current]["ugc6_name_26"];
    public static string ugc6_name_27 => Translation[Current]["ugc6_name_27"];
    public static string ugc6_name_28 => Translation[Current]["ugc6_name_28"];
    public static string ugc6_name_29 => Translation[Current]["ugc6_name_29"];
    public static string ugc6_name_30 => Translation[Current]["ugc6_name_30"];
    public static string ugc6_name_31 => Translation[Current]["ugc6_name_31"];
    public static string ugc6_name_32 => Translation[Current]["ugc6_name_32"];
    public static string ugc6_name_33 => Translation[Current]["ugc6_name_33"];
    public static string ugc6_name_34 => Translation[Current]["ugc6_name_34"];
    public static string ugc6_name_35 => Translation[Current]["ugc6_name_35"];
    public static string ugc6_name_36 => Translation[Current]["ugc6_name_36"];
    public static string ugc6_name_37 => Translation[Current]["ugc6_name_37"];
    public static string ugc6_name_38 => Translation[Current]["ugc6_name_38"];
    public static string ugc6_name_39 => Translation[Current]["ugc6_name_39"];
    public static string ugc6_name_40 => Translation[Current]["ugc6_name_40"];
    public static string ugc6_name_41 => Translation[Current]["ugc6_name_41"];
    public static string ugc6_name_42 => Translation[Current]["ugc6_name_42"];
    public static string ugc6_name_43 => Translation[Current]["ugc6_name_43"];
    public static string ugc6_name_44 => Translation[Current]["ugc6_name_44"];
    public static string ugc6_name_45 => Translation[Current]["ugc6_name_45"];
    public static string ugc6_name_46 => Translation[Current]["ugc6_name_46"];
    public static string ugc6_name_47 => Translation[Current]["ugc6_name_47"];
    public static string ugc6_name_48 => Translation[Current]["ugc6_name_48"];
    public static string ugc6_name_49 => Translation[Current]["ugc6_name_49"];
    public static string ugc6_name_50 => Translation[Current]["ugc6_name_50"];
    public static string ugc6_name_51 => Translation[Current]["ugc6_name_51"];
    /// <summary>
    /// ugc6_name_52 is the highest-numbered ugc6 key.
    /// </summary>
    public static string ugc6_name_52 => Translation[Current]["ugc6_name_52"];

    /// <summary>
    /// ugc5 desc keys cover only blocks s1 and s2, giving 2 × 10 = 20 keys, fewer than the 50 ugc5
    /// name keys. They use the same s&lt;block&gt;_&lt;digit&gt; form as the ugc4 descs.
    /// </summary>
    public static string ugc5s1_0_desc => Translation[Current]["ugc5s1_0_desc"];

    public static string ugc5s1_1_desc => Translation[Current]["ugc5s1_1_desc"];

    public static string ugc5s1_2_desc => Translation[Current]["ugc5s1_2_desc"];

    public static string ugc5s1_3_desc => Translation[Current]["ugc5s1_3_desc"];

    public static string ugc5s1_4_desc => Translation[Current]["ugc5s1_4_desc"];

    public static string ugc5s1_5_desc => Translation[Current]["ugc5s1_5_desc"];

    public static string ugc5s1_6_desc => Translation[Current]["ugc5s1_6_desc"];

    public static string ugc5s1_7_desc => Translation[Current]["ugc5s1_7_desc"];

    public static string ugc5s1_8_desc => Translation[Current]["ugc5s1_8_desc"];

    public static string ugc5s1_9_desc => Translation[Current]["ugc5s1_9_desc"];

    /// <summary>
    /// The second ugc5 desc block rolls over from ugc5s1_9_desc to ugc5s2_0_desc.
    /// </summary>
    public static string ugc5s2_0_desc => Translation[Current]["ugc5s2_0_desc"];

    public static string ugc5s2_1_desc => Translation[Current]["ugc5s2_1_desc"];

    public static string ugc5s2_2_desc => Translation[Current]["ugc5s2_2_desc"];

    public static string ugc5s2_3_desc => Translation[Current]["ugc5s2_3_desc"];

    public static string ugc5s2_4_desc => Translation[Current]["ugc5s2_4_desc"];

    public static string ugc5s2_5_desc => Translation[Current]["ugc5s2_5_desc"];

    public static string ugc5s2_6_desc => Translation[Current]["ugc5s2_6_desc"];

    public static string ugc5s2_7_desc => Translation[Current]["ugc5s2_7_desc"];

    public static string ugc5s2_8_desc => Translation[Current]["ugc5s2_8_desc"];

    /// <summary>
    /// ugc5s2_9_desc is the last property in the class. It reads its entry in the same two steps as
    /// every other property.
    /// </summary>
    public static string ugc5s2_9_desc => Translation[Current]["ugc5s2_9_desc"];
}
