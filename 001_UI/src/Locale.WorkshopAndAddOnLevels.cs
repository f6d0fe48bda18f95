/*
 * Exposes a fixed set of user-interface strings for the current language as read-only static
 * properties on Locale. Every property here has the same body: it indexes Translation with Current
 * to pick a language table, then indexes that table with a string literal identical to the
 * property's own name. Nothing is cached, so each read repeats both lookups and reflects whatever
 * Current holds at that moment. No property takes arguments or formats its result; callers receive
 * the stored text unchanged and do any composition themselves.
 */
using System.Collections.Generic;

public static partial class Locale
{
	/// <summary>
	/// The key literal is written separately from the property name. Renaming the property does not
	/// change which entry is read, and editing only the literal changes the text without touching
	/// any caller. Keep the two identical when adding or renaming entries, as every property in
	/// this class does, so that a key can be found by searching for its property name.
	/// </summary>
	public static string ConfirmReset => Translation[Current]["ConfirmReset"];
	public static string Workshop => Translation[Current]["Workshop"];
	public static string LevelEditor => Translation[Current]["LevelEditor"];
	/// <summary>
	/// AllLevels, Featured, MyLevels and Subscribed are independent keys; nothing in this class
	/// groups them or relates them to one another, and their order in the file has no effect on
	/// lookup.
	/// </summary>
	public static string AllLevels => Translation[Current]["AllLevels"];
	public static string Featured => Translation[Current]["Featured"];
	public static string MyLevels => Translation[Current]["MyLevels"];
	public static string Subscribed => Translation[Current]["Subscribed"];
	public static string SortBy => Translation[Current]["SortBy"];
	public static string Search => Translation[Current]["Search"];
	public static string LevelsOf => Translation[Current]["LevelsOf"];
	public static string MapBy => Translation[Current]["MapBy"];
	public static string ByAuthor => Translation[Current]["ByAuthor"];
	public static string Author => Translation[Current]["Author"];
	public static string Description => Translation[Current]["Description"];
	/// <summary>
	/// PopularFirst and NewFirst sit apart from SortByAuthor, SortByPlayTime and SortBy3StarTime
	/// further down; position in the class does not matter, since each property resolves only its
	/// own literal at the moment it is read.
	/// </summary>
	public static string PopularFirst => Translation[Current]["PopularFirst"];
	public static string NewFirst => Translation[Current]["NewFirst"];
	public static string Subscribe => Translation[Current]["Subscribe"];
	public static string Play => Translation[Current]["Play"];
	public static string Pending => Translation[Current]["Pending"];
	public static string StartLevelPaused => Translation[Current]["StartLevelPaused"];
	public static string GameSettings => Translation[Current]["GameSettings"];
	public static string WorkshopTitle => Translation[Current]["WorkshopTitle"];
	public static string HidePlayedLevels => Translation[Current]["HidePlayedLevels"];
	public static string LevelsHidden => Translation[Current]["LevelsHidden"];
	/// <summary>
	/// GameTime, Funds, RealTime and YourBest return labels only; no numeric value passes through
	/// these properties, so any figure shown beside them has to be combined with the label outside
	/// Locale.
	/// </summary>
	public static string GameTime => Translation[Current]["GameTime"];
	public static string Funds => Translation[Current]["Funds"];
	public static string RealTime => Translation[Current]["RealTime"];
	public static string YourBest => Translation[Current]["YourBest"];
	public static string Summary => Translation[Current]["Summary"];
	public static string WorldRatings => Translation[Current]["WorldRatings"];
	public static string Briefing => Translation[Current]["Briefing"];
	public static string OutOfSafeAreaWarning => Translation[Current]["OutOfSafeAreaWarning"];
	public static string NewEngine => Translation[Current]["NewEngine"];
	public static string BestFromWorkshop => Translation[Current]["BestFromWorkshop"];
	public static string FetchingLevelsFromWorkshop => Translation[Current]["FetchingLevelsFromWorkshop"];
	/// <summary>
	/// Days, Hours, Minutes and Seconds are four separate lookups. Showing two units side by side
	/// costs one two-step lookup per unit read, and if Current changes between those reads the
	/// parts come from different language tables.
	/// </summary>
	public static string Days => Translation[Current]["Days"];
	public static string Hours => Translation[Current]["Hours"];
	public static string Minutes => Translation[Current]["Minutes"];
	public static string Seconds => Translation[Current]["Seconds"];
	/// <summary>
	/// UpdateRequired and NoData are fetched like every other entry; the key is resolved only when
	/// the property is read, so whatever happens for an absent entry happens at that read, not when
	/// Locale is first touched.
	/// </summary>
	public static string UpdateRequired => Translation[Current]["UpdateRequired"];
	public static string NoData => Translation[Current]["NoData"];
	public static string NoLocomotives => Translation[Current]["NoLocomotives"];
	public static string ReturnToSwitchModeAutomatically => Translation[Current]["ReturnToSwitchModeAutomatically"];
	/// <summary>
	/// DoNotBuildMoreThanXBridges and DoNotBuildMoreThanXTunnels are returned exactly as stored;
	/// this class performs no substitution, so whatever the stored text contains reaches the caller
	/// untouched and any number must be inserted by the caller.
	/// </summary>
	public static string DoNotBuildMoreThanXBridges => Translation[Current]["DoNotBuildMoreThanXBridges"];
	public static string DoNotBuildMoreThanXTunnels => Translation[Current]["DoNotBuildMoreThanXTunnels"];
	public static string DoNotReverseTrains => Translation[Current]["DoNotReverseTrains"];
	/// <summary>
	/// dlc1_title uses a lowercase literal while the level keys below use an uppercase prefix; each
	/// literal is passed to the indexer unchanged and nothing here normalizes case, so the stored
	/// keys must be spelled the way these literals are.
	/// </summary>
	public static string dlc1_title => Translation[Current]["dlc1_title"];
	/// <summary>
	/// DLC1_Level1 through DLC1_Level20 form one run of twenty keys numbered from 1, followed by
	/// DLC1_Season1 and DLC1_Season2; adding a twenty-first level means adding both a property and
	/// a stored entry under the same literal.
	/// </summary>
	public static string DLC1_Level1 => Translation[Current]["DLC1_Level1"];
	public static string DLC1_Level2 => Translation[Current]["DLC1_Level2"];
	public static string DLC1_Level3 => Translation[Current]["DLC1_Level3"];
	public static string DLC1_Level4 => Translation[Current]["DLC1_Level4"];
	public static string DLC1_Level5 => Translation[Current]["DLC1_Level5"];
	public static string DLC1_Level6 => Translation[Current]["DLC1_Level6"];
	public static string DLC1_Level7 => Translation[Current]["DLC1_Level7"];
	public static string DLC1_Level8 => Translation[Current]["DLC1_Level8"];
	public static string DLC1_Level9 => Translation[Current]["DLC1_Level9"];
	public static string DLC1_Level10 => Translation[Current]["DLC1_Level10"];
	public static string DLC1_Level11 => Translation[Current]["DLC1_Level11"];
	public static string DLC1_Level12 => Translation[Current]["DLC1_Level12"];
	public static string DLC1_Level13 => Translation[Current]["DLC1_Level13"];
	public static string DLC1_Level14 => Translation[Current]["DLC1_Level14"];
	public static string DLC1_Level15 => Translation[Current]["DLC1_Level15"];
	public static string DLC1_Level16 => Translation[Current]["DLC1_Level16"];
	public static string DLC1_Level17 => Translation[Current]["DLC1_Level17"];
	public static string DLC1_Level18 => Translation[Current]["DLC1_Level18"];
	public static string DLC1_Level19 => Translation[Current]["DLC1_Level19"];
	public static string DLC1_Level20 => Translation[Current]["DLC1_Level20"];
	public static string DLC1_Season1 => Translation[Current]["DLC1_Season1"];
	public static string DLC1_Season2 => Translation[Current]["DLC1_Season2"];
	/// <summary>
	/// Loco1_4 to Loco6_4 is a run of six keys sharing the trailing 4; a second run ending in 5
	/// begins at Loco1_5. The suffix is part of the literal, so Loco1_4 and Loco1_5 are distinct
	/// entries and neither falls back to the other here.
	/// </summary>
	public static string Loco1_4 => Translation[Current]["Loco1_4"];
	public static string Loco2_4 => Translation[Current]["Loco2_4"];
	public static string Loco3_4 => Translation[Current]["Loco3_4"];
	public static string Loco4_4 => Translation[Current]["Loco4_4"];
	public static string Loco5_4 => Translation[Current]["Loco5_4"];
	public static string Loco6_4 => Translation[Current]["Loco6_4"];
	/// <summary>
	/// Achievement entries come in _NAME and _DESC pairs, each a separate property and a separate
	/// lookup; Alchemist and Astrophysicist give two pairs, four keys in all. Reading one half of a
	/// pair does not read the other.
	/// </summary>
	public static string AchievementAlchemist_NAME => Translation[Current]["AchievementAlchemist_NAME"];
	public static string AchievementAlchemist_DESC => Translation[Current]["AchievementAlchemist_DESC"];
	public static string AchievementAstrophysicist_NAME => Translation[Current]["AchievementAstrophysicist_NAME"];
	public static string AchievementAstrophysicist_DESC => Translation[Current]["AchievementAstrophysicist_DESC"];
	/// <summary>
	/// TooltipScheduleTrainButton and HotkeySchedule are unrelated lookups; neither property reads
	/// or depends on the other.
	/// </summary>
	public static string TooltipScheduleTrainButton => Translation[Current]["TooltipScheduleTrainButton"];
	public static string HotkeySchedule => Translation[Current]["HotkeySchedule"];
	public static string SortByAuthor => Translation[Current]["SortByAuthor"];
	public static string SortByPlayTime => Translation[Current]["SortByPlayTime"];
	public static string SortBy3StarTime => Translation[Current]["SortBy3StarTime"];
	public static string TooltipEmbargo => Translation[Current]["TooltipEmbargo"];
	public static string GamepadSupport => Translation[Current]["GamepadSupport"];
	/// <summary>
	/// CountedDrivethrough, OneWayDrivethrough, PaidDrivethrough and EmbargoStation are plain label
	/// keys; TooltipEmbargo above is a separate entry, so changing one text leaves the others as
	/// stored.
	/// </summary>
	public static string CountedDrivethrough => Translation[Current]["CountedDrivethrough"];
	public static string OneWayDrivethrough => Translation[Current]["OneWayDrivethrough"];
	public static string PaidDrivethrough => Translation[Current]["PaidDrivethrough"];
	public static string EmbargoStation => Translation[Current]["EmbargoStation"];
	public static string Warehouse => Translation[Current]["Warehouse"];
	public static string Decompositor => Translation[Current]["Decompositor"];
	public static string KimberliteMine => Translation[Current]["KimberliteMine"];
	public static string DiamondFactory => Translation[Current]["DiamondFactory"];
	/// <summary>
	/// The second six-key Loco run, Loco1_5 through Loco6_5, laid out the same way as the run
	/// ending in 4.
	/// </summary>
	public static string Loco1_5 => Translation[Current]["Loco1_5"];
	public static string Loco2_5 => Translation[Current]["Loco2_5"];
	public static string Loco3_5 => Translation[Current]["Loco3_5"];
	public static string Loco4_5 => Translation[Current]["Loco4_5"];
	public static string Loco5_5 => Translation[Current]["Loco5_5"];
	public static string Loco6_5 => Translation[Current]["Loco6_5"];
	/// <summary>
	/// The twelve keys from TankRes to ArtifactRes all end in Res; the suffix is part of each
	/// literal, and KimberlitRes is spelled differently from the KimberliteMine key above, so each
	/// must be matched exactly as written.
	/// </summary>
	public static string TankRes => Translation[Current]["TankRes"];
	public static string BusRes => Translation[Current]["BusRes"];
	public static string VanRes => Translation[Current]["VanRes"];
	public static string TruckRes => Translation[Current]["TruckRes"];
	public static string DiamondsRes => Translation[Current]["DiamondsRes"];
	public static string KimberlitRes => Translation[Current]["KimberlitRes"];
	public static string FishRes => Translation[Current]["FishRes"];
	public static string TorchRes => Translation[Current]["TorchRes"];
	public static string PotatoRes => Translation[Current]["PotatoRes"];
	public static string BuggyRes => Translation[Current]["BuggyRes"];
	public static string CyberCrystalRes => Translation[Current]["CyberCrystalRes"];
	public static string ArtifactRes => Translation[Current]["ArtifactRes"];
	/// <summary>
	/// DLC2 level names and descriptions are interleaved: each DLC2_LevelN sits directly above a
	/// description key whose index is zero-based within one of two series. For N from 1 to 10 the
	/// neighbour is dlc2s1_(N-1)_desc, so DLC2_Level1 sits with dlc2s1_0_desc and DLC2_Level10 with
	/// dlc2s1_9_desc. The pairing is placement only; no property refers to another, and each
	/// literal is resolved on its own.
	/// </summary>
	public static string DLC2_Level1 => Translation[Current]["DLC2_Level1"];
	public static string dlc2s1_0_desc => Translation[Current]["dlc2s1_0_desc"];
	public static string DLC2_Level2 => Translation[Current]["DLC2_Level2"];
	public static string dlc2s1_1_desc => Translation[Current]["dlc2s1_1_desc"];
	public static string DLC2_Level3 => Translation[Current]["DLC2_Level3"];
	public static string dlc2s1_2_desc => Translation[Current]["dlc2s1_2_desc"];
	public static string DLC2_Level4 => Translation[Current]["DLC2_Level4"];
	public static string dlc2s1_3_desc => Translation[Current]["dlc2s1_3_desc"];
	public static string DLC2_Level5 => Translation[Current]["DLC2_Level5"];
	public static string dlc2s1_4_desc => Translation[Current]["dlc2s1_4_desc"];
	public static string DLC2_Level6 => Translation[Current]["DLC2_Level6"];
	public static string dlc2s1_5_desc => Translation[Current]["dlc2s1_5_desc"];
	public static string DLC2_Level7 => Translation[Current]["DLC2_Level7"];
	public static string dlc2s1_6_desc => Translation[Current]["dlc2s1_6_desc"];
	public static string DLC2_Level8 => Translation[Current]["DLC2_Level8"];
	public static string dlc2s1_7_desc => Translation[Current]["dlc2s1_7_desc"];
	public static string DLC2_Level9 => Translation[Current]["DLC2_Level9"];
	public static string dlc2s1_8_desc => Translation[Current]["dlc2s1_8_desc"];
	public static string DLC2_Level10 => Translation[Current]["DLC2_Level10"];
	public static string dlc2s1_9_desc => Translation[Current]["dlc2s1_9_desc"];
	/// <summary>
	/// From DLC2_Level11 the neighbour moves to the second series, dlc2s2_(N-11)_desc: DLC2_Level14
	/// sits with dlc2s2_3_desc, since 14 minus 11 is 3, and DLC2_Level20 closes with dlc2s2_9_desc.
	/// </summary>
	public static string DLC2_Level11 => Translation[Current]["DLC2_Level11"];
	public static string dlc2s2_0_desc => Translation[Current]["dlc2s2_0_desc"];
	public static string DLC2_Level12 => Translation[Current]["DLC2_Level12"];
	public static string dlc2s2_1_desc => Translation[Current]["dlc2s2_1_desc"];
	public static string DLC2_Level13 => Translation[Current]["DLC2_Level13"];
	public static string dlc2s2_2_desc => Translation[Current]["dlc2s2_2_desc"];
	public static string DLC2_Level14 => Translation[Current]["DLC2_Level14"];
	public static string dlc2s2_3_desc => Translation[Current]["dlc2s2_3_desc"];
	public static string DLC2_Level15 => Translation[Current]["DLC2_Level15"];
	public static string dlc2s2_4_desc => Translation[Current]["dlc2s2_4_desc"];
	public static string DLC2_Level16 => Translation[Current]["DLC2_Level16"];
	public static string dlc2s2_5_desc => Translation[Current]["dlc2s2_5_desc"];
	public static string DLC2_Level17 => Translation[Current]["DLC2_Level17"];
	public static string dlc2s2_6_desc => Translation[Current]["dlc2s2_6_desc"];
	public static string DLC2_Level18 => Translation[Current]["DLC2_Level18"];
	public static string dlc2s2_7_desc => Translation[Current]["dlc2s2_7_desc"];
	public static string DLC2_Level19 => Translation[Current]["DLC2_Level19"];
	public static string dlc2s2_8_desc => Translation[Current]["dlc2s2_8_desc"];
	public static string DLC2_Level20 => Translation[Current]["DLC2_Level20"];
	public static string dlc2s2_9_desc => Translation[Current]["dlc2s2_9_desc"];
	/// <summary>
	/// DLC2_Season1 and DLC2_Season2 follow the twenty DLC2 levels, two keys matching in count the
	/// two description series s1 and s2; dlc2_title uses the lowercase form, like dlc1_title.
	/// </summary>
	public static string DLC2_Season1 => Translation[Current]["DLC2_Season1"];
	public static string DLC2_Season2 => Translation[Current]["DLC2_Season2"];
	public static string dlc2_title => Translation[Current]["dlc2_title"];
	/// <summary>
	/// Two more _NAME and _DESC achievement pairs, RedDwarf and Superstar, each half resolved
	/// independently like the earlier pairs.
	/// </summary>
	public static string AchievementRedDwarf_NAME => Translation[Current]["AchievementRedDwarf_NAME"];
	public static string AchievementRedDwarf_DESC => Translation[Current]["AchievementRedDwarf_DESC"];
	public static string AchievementSuperstar_NAME => Translation[Current]["AchievementSuperstar_NAME"];
	public static string AchievementSuperstar_DESC => Translation[Current]["AchievementSuperstar_DESC"];
	/// <summary>
	/// AddOnsTitle is followed by six title keys, ugc1_title through ugc6_title, numbered from 1
	/// with no gap.
	/// </summary>
	public static string AddOnsTitle => Translation[Current]["AddOnsTitle"];
	public static string ugc1_title => Translation[Current]["ugc1_title"];
	public static string ugc2_title => Translation[Current]["ugc2_title"];
	public static string ugc3_title => Translation[Current]["ugc3_title"];
	public static string ugc4_title => Translation[Current]["ugc4_title"];
	public static string ugc5_title => Translation[Current]["ugc5_title"];
	public static string ugc6_title => Translation[Current]["ugc6_title"];
	/// <summary>
	/// ugc1_name_1 through ugc1_name_50 are fifty keys counted from 1. The description keys that
	/// follow also number fifty but are counted differently, so the same position in the two runs
	/// carries different suffixes.
	/// </summary>
	public static string ugc1_name_1 => Translation[Current]["ugc1_name_1"];
	public static string ugc1_name_2 => Translation[Current]["ugc1_name_2"];
	public static string ugc1_name_3 => Translation[Current]["ugc1_name_3"];
	public static string ugc1_name_4 => Translation[Current]["ugc1_name_4"];
	public static string ugc1_name_5 => Translation[Current]["ugc1_name_5"];
	public static string ugc1_name_6 => Translation[Current]["ugc1_name_6"];
	public static string ugc1_name_7 => Translation[Current]["ugc1_name_7"];
	public static string ugc1_name_8 => Translation[Current]["ugc1_name_8"];
	public static string ugc1_name_9 => Translation[Current]["ugc1_name_9"];
	public static string ugc1_name_10 => Translation[Current]["ugc1_name_10"];
	public static string ugc1_name_11 => Translation[Current]["ugc1_name_11"];
	public static string ugc1_name_12 => Translation[Current]["ugc1_name_12"];
	public static string ugc1_name_13 => Translation[Current]["ugc1_name_13"];
	public static string ugc1_name_14 => Translation[Current]["ugc1_name_14"];
	public static string ugc1_name_15 => Translation[Current]["ugc1_name_15"];
	public static string ugc1_name_16 => Translation[Current]["ugc1_name_16"];
	public static string ugc1_name_17 => Translation[Current]["ugc1_name_17"];
	public static string ugc1_name_18 => Translation[Current]["ugc1_name_18"];
	public static string ugc1_name_19 => Translation[Current]["ugc1_name_19"];
	public static string ugc1_name_20 => Translation[Current]["ugc1_name_20"];
	public static string ugc1_name_21 => Translation[Current]["ugc1_name_21"];
	public static string ugc1_name_22 => Translation[Current]["ugc1_name_22"];
	public static string ugc1_name_23 => Translation[Current]["ugc1_name_23"];
	public static string ugc1_name_24 => Translation[Current]["ugc1_name_24"];
	public static string ugc1_name_25 => Translation[Current]["ugc1_name_25"];
	public static string ugc1_name_26 => Translation[Current]["ugc1_name_26"];
	public static string ugc1_name_27 => Translation[Current]["ugc1_name_27"];
	public static string ugc1_name_28 => Translation[Current]["ugc1_name_28"];
	public static string ugc1_name_29 => Translation[Current]["ugc1_name_29"];
	public static string ugc1_name_30 => Translation[Current]["ugc1_name_30"];
	public static string ugc1_name_31 => Translation[Current]["ugc1_name_31"];
	public static string ugc1_name_32 => Translation[Current]["ugc1_name_32"];
	public static string ugc1_name_33 => Translation[Current]["ugc1_name_33"];
	public static string ugc1_name_34 => Translation[Current]["ugc1_name_34"];
	public static string ugc1_name_35 => Translation[Current]["ugc1_name_35"];
	public static string ugc1_name_36 => Translation[Current]["ugc1_name_36"];
	public static string ugc1_name_37 => Translation[Current]["ugc1_name_37"];
	public static string ugc1_name_38 => Translation[Current]["ugc1_name_38"];
	public static string ugc1_name_39 => Translation[Current]["ugc1_name_39"];
	public static string ugc1_name_40 => Translation[Current]["ugc1_name_40"];
	public static string ugc1_name_41 => Translation[Current]["ugc1_name_41"];
	public static string ugc1_name_42 => Translation[Current]["ugc1_name_42"];
	public static string ugc1_name_43 => Translation[Current]["ugc1_name_43"];
	public static string ugc1_name_44 => Translation[Current]["ugc1_name_44"];
	public static string ugc1_name_45 => Translation[Current]["ugc1_name_45"];
	public static string ugc1_name_46 => Translation[Current]["ugc1_name_46"];
	public static string ugc1_name_47 => Translation[Current]["ugc1_name_47"];
	public static string ugc1_name_48 => Translation[Current]["ugc1_name_48"];
	public static string ugc1_name_49 => Translation[Current]["ugc1_name_49"];
	public static string ugc1_name_50 => Translation[Current]["ugc1_name_50"];
	/// <summary>
	/// ugc1 descriptions use five series, ugc1s1 to ugc1s5, each indexed 0 to 9, giving fifty keys.
	/// Counting through both runs in order, the 23rd name key is ugc1_name_23 and the 23rd
	/// description key is ugc1s3_2_desc: 23 minus 1 is 22, which gives series 22 / 10 + 1 = 3 and
	/// index 22 % 10 = 2. Nothing in this class performs that mapping; each property returns only
	/// its own entry.
	/// </summary>
	public static string ugc1s1_0_desc => Translation[Current]["ugc1s1_0_desc"];
	public static string ugc1s1_1_desc => Translation[Current]["ugc1s1_1_desc"];
	public static string ugc1s1_2_desc => Translation[Current]["ugc1s1_2_desc"];
	public static string ugc1s1_3_desc => Translation[Current]["ugc1s1_3_desc"];
	public static string ugc1s1_4_desc => Translation[Current]["ugc1s1_4_desc"];
	public static string ugc1s1_5_desc => Translation[Current]["ugc1s1_5_desc"];
	public static string ugc1s1_6_desc => Translation[Current]["ugc1s1_6_desc"];
	public static string ugc1s1_7_desc => Translation[Current]["ugc1s1_7_desc"];
	public static string ugc1s1_8_desc => Translation[Current]["ugc1s1_8_desc"];
	public static string ugc1s1_9_desc => Translation[Current]["ugc1s1_9_desc"];
	public static string ugc1s2_0_desc => Translation[Current]["ugc1s2_0_desc"];
	public static string ugc1s2_1_desc => Translation[Current]["ugc1s2_1_desc"];
	public static string ugc1s2_2_desc => Translation[Current]["ugc1s2_2_desc"];
	public static string ugc1s2_3_desc => Translation[Current]["ugc1s2_3_desc"];
	public static string ugc1s2_4_desc => Translation[Current]["ugc1s2_4_desc"];
	public static string ugc1s2_5_desc => Translation[Current]["ugc1s2_5_desc"];
	public static string ugc1s2_6_desc => Translation[Current]["ugc1s2_6_desc"];
	public static string ugc1s2_7_desc => Translation[Current]["ugc1s2_7_desc"];
	public static string ugc1s2_8_desc => Translation[Current]["ugc1s2_8_desc"];
	public static string ugc1s2_9_desc => Translation[Current]["ugc1s2_9_desc"];
	public static string ugc1s3_0_desc => Translation[Current]["ugc1s3_0_desc"];
	public static string ugc1s3_1_desc => Translation[Current]["ugc1s3_1_desc"];
	public static string ugc1s3_2_desc => Translation[Current]["ugc1s3_2_desc"];
	public static string ugc1s3_3_desc => Translation[Current]["ugc1s3_3_desc"];
	public static string ugc1s3_4_desc => Translation[Current]["ugc1s3_4_desc"];
	public static string ugc1s3_5_desc => Translation[Current]["ugc1s3_5_desc"];
	public static string ugc1s3_6_desc => Translation[Current]["ugc1s3_6_desc"];
	public static string ugc1s3_7_desc => Translation[Current]["ugc1s3_7_desc"];
	public static string ugc1s3_8_desc => Translation[Current]["ugc1s3_8_desc"];
	public static string ugc1s3_9_desc => Translation[Current]["ugc1s3_9_desc"];
	public static string ugc1s4_0_desc => Translation[Current]["ugc1s4_0_desc"];
	public static string ugc1s4_1_desc => Translation[Current]["ugc1s4_1_desc"];
	public static string ugc1s4_2_desc => Translation[Current]["ugc1s4_2_desc"];
	public static string ugc1s4_3_desc => Translation[Current]["ugc1s4_3_desc"];
	public static string ugc1s4_4_desc => Translation[Current]["ugc1s4_4_desc"];
	public static string ugc1s4_5_desc => Translation[Current]["ugc1s4_5_desc"];
	public static string ugc1s4_6_desc => Translation[Current]["ugc1s4_6_desc"];
	public static string ugc1s4_7_desc => Translation[Current]["ugc1s4_7_desc"];
	public static string ugc1s4_8_desc => Translation[Current]["ugc1s4_8_desc"];
	public static string ugc1s4_9_desc => Translation[Current]["ugc1s4_9_desc"];
	/// <summary>
	/// ugc1s5 is the last series, so ugc1s5_9_desc is the fiftieth description key and lines up in
	/// order with ugc1_name_50.
	/// </summary>
	public static string ugc1s5_0_desc => Translation[Current]["ugc1s5_0_desc"];
	public static string ugc1s5_1_desc => Translation[Current]["ugc1s5_1_desc"];
	public static string ugc1s5_2_desc => Translation[Current]["ugc1s5_2_desc"];
	public static string ugc1s5_3_desc => Translation[Current]["ugc1s5_3_desc"];
	public static string ugc1s5_4_desc => Translation[Current]["ugc1s5_4_desc"];
	public static string ugc1s5_5_desc => Translation[Current]["ugc1s5_5_desc"];
	public static string ugc1s5_6_desc => Translation[Current]["ugc1s5_6_desc"];
	public static string ugc1s5_7_desc => Translation[Current]["ugc1s5_7_desc"];
	public static string ugc1s5_8_desc => Translation[Current]["ugc1s5_8_desc"];
	public static string ugc1s5_9_desc => Translation[Current]["ugc1s5_9_desc"];

