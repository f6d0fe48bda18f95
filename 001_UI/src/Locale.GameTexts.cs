/*
 * Exposes every localized game string as a read-only static property of the partial Locale class,
 * so callers write Locale.Victory instead of indexing the translation table with a literal key.
 * Each getter does the same two-step lookup: it indexes Translation with Current to pick the
 * active locale's table, then indexes that table with a fixed key string. No value is cached, so
 * every read reflects whatever Current holds at that moment, and a language switch takes effect on
 * the next property read. Translation and Current are declared in another part of this class.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class Locale
{
    /// <summary>
    /// Same lookup as every property here: Translation[Current] picks the active table on each
    /// call, then the key selects the entry. This identifier is stored per locale like any other
    /// text, so every locale table must carry a "STEAM_ID" entry for this property to resolve.
    /// </summary>
    public static string       STEAM_ID   { get { return Translation[Current]["STEAM_ID"]; } }
    /// <summary>
    /// Returns the active table's own "LocaleName" entry. Each locale table holds its own value, so
    /// the result changes with Current like any other text.
    /// </summary>
    public static string     LocaleName   { get { return Translation[Current]["LocaleName"]; } }
    /// <summary>
    /// Read fresh from the table chosen by Current, so it changes together with LocaleName after a
    /// locale switch.
    /// </summary>
    public static string       Language   { get { return Translation[Current]["Language"]; } }
    /// <summary>
    /// Victory, Defeat and DefeatMessage each do two indexer calls per read and keep no copy. A
    /// caller that stores the returned string keeps the old language after Current changes, while
    /// re-reading the property picks up the new one.
    /// </summary>
    public static string        Victory   { get { return Translation[Current]["Victory"]; } }
    public static string         Defeat   { get { return Translation[Current]["Defeat"]; } }
    public static string  DefeatMessage   { get { return Translation[Current]["DefeatMessage"]; } }
    /// <summary>
    /// The key string equals the property name, "BriefingOld". Renaming the property does not
    /// rename the key, so translation tables keep working only while the literal stays the same.
    /// </summary>
    public static string    BriefingOld   { get { return Translation[Current]["BriefingOld"]; } }
    /// <summary>
    /// Menu-related keys. Each property name matches its key exactly, so adding a new entry means
    /// adding both a property here and a same-named key to every locale table.
    /// </summary>
    public static string           Menu   { get { return Translation[Current]["Menu"]; } }
    public static string       Continue   { get { return Translation[Current]["Continue"]; } }
    public static string        Restart   { get { return Translation[Current]["Restart"]; } }
    public static string          Begin   { get { return Translation[Current]["Begin"]; } }
    public static string         Finish   { get { return Translation[Current]["Finish"]; } }
    public static string       Settings   { get { return Translation[Current]["Settings"]; } }
    public static string           Quit   { get { return Translation[Current]["Quit"]; } }
    /// <summary>
    /// MainMenu and Menu are separate keys, so each locale table holds two distinct entries for
    /// them.
    /// </summary>
    public static string       MainMenu   { get { return Translation[Current]["MainMenu"]; } }
    public static string           Game   { get { return Translation[Current]["Game"]; } }
    /// <summary>
    /// Sound and video settings keys follow. A locale table without one of these keys leaves the
    /// result to whatever the Translation indexer does with an unknown key; the getter adds no
    /// fallback or default.
    /// </summary>
    public static string  SoundSettings   { get { return Translation[Current]["SoundSettings"]; } }
    public static string        Effects   { get { return Translation[Current]["Effects"]; } }
    public static string          Music   { get { return Translation[Current]["Music"]; } }
    public static string  VideoSettings   { get { return Translation[Current]["VideoSettings"]; } }
    public static string     Resolution   { get { return Translation[Current]["Resolution"]; } }
    /// <summary>
    /// Same getter shape as the lines around it; only the spacing before the brace differs. The
    /// "ResolutionPattern" key is looked up and returned unchanged, with no formatting applied
    /// here.
    /// </summary>
    public static string ResolutionPattern{ get { return Translation[Current]["ResolutionPattern"]; } }
    public static string        Quality   { get { return Translation[Current]["Quality"]; } }
    /// <summary>
    /// InterfaceScale, CameraMove and Fullscreen are plain label keys. Nothing here checks or
    /// builds the values; they come back exactly as stored in the active table.
    /// </summary>
    public static string InterfaceScale   { get { return Translation[Current]["InterfaceScale"]; } }
    public static string     CameraMove   { get { return Translation[Current]["CameraMove"]; } }
    public static string     Fullscreen   { get { return Translation[Current]["Fullscreen"]; } }
    /// <summary>
    /// Control and hotkey keys. Each is a separate entry, so the three speed hotkeys (X1, X2, X4)
    /// need three entries per locale table even where the wording is alike.
    /// </summary>
    public static string       Controls   { get { return Translation[Current]["Controls"]; } }
    public static string     InvertZoom   { get { return Translation[Current]["InvertZoom"]; } }
    public static string    ScrollSpeed   { get { return Translation[Current]["ScrollSpeed"]; } }
    public static string HotkeyJunctions  { get { return Translation[Current]["HotkeyJunctions"]; } }
    public static string    HotkeyRails   { get { return Translation[Current]["HotkeyRails"]; } }
    public static string  HotkeyDestroy   { get { return Translation[Current]["HotkeyDestroy"]; } }
    public static string   HotkeyBridge   { get { return Translation[Current]["HotkeyBridge"]; } }
    public static string   HotkeyTunnel   { get { return Translation[Current]["HotkeyTunnel"]; } }
    public static string    HotkeyPause   { get { return Translation[Current]["HotkeyPause"]; } }
    /// <summary>
    /// SpeedUp and SpeedDown carry no "Hotkey" prefix, unlike their neighbours. Lookup is by the
    /// exact literal, so the table keys must omit the prefix as well.
    /// </summary>
    public static string        SpeedUp   { get { return Translation[Current]["SpeedUp"]; } }
    public static string      SpeedDown   { get { return Translation[Current]["SpeedDown"]; } }
    public static string   HotkeySpeedX1  { get { return Translation[Current]["HotkeySpeedX1"]; } }
    public static string   HotkeySpeedX2  { get { return Translation[Current]["HotkeySpeedX2"]; } }
    public static string   HotkeySpeedX4  { get { return Translation[Current]["HotkeySpeedX4"]; } }
    /// <summary>
    /// Four quality keys, one per property. Each table must provide all four, since each getter
    /// looks up only its own key.
    /// </summary>
    public static string QualityFastest    { get { return Translation[Current]["QualityFastest"]; } }
    public static string  QualityGood      { get { return Translation[Current]["QualityGood"]; } }
    public static string QualityFantastic  { get { return Translation[Current]["QualityFantastic"]; } }
    public static string QualityRecommended{ get { return Translation[Current]["QualityRecommended"]; } }
    /// <summary>
    /// Apply, DeleteProgress, Delete and Cancel are four independent keys. Nothing links them, so a
    /// locale can word each one freely.
    /// </summary>
    public static string Apply            { get { return Translation[Current]["Apply"]; } }
    public static string DeleteProgress   { get { return Translation[Current]["DeleteProgress"]; } }
    public static string Delete           { get { return Translation[Current]["Delete"]; } }
    public static string Cancel           { get { return Translation[Current]["Cancel"]; } }
    /// <summary>
    /// TargetFrameRate and Unlimited come from separate keys, so any combined display text has to
    /// be assembled by the caller from both.
    /// </summary>
    public static string TargetFrameRate  { get { return Translation[Current]["TargetFrameRate"]; } }
    public static string Unlimited        { get { return Translation[Current]["Unlimited"]; } }
    /// <summary>
    /// Editor, Passed and Failed are single lookups like the rest, re-evaluated against Current on
    /// each read.
    /// </summary>
    public static string Editor           { get { return Translation[Current]["Editor"]; } }
    public static string Passed           { get { return Translation[Current]["Passed"]; } }
    public static string Failed           { get { return Translation[Current]["Failed"]; } }
    /// <summary>
    /// The declaration spans two lines only for width; the getter is the same two-step lookup with
    /// the key "DefeatLimiterZeroBalanceMessage".
    /// </summary>
    public static string DefeatLimiterZeroBalanceMessage  
                                          { get { return Translation[Current]["DefeatLimiterZeroBalanceMessage"]; } }
    /// <summary>
    /// Objective text keys follow. Names containing X suggest a number goes into the text, but
    /// these getters only return the stored string; any substitution happens in the caller, so the
    /// stored text must suit whatever formatting the caller applies.
    /// </summary>
    public static string EarnAtLeastXDollars { get { return Translation[Current]["EarnAtLeastXDollars"]; } }
    public static string SpentAtLeastXDollars { get { return Translation[Current]["SpentAtLeastXDollars"]; } }
    /// <summary>
    /// DoNotCrashTrains and the nearby DoNot keys are fixed strings from the active table, one
    /// indexer call per level each time they are read.
    /// </summary>
    public static string DoNotCrashTrains { get { return Translation[Current]["DoNotCrashTrains"]; } }
    /// <summary>
    /// The key begins with "LevelBonus", unlike the objective keys around it, and that prefix must
    /// appear in the locale tables exactly as written.
    /// </summary>
    public static string LevelBonusAdvancedTrains { get { return Translation[Current]["LevelBonusAdvancedTrains"]; } }
    public static string BuildAtLeastXRailTiles { get { return Translation[Current]["BuildAtLeastXRailTiles"]; } }
    public static string DoNotDestroyRails { get { return Translation[Current]["DoNotDestroyRails"]; } }
    public static string DoNotStopTrains { get { return Translation[Current]["DoNotStopTrains"]; } }
    public static string NoWrongDelivers { get { return Translation[Current]["NoWrongDelivers"]; } }
    /// <summary>
    /// Long key names are used verbatim; a typo in either the literal or the table breaks only this
    /// one lookup and leaves the others working.
    /// </summary>
    public static string DestroyObjectsAtLeastForXDollars { get { return Translation[Current]["DestroyObjectsAtLeastForXDollars"]; } }
    public static string DoNotDestroyObjectsMoreThanXDollars { get { return Translation[Current]["DoNotDestroyObjectsMoreThanXDollars"]; } }
    public static string DoNotPause       { get { return Translation[Current]["DoNotPause"]; } }
    public static string BlowUpXTrains    { get { return Translation[Current]["BlowUpXTrains"]; } }
    public static string DoWrongDeliverXTimes { get { return Translation[Current]["DoWrongDeliverXTimes"]; } }
    public static string BuildXBridges    { get { return Translation[Current]["BuildXBridges"]; } }
    public static string BuildXTunnels    { get { return Translation[Current]["BuildXTunnels"]; } }
    /// <summary>
    /// DeliverAtLeastXTrains and LevelBonusDeliverNoMoreXTrains are two unrelated keys despite the
    /// similar wording; each reads its own entry.
    /// </summary>
    public static string DeliverAtLeastXTrains { get { return Translation[Current]["DeliverAtLeastXTrains"]; } }
    public static string LevelBonusDeliverNoMoreXTrains { get { return Translation[Current]["LevelBonusDeliverNoMoreXTrains"]; } }
    public static string DoNotBuildBridges { get { return Translation[Current]["DoNotBuildBridges"]; } }
    public static string DoNotBuildMoreThanXRailTiles { get { return Translation[Current]["DoNotBuildMoreThanXRailTiles"]; } }
    public static string DoNotBuildTunnels { get { return Translation[Current]["DoNotBuildTunnels"]; } }
    /// <summary>
    /// DoNotBuyMoreThanXEngines and BuyXEngines (below) are separate keys, so both must be present
    /// in every table.
    /// </summary>
    public static string DoNotBuyMoreThanXEngines { get { return Translation[Current]["DoNotBuyMoreThanXEngines"]; } }
    public static string DoNotUpgradeEngines { get { return Translation[Current]["DoNotUpgradeEngines"]; } }
    public static string TravelXTiles { get { return Translation[Current]["TravelXTiles"]; } }
    public static string ProduceXProducts { get { return Translation[Current]["ProduceXProducts"]; } }
    public static string BuyXEngines { get { return Translation[Current]["BuyXEngines"]; } }
    public static string DoNotSendNotFullTrains { get { return Translation[Current]["DoNotSendNotFullTrains"]; } }
    public static string DoNotUseFastTracks { get { return Translation[Current]["DoNotUseFastTracks"]; } }
    /// <summary>
    /// The two KeepWorking keys differ by one word and are looked up independently.
    /// </summary>
    public static string KeepWorkingCatalystXSeconds { get { return Translation[Current]["KeepWorkingCatalystXSeconds"]; } }
    public static string KeepWorkingInhibitorXSeconds { get { return Translation[Current]["KeepWorkingInhibitorXSeconds"]; } }
    /// <summary>
    /// PayXProgressiveTaxes, TravelXTilesWithInhibitorWorking and ReplicateXTrains end the
    /// objective keys; like all the others they return raw stored text with no argument handling.
    /// </summary>
    public static string PayXProgressiveTaxes { get { return Translation[Current]["PayXProgressiveTaxes"]; } }
    public static string TravelXTilesWithInhibitorWorking { get { return Translation[Current]["TravelXTilesWithInhibitorWorking"]; } }
    public static string ReplicateXTrains { get { return Translation[Current]["ReplicateXTrains"]; } }

    /// <summary>
    /// Tooltip keys, all with the "Tooltip" prefix, which is part of the key literal rather than
    /// something added in code.
    /// </summary>
    public static string TooltipControlButton { get { return Translation[Current]["TooltipControlButton"]; } }
    public static string TooltipBuildButton { get { return Translation[Current]["TooltipBuildButton"]; } }
    public static string TooltipDestroyButton { get { return Translation[Current]["TooltipDestroyButton"]; } }
    public static string TooltipBuildBridgeButton { get { return Translation[Current]["TooltipBuildBridgeButton"]; } }
    public static string TooltipBuildTunnelButton { get { return Translation[Current]["TooltipBuildTunnelButton"]; } }
    /// <summary>
    /// Pause and resume tooltips are separate keys, so a caller toggling between them must read the
    /// matching property each time.
    /// </summary>
    public static string TooltipPauseButton { get { return Translation[Current]["TooltipPauseButton"]; } }
    public static string TooltipResumeButton { get { return Translation[Current]["TooltipResumeButton"]; } }
    public static string TooltipMenuButton { get { return Translation[Current]["TooltipMenuButton"]; } }
    public static string TooltipExitButton { get { return Translation[Current]["TooltipExitButton"]; } }
    public static string TooltipContinueButton { get { return Translation[Current]["TooltipContinueButton"]; } }
    public static string TooltipRestartButton { get { return Translation[Current]["TooltipRestartButton"]; } }
    /// <summary>
    /// This key is "TooltipQuit", without the "Button" suffix used by most neighbours; the table
    /// entry must use the same shorter form.
    /// </summary>
    public static string TooltipQuit { get { return Translation[Current]["TooltipQuit"]; } }
    /// <summary>
    /// Three speed tooltip keys, independent of the HotkeySpeed keys above; each locale holds both
    /// sets.
    /// </summary>
    public static string TooltipSpeedX1 { get { return Translation[Current]["TooltipSpeedX1"]; } }
    public static string TooltipSpeedX2 { get { return Translation[Current]["TooltipSpeedX2"]; } }
    public static string TooltipSpeedX4 { get { return Translation[Current]["TooltipSpeedX4"]; } }
    public static string TooltipNewEngine { get { return Translation[Current]["TooltipNewEngine"]; } }
    /// <summary>
    /// Property and key share the spelling "TooltipUpgrageEngine". Changing the spelling in only
    /// one place, here or in the tables, stops this lookup from matching.
    /// </summary>
    public static string TooltipUpgrageEngine { get { return Translation[Current]["TooltipUpgrageEngine"]; } }
    public static string TooltipRepairEngine { get { return Translation[Current]["TooltipRepairEngine"]; } }
    public static string TooltipBuildProduction { get { return Translation[Current]["TooltipBuildProduction"]; } }
    /// <summary>
    /// TooltipRequires, TooltipCurrentEngine and TooltipRelease are single fragments; any larger
    /// sentence using them is built by the caller.
    /// </summary>
    public static string TooltipRequires { get { return Translation[Current]["TooltipRequires"]; } }
    public static string TooltipCurrentEngine { get { return Translation[Current]["TooltipCurrentEngine"]; } }
    public static string TooltipRelease { get { return Translation[Current]["TooltipRelease"]; } }
    /// <summary>
    /// Store-full and station-full tooltips are separate keys read on each access.
    /// </summary>
    public static string TooltipStoreIsFull { get { return Translation[Current]["TooltipStoreIsFull"]; } }
    public static string TooltipStationIsFull { get { return Translation[Current]["TooltipStationIsFull"]; } }

    /// <summary>
    /// Resource name keys, each ending in "Res". For all but one entry in this group the key is the
    /// property name verbatim.
    /// </summary>
    public static string WorkersRes { get { return Translation[Current]["WorkersRes"]; } }
    public static string LogsRes { get { return Translation[Current]["LogsRes"]; } }
    public static string GrainRes { get { return Translation[Current]["GrainRes"]; } }
    public static string CoalRes { get { return Translation[Current]["CoalRes"]; } }
    public static string IronOreRes { get { return Translation[Current]["IronOreRes"]; } }
    public static string CopperOreRes { get { return Translation[Current]["CopperOreRes"]; } }
    public static string GoldOreRes { get { return Translation[Current]["GoldOreRes"]; } }
    public static string SandRes { get { return Translation[Current]["SandRes"]; } }
    public static string OilRes { get { return Translation[Current]["OilRes"]; } }
    public static string BoardsRes { get { return Translation[Current]["BoardsRes"]; } }
    public static string CattleRes { get { return Translation[Current]["CattleRes"]; } }
    public static string GlassRes { get { return Translation[Current]["GlassRes"]; } }
    public static string BricksRes { get { return Translation[Current]["BricksRes"]; } }
    public static string NaturalRubberRes { get { return Translation[Current]["NaturalRubberRes"]; } }
    public static string ProcessedRubberRes { get { return Translation[Current]["ProcessedRubberRes"]; } }
    public static string SteelSlabsRes { get { return Translation[Current]["SteelSlabsRes"]; } }
    public static string CopperIngotsRes { get { return Translation[Current]["CopperIngotsRes"]; } }
    public static string GoldIngotsRes { get { return Translation[Current]["GoldIngotsRes"]; } }
    public static string ToolsRes { get { return Translation[Current]["ToolsRes"]; } }
    public static string FurnitureRes { get { return Translation[Current]["FurnitureRes"]; } }
    public static string JewelryRes { get { return Translation[Current]["JewelryRes"]; } }
    public static string AppliancesRes { get { return Translation[Current]["AppliancesRes"]; } }
    public static string FuelRes { get { return Translation[Current]["FuelRes"]; } }
    public static string PolymersRes { get { return Translation[Current]["PolymersRes"]; } }
    public static string SteelPlatesRes { get { return Translation[Current]["SteelPlatesRes"]; } }
    public static string MachineToolsRes { get { return Translation[Current]["MachineToolsRes"]; } }
    public static string BuildingMaterialsRes { get { return Translation[Current]["BuildingMaterialsRes"]; } }
    public static string GoodsRes { get { return Translation[Current]["GoodsRes"]; } }
    public static string WireRes { get { return Translation[Current]["WireRes"]; } }
    public static string CannedGoodsRes { get { return Translation[Current]["CannedGoodsRes"]; } }
    public static string CarsRes { get { return Translation[Current]["CarsRes"]; } }
    public static string AirplanesRes { get { return Translation[Current]["AirplanesRes"]; } }
    public static string MicrochipsRes { get { return Translation[Current]["MicrochipsRes"]; } }
    public static string ComputersRes { get { return Translation[Current]["ComputersRes"]; } }
    public static string RocketsRes { get { return Translation[Current]["RocketsRes"]; } }
    public static string UraniumRes { get { return Translation[Current]["UraniumRes"]; } }
    /// <summary>
    /// ColorARes through ColorHRes are eight separate keys, one letter each; every locale table
    /// needs all eight.
    /// </summary>
    public static string ColorARes { get { return Translation[Current]["ColorARes"]; } }
    public static string ColorBRes { get { return Translation[Current]["ColorBRes"]; } }
    public static string ColorCRes { get { return Translation[Current]["ColorCRes"]; } }
    public static string ColorDRes { get { return Translation[Current]["ColorDRes"]; } }
    public static string ColorERes { get { return Translation[Current]["ColorERes"]; } }
    public static string ColorFRes { get { return Translation[Current]["ColorFRes"]; } }
    public static string ColorGRes { get { return Translation[Current]["ColorGRes"]; } }
    public static string ColorHRes { get { return Translation[Current]["ColorHRes"]; } }
    public static string ElectricityRes { get { return Translation[Current]["ElectricityRes"]; } }
    public static string GlueRes { get { return Translation[Current]["GlueRes"]; } }
    public static string PaperRes { get { return Translation[Current]["PaperRes"]; } }
    public static string BookRes { get { return Translation[Current]["BookRes"]; } }
    public static string DynamiteRes { get { return Translation[Current]["DynamiteRes"]; } }
    public static string EngineersRes { get { return Translation[Current]["EngineersRes"]; } }
    public static string BondsRes { get { return Translation[Current]["BondsRes"]; } }
    /// <summary>
    /// MoneyRes and BondsRes are ordinary resource keys here, handled exactly like the goods
    /// entries.
    /// </summary>
    public static string MoneyRes { get { return Translation[Current]["MoneyRes"]; } }
    public static string CandyRes { get { return Translation[Current]["CandyRes"]; } }
    public static string ChocolateRes { get { return Translation[Current]["ChocolateRes"]; } }
    /// <summary>
    /// Seasonal resource keys continue the same pattern; each table must still provide every key
    /// that any caller reads.
    /// </summary>
    public static string ChristmasTreeRes { get { return Translation[Current]["ChristmasTreeRes"]; } }
    public static string PresentRes { get { return Translation[Current]["PresentRes"]; } }
    public static string TeddyRes { get { return Translation[Current]["TeddyRes"]; } }
    public static string ToyRes { get { return Translation[Current]["ToyRes"]; } }
    public static string BatRes { get { return Translation[Current]["BatRes"]; } }
    public static string PumpkinRes { get { return Translation[Current]["PumpkinRes"]; } }
    public static string SpiderRes { get { return Translation[Current]["SpiderRes"]; } }
    public static string BlackPotionRes { get { return Translation[Current]["BlackPotionRes"]; } }
    public static string BluePotionRes { get { return Translation[Current]["BluePotionRes"]; } }
    public static string GreenPotionRes { get { return Translation[Current]["GreenPotionRes"]; } }
    public static string RedPotionRes { get { return Translation[Current]["RedPotionRes"]; } }
    public static string VioletPotionRes { get { return Translation[Current]["VioletPotionRes"]; } }
    public static string YellowPotionRes { get { return Translation[Current]["YellowPotionRes"]; } }
    /// <summary>
    /// LetterRes through ElfRes follow the same one-key-per-property rule.
    /// </summary>
    public static string LetterRes { get { return Translation[Current]["LetterRes"]; } }
    public static string CandleRes { get { return Translation[Current]["CandleRes"]; } }
    public static string SnowglobeRes { get { return Translation[Current]["SnowglobeRes"]; } }
    public static string SnowmanRes { get { return Translation[Current]["SnowmanRes"]; } }
    public static string ElfRes { get { return Translation[Current]["ElfRes"]; } }
    public static string CacaoRes { get { return Translation[Current]["CacaoRes"]; } }
    public static string CameraRes { get { return Translation[Current]["CameraRes"]; } }
    public static string CheeseRes { get { return Translation[Current]["CheeseRes"]; } }
    public static string CheesecakeRes { get { return Translation[Current]["CheesecakeRes"]; } }
    /// <summary>
    /// ElectricMotorRes and the entries after it are independent lookups, read fresh against
    /// Current each time.
    /// </summary>
    public static string ElectricMotorRes { get { return Translation[Current]["ElectricMotorRes"]; } }
    public static string HoneyRes { get { return Translation[Current]["HoneyRes"]; } }
    public static string LightningJuiceRes { get { return Translation[Current]["LightningJuiceRes"]; } }
    public static string MedkitRes { get { return Translation[Current]["MedkitRes"]; } }
    public static string MilkRes { get { return Translation[Current]["MilkRes"]; } }
    public static string ChemicalSuitRes { get { return Translation[Current]["ChemicalSuitRes"]; } }
    public static string RadioRes { get { return Translation[Current]["RadioRes"]; } }
    public static string RobotRes { get { return Translation[Current]["RobotRes"]; } }
    public static string TextileRes { get { return Translation[Current]["TextileRes"]; } }
    public static string MechaCowRes { get { return Translation[Current]["MechaCowRes"]; } }
    public static string IcecreamRes { get { return Translation[Current]["IcecreamRes"]; } }
    public static string GarlandRes { get { return Translation[Current]["GarlandRes"]; } }
    public static string FireworksRes { get { return Translation[Current]["FireworksRes"]; } }
    public static string DuctTapeRes { get { return Translation[Current]["DuctTapeRes"]; } }
    public static string PaperClipsRes { get { return Translation[Current]["PaperClipsRes"]; } }
    public static string MirrorsRes { get { return Translation[Current]["MirrorsRes"]; } }
    public static string MagnetsRes { get { return Translation[Current]["MagnetsRes"]; } }
    public static string ChewingGumRes { get { return Translation[Current]["ChewingGumRes"]; } }
    public static string HotDrinkRes { get { return Translation[Current]["HotDrinkRes"]; } }
    public static string SoupRes { get { return Translation[Current]["SoupRes"]; } }
    /// <summary>
    /// PlayerLogRes is an ordinary "Res" key like its neighbours; the getter treats it no
    /// differently.
    /// </summary>
    public static string PlayerLogRes { get { return Translation[Current]["PlayerLogRes"]; } }
    public static string RamenRes { get { return Translation[Current]["RamenRes"]; } }
    /// <summary>
    /// Here the property is ConsoleRes but the key is "ConsolesRes", with an extra s. Locale tables
    /// must use the plural key; a table entry named after the property would not be found by this
    /// getter.
    /// </summary>
    public static string ConsoleRes { get { return Translation[Current]["ConsolesRes"]; } }
    /// <summary>
    /// MangaRes closes the resource group; its key matches its name.
    /// </summary>
    public static string MangaRes { get { return Translation[Current]["MangaRes"]; } }

    /// <summary>
    /// Production site keys, mostly ending in "Prod". Names here need not match the resource keys:
    /// WoodProd sits beside LogsRes, LivestockProd beside CattleRes.
    /// </summary>
    public static string PeopleProd { get { return Translation[Current]["PeopleProd"]; } }
    public static string WoodProd { get { return Translation[Current]["WoodProd"]; } }
    public static string GrainProd { get { return Translation[Current]["GrainProd"]; } }
    public static string CoalProd { get { return Translation[Current]["CoalProd"]; } }
    public static string IronOreProd { get { return Translation[Current]["IronOreProd"]; } }
    public static string CopperOreProd { get { return Translation[Current]["CopperOreProd"]; } }
    public static string GoldOreProd { get { return Translation[Current]["GoldOreProd"]; } }
    public static string SandProd { get { return Translation[Current]["SandProd"]; } }
    public static string OilProd { get { return Translation[Current]["OilProd"]; } }
    public static string BoardsProd { get { return Translation[Current]["BoardsProd"]; } }
    public static string LivestockProd { get { return Translation[Current]["LivestockProd"]; } }
    public static string GlassProd { get { return Translation[Current]["GlassProd"]; } }
    public static string BricksProd { get { return Translation[Current]["BricksProd"]; } }
    /// <summary>
    /// CaoutchoucProd and RubberProd are separate keys from NaturalRubberRes and
    /// ProcessedRubberRes, so production and resource names are translated separately.
    /// </summary>
    public static string CaoutchoucProd { get { return Translation[Current]["CaoutchoucProd"]; } }
    public static string RubberProd { get { return Translation[Current]["RubberProd"]; } }
    public static string SteelIngotsProd { get { return Translation[Current]["SteelIngotsProd"]; } }
    public static string CopperIngotsProd { get { return Translation[Current]["CopperIngotsProd"]; } }
    public static string GoldIngotsProd { get { return Translation[Current]["GoldIngotsProd"]; } }
    public static string ToolsProd { get { return Translation[Current]["ToolsProd"]; } }
    public static string FurnitureProd { get { return Translation[Current]["FurnitureProd"]; } }
    public static string DecorationsProd { get { return Translation[Current]["DecorationsProd"]; } }
    public static string ElectronicDevicesProd { get { return Translation[Current]["ElectronicDevicesProd"]; } }
    public static string FuelProd { get { return Translation[Current]["FuelProd"]; } }
    public static string PolymersProd { get { return Translation[Current]["PolymersProd"]; } }
    public static string SteelSheetsProd { get { return Translation[Current]["SteelSheetsProd"]; } }
    public static string MachineToolsProd { get { return Translation[Current]["MachineToolsProd"]; } }
    public static string BuildingMaterialsProd { get { return Translation[Current]["BuildingMaterialsProd"]; } }
    public static string GoodsProd { get { return Translation[Current]["GoodsProd"]; } }
    public static string WiresProd { get { return Translation[Current]["WiresProd"]; } }
    public static string CannedFoodProd { get { return Translation[Current]["CannedFoodProd"]; } }
    public static string CarsProd { get { return Translation[Current]["CarsProd"]; } }
    public static string AircraftsProd { get { return Translation[Current]["AircraftsProd"]; } }
    public static string MicrochipsProd { get { return Translation[Current]["MicrochipsProd"]; } }
    public static string ComputersProd { get { return Translation[Current]["ComputersProd"]; } }
    public static string RocketsProd { get { return Translation[Current]["RocketsProd"]; } }
    /// <summary>
    /// Port and power keys use the same lookup; nothing ties a production key to any resource key
    /// in code.
    /// </summary>
    public static string PortProd { get { return Translation[Current]["PortProd"]; } }
    public static string ModernPortProd { get { return Translation[Current]["ModernPortProd"]; } }
    public static string FuelPowerProd { get { return Translation[Current]["FuelPowerProd"]; } }
    public static string NuclearPowerProd { get { return Translation[Current]["NuclearPowerProd"]; } }
    public static string HydroelectricProd { get { return Translation[Current]["HydroelectricProd"]; } }
    public static string WindTurbineProd { get { return Translation[Current]["WindTurbineProd"]; } }
    public static string UraniumMineProd { get { return Translation[Current]["UraniumMineProd"]; } }
    /// <summary>
    /// The key is spelled "PeperFactoryProd", matching the property. Both must keep that spelling
    /// for the lookup to match.
    /// </summary>
    public static string PeperFactoryProd { get { return Translation[Current]["PeperFactoryProd"]; } }
    public static string BankProd { get { return Translation[Current]["BankProd"]; } }
    public static string StockExchangeProd { get { return Translation[Current]["StockExchangeProd"]; } }
    public static string GlueFactoryProd { get { return Translation[Current]["GlueFactoryProd"]; } }
    public static string PrintingAgencyProd { get { return Translation[Current]["PrintingAgencyProd"]; } }
    public static string UniversityProd { get { return Translation[Current]["UniversityProd"]; } }
    public static string MarketProd { get { return Translation[Current]["MarketProd"]; } }
    /// <summary>
    /// Customs carries no "Prod" suffix even though it sits among production keys, and the table
    /// key has no suffix either.
    /// </summary>
    public static string Customs { get { return Translation[Current]["Customs"]; } }
    public static string CandyProd { get { return Translation[Current]["CandyProd"]; } }
    public static string PresentProd { get { return Translation[Current]["PresentProd"]; } }
    public static string ToyProd { get { return Translation[Current]["ToyProd"]; } }
    /// <summary>
    /// Gates and FastTrack also lack the suffix; their keys are the bare names.
    /// </summary>
    public static string Gates { get { return Translation[Current]["Gates"]; } }
    public static string FastTrack { get { return Translation[Current]["FastTrack"]; } }
    public static string HoneyProd { get { return Translation[Current]["HoneyProd"]; } }
    public static string CheeseProd { get { return Translation[Current]["CheeseProd"]; } }

    /// <summary>
    /// Booster, Inhibitor, ProgressivePaidDrivethrough and Replicator form a separate group with
    /// plain keys; the property name is the key in each case.
    /// </summary>
    public static string Booster { get { return Translation[Current]["Booster"]; } }
    public static string Inhibitor { get { return Translation[Current]["Inhibitor"]; } }
    public static string ProgressivePaidDrivethrough { get { return Translation[Current]["ProgressivePaidDrivethrough"]; } }
    public static string Replicator { get { return Translation[Current]["Replicator"]; } }

    /// <summary>
    /// Tutorial text keys numbered from 0. Each number is its own property and key; there is no
    /// indexed accessor here, so a caller that needs step n must name the matching property.
    /// </summary>
    public static string Tutorial0 { get { return Translation[Current]["Tutorial0"]; } }
    public static string Tutorial1 { get { return Translation[Current]["Tutorial1"]; } }
    public static string Tutorial2 { get { return Translation[Current]["Tutorial2"]; } }
    public static string Tutorial3 { get { return Translation[Current]["Tutorial3"]; } }
    public static string Tutorial4 { get { return Translation[Current]["Tutorial4"]; } }
    public static string Tutorial5 { get { return Translation[Current]["Tutorial5"]; } }
    public static string Tutorial6 { get { return Translation[Current]["Tutorial6"]; } }
    public static string Tutorial7 { get { return Translation[Current]["Tutorial7"]; } }
    public static string Tutorial8 { get { return Translation[Current]["Tutorial8"]; } }
    public static string Tutorial9 { get { return Translation[Current]["Tutorial9"]; } }
    public static string Tutorial10 { get { return Translation[Current]["Tutorial10"]; } }
    public static string Tutorial11 { get { return Translation[Current]["Tutorial11"]; } }
    public static string Tutorial12 { get { return Translation[Current]["Tutorial12"]; } }
    public static string Tutorial13 { get { return Translation[Current]["Tutorial13"]; } }
    public static string Tutorial14 { get { return Translation[Current]["Tutorial14"]; } }
    public static string Tutorial15 { get { return Translation[Current]["Tutorial15"]; } }
    public static string Tutorial16 { get { return Translation[Current]["Tutorial16"]; } }
    public static string Tutorial17 { get { return Translation[Current]["Tutorial17"]; } }
    public static string Tutorial18 { get { return Translation[Current]["Tutorial18"]; } }
    public static string Tutorial19 { get { return Translation[Current]["Tutorial19"]; } }
    public static string Tutorial20 { get { return Translation[Current]["Tutorial20"]; } }
    /// <summary>
    /// Tutorial23 is declared before Tutorial21 and Tutorial22. Declaration order has no effect:
    /// each property looks up only its own key.
    /// </summary>
    public static string Tutorial23 { get { return Translation[Current]["Tutorial23"]; } }
    public static string Tutorial21 { get { return Translation[Current]["Tutorial21"]; } }
    public static string Tutorial22 { get { return Translation[Current]["Tutorial22"]; } }

    /// <summary>
    /// Tutorial24 onward follow the same pattern; adding a step means adding both a property and a
    /// same-numbered key to every locale table.
    /// </summary>
    public static string Tutorial24 { get { return Translation[Current]["Tutorial24"]; } }
    public static string Tutorial25 { get { return Translation[Current]["Tutorial25"]; } }
    public static string Tutorial26 { get { return Translation[Current]["Tutorial26"]; } }
    public static string Tutorial27 { get { return Translation[Current]["Tutorial27"]; } }
    public static string Tutorial28 { get { return Translation[Current]["Tutorial28"]; } }
    public static string Tutorial29 { get { return Translation[Current]["Tutorial29"]; } }
    public static string Tutorial30 { get { return Translation[Current]["Tutorial30"]; } }
    public static string Tutorial31 { get { return Translation[Current]["Tutorial31"]; } }
    public static string Tutorial32 { get { return Translation[Current]["Tutorial32"]; } }
    public static string Tutorial33 { get { return Translation[Current]["Tutorial33"]; } }
    /// <summary>
    /// Tutorial34 is the last property in this part of the class; like every getter above, it
    /// returns the active locale's entry at the moment it is read.
    /// </summary>
    public static string Tutorial34 { get { return Translation[Current]["Tutorial34"]; } }
}
