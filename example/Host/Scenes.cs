// The scenes the game loads by name, as Unity would build them from scene files: the root objects whose Awake/Start
// drive each scene or that the code finds, with blank placeholders where the scene would hold art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Client;
using Menu;
using UI.ViewControllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host.Placeholders;

namespace Host
{
    public static class Scenes
    {
        public static readonly string[] Names = { "EOSEntry", "MainMenu", "LevelSelector", "WorkshopFetcher", "LevelLoader", "Editor", "Prefabs" };

        // Points the engine's and Steam's data at one folder (GAME_DATA_DIR, else game-data in the temp folder)
        // and registers a builder for every scene name the code loads.
        public static void RegisterAll(string dataFolder = null)
        {
            dataFolder = dataFolder ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "game-data");
            UnityHost.DataFolder = dataFolder;
            Steamworks.SteamStandIn.DataFolder = dataFolder;
            Epic.OnlineServices.EosStandIn.DataFolder = dataFolder;
            // The installed game's bundle folder (add-on bundles are never installed: an add-on stays unbought).
            Directory.CreateDirectory(LevelSelector.BundleRoot);
            // The music player the menus instantiate, with a one-track playlist of a blank clip.
            UsePrefab(Prefab<Music>("Music", m => m.Set("_playlist", new[] { "Theme" })));
            UnityHost.RegisterResource("Music/Theme", new AudioClip { name = "Theme" });
            UsePrefab(Settings());
            UsePrefab(HintBox());
            // An add-on row: its title, its level count under the XLevels key, and its run and buy buttons (one shows),
            // which call the row.
            UsePrefab(Prefab<AddonsMenuItem>("AddonsMenuItem", i => i.Set("_titles", new[] { Label(i, "Title", "") })
                .Set("_levels", new[] { Label(i, "Levels", "XLevels") }).Set("_runButton", Add<Button>("RunButton", i).Wired(i, nameof(i.OnClick)))
                .Set("_buyButton", Add<Button>("BuyButton", i).Wired(i, nameof(i.OnClick)))));
            // The depot's train tile is a button (its hotkey clicks it) that selects its train, with its upgrade and repair
            // buttons, as the prefab wires them.
            UsePrefab(Prefab<DepotTrainVC>("DepotTrainVC", d => d.Set("_selectButton", d.gameObject.AddComponent<Button>().Wired(d, nameof(d.OnSelectButtonClick)))
                .Set("_upgradeButton", Add<Button>("UpgradeButton", d).Wired(d, nameof(d.OnUpgradeButtonClick)).gameObject)
                .Set("_repairButton", Add<Button>("RepairButton", d).Wired(d, nameof(d.OnRepairButtonClick)).gameObject)));
            Register("EOSEntry", () => Add<Pellaren.Env.Epic.EOSEntry>());
            Register("MainMenu", MainMenu);
            Register("LevelSelector", LevelSelectorScene);
            Register("WorkshopFetcher", () => Add<Menu.Workshop.WorkshopPreloader>());
            Register("LevelLoader", () => Add<LevelLoader>());
            Register("Editor", Editor);
            Register("Prefabs", () => Add<PrefabsHolder>().Set("_prefabs", PrefabsBuilder.Build()));
            // The prefabs load with the first scene, as the menu loads them; the seasons' levels are made of them.
            if (!PrefabsHolder.Check()) UnityHost.Frame();
            Seasons.Install();
        }

        // Every scene but the prefab registry has its event system (the selected control).
        static void Register(string name, Action build) => UnityHost.RegisterScene(name, () =>
        {
            NewScene();
            if (name != "Prefabs") Add<UnityEngine.EventSystems.EventSystem>();
            build();
            FillScene();
        });