	/// <summary>
	/// XLevels is returned as stored, like the bridge and tunnel limits; this class inserts no
	/// count into it.
	/// </summary>
	public static string XLevels => Translation[Current]["XLevels"];
	/// <summary>
	/// UGC_Chapter1 to UGC_Chapter5 are five keys, the same count as the ugc1 description series s1
	/// to s5, though no property links a chapter to a series.
	/// </summary>
	public static string UGC_Chapter1 => Translation[Current]["UGC_Chapter1"];
	public static string UGC_Chapter2 => Translation[Current]["UGC_Chapter2"];
	public static string UGC_Chapter3 => Translation[Current]["UGC_Chapter3"];
	public static string UGC_Chapter4 => Translation[Current]["UGC_Chapter4"];
	public static string UGC_Chapter5 => Translation[Current]["UGC_Chapter5"];
	/// <summary>
	/// ugc2 names run from ugc2_name_1 to ugc2_name_16, sixteen keys, and unlike the ugc1 block no
	/// ugc2 description keys appear in this class.
	/// </summary>
	public static string ugc2_name_1 => Translation[Current]["ugc2_name_1"];
	public static string ugc2_name_2 => Translation[Current]["ugc2_name_2"];
	public static string ugc2_name_3 => Translation[Current]["ugc2_name_3"];
	public static string ugc2_name_4 => Translation[Current]["ugc2_name_4"];
	public static string ugc2_name_5 => Translation[Current]["ugc2_name_5"];
	public static string ugc2_name_6 => Translation[Current]["ugc2_name_6"];
	public static string ugc2_name_7 => Translation[Current]["ugc2_name_7"];
	public static string ugc2_name_8 => Translation[Current]["ugc2_name_8"];
	public static string ugc2_name_9 => Translation[Current]["ugc2_name_9"];
	public static string ugc2_name_10 => Translation[Current]["ugc2_name_10"];
	public static string ugc2_name_11 => Translation[Current]["ugc2_name_11"];
	public static string ugc2_name_12 => Translation[Current]["ugc2_name_12"];
	public static string ugc2_name_13 => Translation[Current]["ugc2_name_13"];
	public static string ugc2_name_14 => Translation[Current]["ugc2_name_14"];
	public static string ugc2_name_15 => Translation[Current]["ugc2_name_15"];
	/// <summary>
	/// ugc2_name_16 is the last property; any entry added after it should keep the same two-step
	/// lookup with a literal equal to its name, so that searching by property name still finds
	/// every key.
	/// </summary>
	public static string ugc2_name_16 => Translation[Current]["ugc2_name_16"];

}