        // The settings screen: a row for the gamepad on each control, the control calling the screen's handler for it as
        // the prefab wires it; six frame-rate choices (unlimited, 24, 30, 60, 120, 144), the interface scale from 0.5 to
        // 1.5; then the reset-progress rows, which are buttons (reset, then confirm or cancel in its place), and last the
        // Apply and Keep rows, also buttons.
        static SettingsVC Settings() => Prefab<SettingsVC>("SettingsVC", s =>
        {
            var rows = new List<SettingsItemVC>();
            var handlers = new List<(Selectable, string)>();
            T Row<T>(string field, string handler) where T : Selectable
            {
                var row = Add<SettingsItemVC>(field.TrimStart('_') + "Row", s);
                var control = (T)Art(Add<T>(row.gameObject));
                s.Set(field, control is Button && typeof(SettingsVC).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).FieldType == typeof(GameObject)
                    ? control.gameObject : (object)control);
                rows.Add(row.Set("_" + typeof(T).Name.ToLowerInvariant(), control));
                handlers.Add((control, handler));
                return control;
            }
            Row<Dropdown>("_languageDropdown", nameof(s.OnLanguageChange));
            // The resolution and quality sliders step through whole modes and levels.
            foreach (var (slider, handler) in new[] { ("_soundSlider", nameof(s.OnSoundChange)), ("_musicSlider", nameof(s.OnMusicChange)),
                ("_resolutionSlider", nameof(s.OnResolutionChange)), ("_qualitySlider", nameof(s.OnQualityChange)), ("_scrollSpeedSlider", nameof(s.OnScrollSpeedChange)) })
                Row<Slider>(slider, handler).wholeNumbers = slider == "_resolutionSlider" || slider == "_qualitySlider";
            foreach (var (toggle, handler) in new[] { ("_fullscreenCheckbox", nameof(s.OnFullscreenChange)), ("_antiAliasingCheckbox", nameof(s.OnAntiAliasingChange)),
                ("_invertZoomCheckbox", nameof(s.OnInvertZoomChange)), ("_cameraMoveCheckbox", nameof(s.OnCameraMoveChange)), ("_startPaused", nameof(s.OnStartPausedChange)),
                ("_gamepadInputCheckbox", nameof(s.OnGamepadSupportChange)), ("_returnToSwitchModeAutomatically", nameof(s.OnReturnToSwitchModeChange)) })
                Row<Toggle>(toggle, handler);
            Dropdown fps = Row<Dropdown>("_targetFPS", nameof(s.OnTargetFpsChange));
            foreach (string choice in new[] { "Unlimited", "24", "30", "60", "120", "144" }) fps.options.Add(new Dropdown.OptionData(choice));
            Slider scale = Row<Slider>("_interfaceScaleSlider", nameof(s.OnInterfaceScaleChange));
            (scale.minValue, scale.maxValue, scale.value) = (0.5f, 1.5f, 1f);
            foreach (var (button, handler) in new[] { ("_resetProgressButton", nameof(s.OnResetProgressButtonClick)),
                ("_confirmResetButton", nameof(s.OnConfirmResetButtonClick)), ("_cancelResetButton", nameof(s.OnCancelResetButtonClick)) })
                Row<Button>(button, handler);
            // The Apply button (shown after a change) and the Keep button (shown while applied settings count down).
            Row<Button>("_applyButton", nameof(s.OnApplyButtonClick));
            var save = Row<Button>("_saveButton", nameof(s.OnSaveButtonClick));
            s.Set("_settingsItems", rows.ToArray());
            // The key rows' template (hidden, under the rows' parent): its primary and alternative key buttons start
            // waiting for a key.
            var bindings = Add<RectTransform>("Bindings", s);
            var binding = Add<BindingSettingsVC>("BindingTemplate", bindings, false);
            binding.Set("_primaryButton", Add<Button>("PrimaryButton", binding).Wired(binding, nameof(binding.OnPrimaryClick)))
                .Set("_secondaryButton", Add<Button>("SecondaryButton", binding).Wired(binding, nameof(binding.OnSecondaryClick)));
            Fill(binding, binding.gameObject);
            s.Set("_bindingsParent", bindings).Set("_bindingSettingsVC", binding);
            // Wired after the ranges are set: those are the prefab's data, not changes.
            foreach (var (control, handler) in handlers) control.Wired(s, handler);
            // The Keep button's label, and the close button.
            var close = Add<Button>("CloseButton", s).Wired(s, nameof(s.OnCLoseButtonClick));
            s.Set("_saveButtonLabel", Label(save, "SaveLabel", "SaveSettings")).Set("_closeButton", close.gameObject);
        });

        // The tutorial's hint box: a panel with its label for each placement (bottom left, bottom right, top left,
        // top right, centre); its close button, or in its place the buttons' group with its own close button and skip,
        // call it.
        static MessageBoxVC HintBox() => Prefab<MessageBoxVC>("MessageBoxVC", box =>
        {
            var panels = new GameObject[5];
            var labels = new UI.Localized[5];
            for (int i = 0; i < panels.Length; i++)
            {
                panels[i] = Add<RectTransform>("Panel" + i, box, false).gameObject;
                labels[i] = Add<UI.Localized>(Add<Text>("Label" + i, panels[i].transform).gameObject);
            }
            var buttons = Add<RectTransform>("Buttons", box);
            Add<Button>("OkButton", buttons).Wired(box, nameof(box.OnCloseButtonClick));
            Add<Button>("SkipButton", buttons).Wired(box, nameof(box.OnSkipButtonClick));
            box.Set("_panels", panels).Set("_labels", labels).Set("_buttons", buttons.gameObject)
                .Set("_closeButton", Add<Button>("CloseButton", box).Wired(box, nameof(box.OnCloseButtonClick)).gameObject);
        });

        // A label that shows the text of its locale key (its own, not one that other references find).
        static UI.Localized Label(Component parent, string name, string key)
        {
            Text text = Add<Text>(name, parent);
            return text.gameObject.AddComponent<UI.Localized>().Set("_label", text).Set("_key", key);
        }

        // Starts a level the way the game does: the prefabs (which the menu loads), the run parameters, then the
        // loader scene; both load in the next frame.
        public static void StartLevel(GameRunParameters parameters)
        {
            PrefabsHolder.Check();
            LevelLoader.LoadGame(parameters);
        }

        // Loads a scene by name, with the prefabs that the first scene would have loaded.
        public static void Load(string scene)
        {
            if (scene != "Prefabs") PrefabsHolder.Check();
            SceneManager.LoadScene(scene);
        }

        static Camera MainCamera<T>() where T : Component
        {
            GameObject go = Add<T>("Main Camera").gameObject;
            go.tag = "MainCamera";
            return go.GetComponent<Camera>() ?? go.AddComponent<Camera>();
        }

        static void MainMenu()
        {
            MainCamera<MenuCamera>();
            var menu = Add<MainManu>();
            // The menu's entries: a button calling the menu, clicked also by its gamepad action (Exit only while held), with
            // a hover animation. Editor opens the workshop page, where levels are made and found.
            foreach (var (entry, action, handler) in new[] { ("Play", "Confirm", nameof(menu.OnGameClick)), ("Editor", "MenuAlt", nameof(menu.OnEditorClick)),
                ("Addons", "UpgradeRepair", nameof(menu.OnAddonsClick)), ("Settings", "MenuSettings", nameof(menu.OnSettingsClick)), ("Exit", "Cancel", nameof(menu.OnExitClick)) })
            {
                var item = Add<MainMenuItem>(entry, menu);
                var glyph = Add<UI.Gamepad.GamepadButtonView>(entry + "Gamepad", item);
                glyph.Hold = entry == "Exit";
                var hover = item.gameObject.AddComponent<Animation>();
                hover.clip = new AnimationClip { name = entry + "Hover" };
                item.Set("_gamepadActionName", action).Set("_gamepadButtonView", glyph).Set("_animation", hover);
                item.GetComponent<Button>().Wired(menu, handler);
                if (entry != "Play" && entry != "Settings") menu.Set("_" + entry.ToLowerInvariant() + "Button", new[] { item.gameObject });
                if (entry == "Addons") menu.Set("_addonsMenuItem", item);
            }
            // The version label, a button that copies the user's id.
            var version = Add<Text>("VersionLabel", menu);
            menu.Set("_versionLabel", version);
            Add<Button>(version.gameObject).Wired(menu, nameof(menu.OnInfoClick), version);
            // The shipped add-ons, not installed; the list's close button.
            var addons = Add<AddonsMenu>(null, menu, false).Set("_items", new[]
            {
                new AddonsMenu.AddonItem { Key = "dlc1", NumLevels = 10, Shipped = true, UrlSteam = "https://store.example/dlc1" },
                new AddonsMenu.AddonItem { Key = "dlc2", NumLevels = 10, Shipped = true, UrlSteam = "https://store.example/dlc2" },
            });
            Add<Button>("CloseButton", addons).Wired(addons, nameof(addons.OnCloseClick));
            // The promotion pop-ups, one of each kind, hidden until the menu shows one, with their wishlist and close buttons.
            menu.Set("_promoMenu", new[] { PromoMenu.Kind.TVW, PromoMenu.Kind.TVO }.Select(kind =>
            {
                var promo = Add<PromoMenu>("PromoMenu" + kind, menu, false).Set("_kind", kind);
                Add<Button>("WishlistButton", promo).Wired(promo, nameof(promo.OnWishlistClick));
                Add<Button>("CloseButton", promo).Wired(promo, nameof(promo.OnCloseClick));
                return promo;
            }).ToArray());
            var best = Add<BestFromWorkshop>();
            // The promo banner is a button (its page), with a button for its level, arrows to the previous and next promo
            // and a row of page dots (a hidden dot template whose one child is its highlight).
            var banner = Add<PromoBanner>();
            Add<Button>(banner.gameObject).Wired(banner, nameof(banner.OnPromoClick));
            Add<Button>("LevelButton", banner).Wired(banner, nameof(banner.OnPromoLevelClick));
            banner.Set("_prevButton", Add<Button>("PrevButton", banner).Wired(banner, nameof(banner.OnPrevClick)))
                .Set("_nextButton", Add<Button>("NextButton", banner).Wired(banner, nameof(banner.OnNextClick)))
                .Set("_pageTemplate", Add<Transform>("PageTemplate", Add<Transform>("Pages", banner), false).Children(1));
            // The workshop page and its list items show ratings in rows of ten stars (five filled, five hollow); a list
            // item's button shows its level.
            var workshop = Add<Menu.Workshop.WorkshopMenu>(null, menu, false);
            Menu.Workshop.WorkshopListItem ListItem(string name, Component parent)
            {
                var item = Stars(Add<Menu.Workshop.WorkshopListItem>(name, parent, false));
                Add<Button>("Button", item).Wired(item, nameof(item.OnButtonClick));
                return item;
            }
            Stars(workshop).Set("_levelItemTemplate", ListItem("LevelItemTemplate", workshop));
            best.Set("_bestFromWorkshopTemplate", ListItem("BestFromWorkshopTemplate", best));
            // The page's controls call it: the tabs, the order, the search button, the hide-played filter,
            // the page buttons, the chosen level's buttons (subscribe while unsubscribed, unsubscribe and play while
            // subscribed, votes, world charts, comments), close and the level editor.
            foreach (var (field, handler) in new[] { ("_allLevelsButton", nameof(workshop.OnTabButtonClick)), ("_featuredLevelsButton", nameof(workshop.OnTabButtonClick)),
                ("_myLevelsButton", nameof(workshop.OnTabButtonClick)), ("_subscribedLevelsButton", nameof(workshop.OnTabButtonClick)),
                ("_firstPageButton", nameof(workshop.OnFirstClick)), ("_prevPageButton", nameof(workshop.OnPrevClick)), ("_nextPageButton", nameof(workshop.OnNextClick)),
                ("_lastPageButton", nameof(workshop.OnLastClick)), ("_voteUp", nameof(workshop.OnUpvoteClick)), ("_voteDown", nameof(workshop.OnDownvoteClick)) })
                workshop.Set(field, Add<Button>(field.TrimStart('_'), workshop).Wired(workshop, handler));
            GameObject WorkshopButton(string name, string handler) => Add<Button>(name, workshop).Wired(workshop, handler).gameObject;
            workshop.Set("_orderDropdown", Add<Dropdown>("OrderDropdown", workshop).Wired(workshop, nameof(workshop.OnOrderChange)))
                .Set("_hidePlayed", Add<Toggle>("HidePlayed", workshop).Wired(workshop, nameof(workshop.OnHideLevelsChange)))
                .Set("_unsubscribedButtons", new[] { WorkshopButton("SubscribeButton", nameof(workshop.OnSubscribeClick)) })
                .Set("_subscribedButtons", new[] { WorkshopButton("UnsubscribeButton", nameof(workshop.OnUnsubscribeClick)),
                    WorkshopButton("PlayButton", nameof(workshop.OnPlayClick)) })
                .Set("_worldChartsButton", WorkshopButton("WorldChartsButton", nameof(workshop.OnWorldChartsClick)));
            foreach (var (button, handler) in new[] { ("SearchButton", nameof(workshop.OnSearchButtonClick)), ("CommentButton", nameof(workshop.OnCommentClick)),
                ("CloseButton", nameof(workshop.OnCloseClick)), ("LevelEditorButton", nameof(workshop.OnLevelEditorClick)) })
                WorkshopButton(button, handler);
            Victory(null, false);
        }

        // The victory screen: its own object is the screen that Show and Hide toggle (so its keys act only while it
        // shows); in its world panel three charts of ten bars and twelve labels (ten buckets, this run, the best), two
        // lines with a label on the time, funds and realtime charts; five stars (time stars and challenges) and the three
        // time stars; its challenge fail marks are labels. Its start, continue, close, back and restart buttons (which
        // Enter, Escape and the gamepad click), the workshop level's like, dislike and comments, and the tabs (own
        // results, the world's) call it, as the scene wires them.
        static VictoryScreenVC Victory(Component parent, bool active)
        {
            var victory = Add<VictoryScreenVC>(null, parent, active).Slots(5, "_filledStars").Slots(3, "_missionFilledStars");
            // The world panel holds the charts, each with a size that its bars' widths and its lines' heights scale by.
            var world = Add<RectTransform>("WorldPanel", victory);
            var (lines, lineLabels) = (new RectTransform[6], new UnityEngine.UI.Text[6]);
            foreach (var (chart, k) in new[] { ("Time", 0), ("Funds", 1), ("Realtime", 2) })
            {
                var c = Add<RectTransform>(chart + "Chart", world);
                c.sizeDelta = new Vector2(400, 200);
                string field = "_" + chart.ToLowerInvariant();
                victory.Set(field + "Bars", Enumerable.Range(0, 10).Select(i => Add<RectTransform>(chart + "Bar" + i, c)).ToArray())
                    .Set(field + "Labels", Enumerable.Range(0, 12).Select(i => Add<UnityEngine.UI.Text>(chart + "Label" + i, c)).ToArray())
                    .Set(field + "NoData", Add<RectTransform>(chart + "NoData", c).gameObject);
                for (int j = k; j < 6; j += 3)
                    lineLabels[j] = Add<UnityEngine.UI.Text>("Label", lines[j] = Add<RectTransform>(chart + (j < 3 ? "Run" : "Best") + "Line", c));
            }
            victory.Set("_worldPanel", world.gameObject).Set("_barLines", lines).Set("_barLabels", lineLabels);
            // The votes and comments sit in the workshop levels' panel, the user and world tabs in the tab bar.
            var workshop = Add<RectTransform>("WorkshopPanel", victory);
            var tabs = Add<RectTransform>("TabBar", victory);
            victory.Set("_screen", victory.gameObject).Set("_workshopPanels", new[] { workshop.gameObject }).Set("_tabBar", tabs.gameObject);
            foreach (var (button, under, method) in new (string, Component, string)[] { ("Start", victory, nameof(victory.OnStartButtonClick)),
                ("Continue", victory, nameof(victory.OnDoneButtonClick)), ("Close", victory, nameof(victory.OnCloseButtonClick)),
                ("Back", victory, nameof(victory.OnBackButtonClick)), ("Restart", victory, nameof(victory.OnRestartButtonClick)),
                ("Like", workshop, nameof(victory.OnLikeButtonClick)), ("Dislike", workshop, nameof(victory.OnDislikeButtonClick)),
                ("User", tabs, nameof(victory.OnTabButtonClick)), ("World", tabs, nameof(victory.OnTabButtonClick)) })
                victory.Set("_" + button.ToLowerInvariant() + "Button", Add<Button>(button + "Button", under).Wired(victory, method));
            Add<Button>("CommentsButton", workshop).Wired(victory, nameof(victory.OnCommentsButtonClick));
            return victory.Set("_challengeAFail", Add<UnityEngine.UI.Text>("ChallengeAFail", victory).gameObject)
                .Set("_challengeBFail", Add<UnityEngine.UI.Text>("ChallengeBFail", victory).gameObject);
        }

        static T Stars<T>(T c) where T : Component => c.Set("_starsContainer", Add<Transform>("Stars", c).Children(10))
            .Set("_scoreStarsContainer", Add<Transform>("ScoreStars", c).Children(10));

        static void LevelSelectorScene()
        {
            MainCamera<LevelSelectorCamera>();
            var garage = Add<LevelSelectorGarage>();
            var pickers = new LevelSelectorGarageTrainPicker[6];
            for (int i = 0; i < pickers.Length; i++)
            {
                // One picker per era, with its nine variants: its icon's button opens them, each variant's button picks it.
                var picker = pickers[i] = Add<LevelSelectorGarageTrainPicker>("Era" + i, garage).Arrays(9);
                picker.Set("_iconButton", Add<Button>("IconButton", picker).Wired(picker, nameof(picker.OnIconClick)))
                    .Set("_otherIconButtons", Enumerable.Range(0, 9).Select(v => Add<Button>("Variant" + v, picker).Wired(picker, nameof(picker.OnOtherIconClick))).ToArray());
            }
            // An icon for every engine slot; the new-train panel, hidden until a train shows, and its close button.
            var newTrain = Add<CanvasGroup>("NewTrainPanel", garage, false);
            garage.Set("_pickers", pickers).Set("_newTrainPanel", newTrain).Arrays(60);
            Add<Button>("CloseButton", newTrain).Wired(garage, nameof(garage.OnCloseNewTrainClick));
            Victory(null, false);
            // The selector, with its Back button (to the main menu).
            var selector = Add<LevelSelector>().Set("_levelSelectorGarage", garage).Set("_garage", garage);
            Add<Button>("BackButton", selector).Wired(selector, nameof(selector.OnBackButtonClick));
            // The templates the selector copies: a level's plate, a button that plays the level, with its Top button (the
            // level's world ratings); an era's shortcut, whose button scrolls to the era.
            var plate = Add<LevelPanel>("LevelPanel", selector, false);
            Add<Button>(plate.gameObject).Wired(plate, nameof(plate.OnPanelClick));
            var epoch = Add<EpochItem>("EpochItemTemplate", selector, false);
            selector.Set("_levelPanel", plate.Set("_topPanel", Add<Button>("TopPanel", plate).Wired(plate, nameof(plate.OnTopClick)).gameObject))
                .Set("_epochItemTemplate", epoch.Set("_button", Add<Button>("Button", epoch).Wired(epoch, nameof(epoch.OnClick))));
        }

        // One scene for playing and editing a level: the level root, the game canvas and the editor canvas.
        static void Editor()
        {
            var game = Add<Game>();
            Camera camera = MainCamera<CameraVC>();
            // The level camera's narrow view, which frames the playable part of the map (the safe area, whose cells
            // are buildable) across the screen.
            camera.fieldOfView = 20f;
            Add<CameraSettings>(camera.gameObject);
            var canvas = Add<GameCanvasVC>("GameCanvas");
            game.Set("_camera", camera).Set("_gameCanvasVC", canvas).Set("_soundAudioSource", Add<AudioSource>("Sound"));
            // The menu button's hotkey reacts before the HUD's menu (so the key that closes the menu doesn't reopen it).
            // It sits in the HUD's panel, which the HUD hides while a level is edited.
            var hudPanel = Add<RectTransform>("HudPanel", canvas);
            var menu = Add<Button>("MenuButton", hudPanel);
            var menuKey = Add<UI.Hotkey>(menu.gameObject);
            (menuKey.Name, menuKey.Default) = ("Menu", "Escape");
            var hud = Add<InterfaceVC>(null, canvas).Set("_hudPanel", hudPanel.gameObject);
            // The depot's buy button and the colour trains' schedule button call them.
            var depot = Add<DepotVC>(null, canvas);
            depot.Set("_addTrainTransform", Add<Button>("AddTrainButton", depot).Wired(depot, nameof(depot.OnAddTrainButtonClick)).transform);
            Add<DepotSelectorVC>(null, canvas);
            var colorTrains = Add<ColorTrainsBarVC>(null, canvas);
            colorTrains.Set("_scheduleButton", Add<Button>("ScheduleButton", colorTrains).Wired(colorTrains, nameof(colorTrains.OnScheduleTrainClick)));
            Add<VictoryScreenShowerVC>(null, canvas);
            // The victory screen, shown by the level (its objectives) and hidden while a level is edited.
            var victory = Victory(canvas, false);
            // The defeat screen, hidden until the level is lost: its close button (Enter, Confirm) hides it, its restart
            // (the gamepad's UpgradeRepair) reloads the level through the victory screen.
            var defeat = Add<DefeatScreenVC>(null, canvas);
            var defeatScreen = Add<RectTransform>("DefeatScreen", defeat, false);
            defeat.Set("_screen", defeatScreen.gameObject)
                .Set("_closeButton", Add<Button>("CloseButton", defeatScreen).Wired(defeatScreen.gameObject, nameof(GameObject.SetActive), false))
                .Set("_restartButton", Add<Button>("RestartButton", defeatScreen).Wired(victory, nameof(victory.OnRestartButtonClick)));
            Add<TooltipVC>(null, canvas);
            Add<UI.SafeArea>(null, canvas);
            Add<UI.Views.GameRailsPainerVC>(null, canvas);
            // The HUD's mode buttons and pause toggle, with their hotkeys; the tutorial points at them and names the keys.
            var tutorial = Add<TutorialVC>(null, canvas);
            foreach (var (mode, key, control, hint) in new[] { ("Rails", "R", "_railsToggle", "_buildMode"), ("Destroy", "E", "_destroyToggle", "_destroyMode"),
                ("Bridge", "B", "_bridgeToggle", "_bridgeMode"), ("Tunnel", "T", "_tunnelToggle", "_tunelMode"), ("Pause", "Space", "_pauseToggle", "_pause") })
            {
                // The controls call the HUD, as the scene wires them.
                Component c = mode == "Pause" ? Add<Toggle>(mode, hud).Wired(hud, nameof(hud.OnPauseToggle)) : Add<Button>(mode + "Mode", hud).Wired(hud, nameof(hud.OnModeToggle));
                var hotkey = Add<UI.Hotkey>(c.gameObject);
                (hotkey.Name, hotkey.Default) = (mode, key);
                hud.Set(control, c);
                tutorial.Set(hint.Replace("tunel", "tunnel") + "Button", c.transform).Set(hint + "Hotkey", hotkey);
            }
            // The junction button (back to idle) and the alternate mode buttons call the HUD too, with no hotkey.
            foreach (string control in new[] { "_junctionToggle", "_junctionToggleAlt", "_railsToggleAlt", "_destroyToggleAlt", "_bridgeToggleAlt",
                "_tunnelToggleAlt" })
                hud.Set(control, Add<Button>(control.TrimStart('_'), hud).Wired(hud, nameof(hud.OnModeToggle)));
            // The HUD's speed toggles (1x, 2x, 4x) call it.
            foreach (var (toggle, handler) in new[] { ("_speed1XToggle", nameof(hud.OnSpeed1XToggle)), ("_speed2XToggle", nameof(hud.OnSpeed2XToggle)),
                ("_speed4XToggle", nameof(hud.OnSpeed4XToggle)) })
                hud.Set(toggle, Add<Toggle>(toggle.TrimStart('_'), hud).Wired(hud, handler));
            // The level's menu, hidden until the menu button (Escape) opens it; its continue, settings and quit buttons call
            // the HUD, and the gamepad selects them in this order (Confirm clicks the selected one); its skip-level button
            // and the workshop level's author button call the HUD too.
            var menuScreen = Add<RectTransform>("MenuScreen", hud, false);
            hud.Set("_menuScreen", menuScreen.gameObject);
            menu.Wired(hud, nameof(hud.OnMenuClick));
            hud.Set("_menuButtons", new[] { ("Continue", nameof(hud.OnMenuContinueClicl)), ("Settings", nameof(hud.OnMenuSettingsClick)), ("Quit", nameof(hud.OnQuitClick)) }
                .Select(b => Add<UI.Gamepad.GamepadMenuButtonView>(Add<Button>(b.Item1 + "Button", menuScreen).Wired(hud, b.Item2).gameObject)).ToArray())
                .Set("_menuScreenAuthorButton", Add<Button>("AuthorButton", menuScreen).Wired(hud, nameof(hud.OnLevelAuthorClick)).gameObject);
            Add<Button>("SkipLevelButton", menuScreen).Wired(hud, nameof(hud.OnSkipLevelClick));
            // The credits after the last level's rocket.
            Add<CreditsVC>(null, canvas, false);
            Add<UI.Controllers.RailsController>();
            Add<UI.Controllers.CursorController>();
            // The editor canvas: shown by Game when a level is edited.
            var editor = Add<Transform>("LevelEditorCanvas", canvas, false);
            canvas.Set("_levelEdtitorCanvas", editor.gameObject);
            var shell = Add<UI.Controllers.LevelEditor.LevelEditorController>(null, editor);
            // The resize panel, hidden until its button opens it.
            EditorPanels.ResizePanel(Add<UI.LevelEditor.ResizeLevelEditorVC>(null, editor, false));
            var view = Add<UI.Views.LevelEditor.LevelEditorView>(null, editor).Set("_settingsPanel", EditorPanels.SettingsPanel(editor));
            EditorPanels.TerrainPanels(view, Add<UI.Controllers.LevelEditor.TerrainEditorController>(null, editor));
            Add<UI.Controllers.LevelEditor.LevelEditorCursorController>(null, editor);
            EditorPanels.RailsPanel(view, Add<UI.Controllers.LevelEditor.RailsEditorController>(null, editor));
            var objects = Add<UI.LevelEditor.LevelEditorObjectVC>(null, editor);
            EditorPanels.ObjectPanel(objects);
            Add<UI.Controllers.LevelEditor.GizmoController>(null, editor);
            // The custom-object panel, and the publish panel (hidden until its button opens it).
            var workshop = Add<UI.LevelEditor.LevelEditorWorkshopObjectVC>(null, editor);
            EditorPanels.WorkshopObjectPanel(workshop);
            EditorPanels.PublishPanel(Add<UI.LevelEditor.PublishLevelEditorVC>(null, editor, false));
            // The editor's own buttons: its modes (which the panels show), file, resize, publish, play, undo and quit.
            EditorPanels.Shell(shell, view, objects, workshop);
            // The publish panel's loading animation shows five of its boards at a time.
            Add<Menu.Workshop.WorkshopLoader>(null, editor, false).Children(12);
        }
    }
}
