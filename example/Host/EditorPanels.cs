// The editor's shell (its mode, file and undo buttons) and its object, level-settings, terrain, rails, resize, publish
// and custom-object panels as the Editor scene holds them: the controls that the code binds to the model or reads are
// shown children of their panels (so they bind when their panel shows), with as many rows as the code indexes and the
// ranges the code uses; the rest is filled with blank placeholders like any scene object.
using System.Collections.Generic;
using Replicator.Implementation.View;
using UI.Controllers.LevelEditor;
using UI.LevelEditor;
using UI.Views.LevelEditor;
using UI.ViewControllers.LevelEditor;
using UnityEngine;
using UnityEngine.UI;
using static Host.Placeholders;

namespace Host
{
    static class EditorPanels
    {
        // The level sizes the resize panel offers: from one terrain chunk (TerrainReplica's 16 cells) to eight, holding
        // the small, medium (70 to 80 cells, LevelPublisher's tags) and large levels and the new level's 72.
        const int MinLevelSize = 16, MaxLevelSize = 128;

        // A control (with the art a control shows) on its own object under the parent.
        static T Control<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            T c = go.GetComponent<T>() ?? go.AddComponent<T>();
            Art(c);
            return c;
        }

        // The owner's field holds a panel (shown) under the parent.
        static Transform Panel(Component owner, string field, Component parent)
        {
            Transform panel = Control<RectTransform>(parent, field.TrimStart('_'));
            owner.Set(field, panel.gameObject);
            return panel;
        }

        // The owner's field holds a control under the panel; an array field holds three rows. Both give the controls made.
        static List<T> Controls<T>(Component owner, Transform panel, params string[] fields) where T : Component
        {
            var made = new List<T>();
            foreach (string field in fields)
            {
                made.Add(Control<T>(panel, field.TrimStart('_')));
                owner.Set(field, made[made.Count - 1]);
            }
            return made;
        }

        static List<T> Rows<T>(Component owner, Transform panel, params string[] fields) where T : Component
        {
            var made = new List<T>();
            foreach (string field in fields)
            {
                var rows = new T[3];
                for (int i = 0; i < rows.Length; i++) rows[i] = Control<T>(panel, field.TrimStart('_') + i);
                owner.Set(field, rows);
                made.AddRange(rows);
            }
            return made;
        }

        // Each control calls the target's handler, as the scene wires it.
        static void Wire<T>(this List<T> controls, Component target, string handler) where T : Selectable
        {
            foreach (T control in controls) control.Wired(target, handler);
        }

        // The object panel: the palette, the selected object's fields, a city's three quests, a production's
        // settings and its three requirement rows. Its own controls call the panel.
        public static void ObjectPanel(LevelEditorObjectVC vc)
        {
            Transform objects = Panel(vc, "_objectsPanel", vc);
            objects.gameObject.SetActive(false);
            vc.Set("_objectsList", Control<RectTransform>(objects, "ObjectsList"));
            // The buttons that list the original or the workshop objects, and the workshop list's refresh and subscribe.
            Controls<Button>(vc, objects, "_originalButton", "_workshopButton").Wire(vc, nameof(vc.OnListToggleClick));
            Transform workshop = Panel(vc, "_workshopPanel", objects);
            Controls<Button>(vc, workshop, "_workshopReloadButton").Wire(vc, nameof(vc.OnRefreshWorkshopClick));
            Control<Button>(workshop, "Subscribe").Wired(vc, nameof(vc.OnSubscribeWorkshopClick));
            Transform properties = Panel(vc, "_objectProperties", vc);
            // The selected object's cell, offset, rotation and scale (ending an edit moves it), and its delete button.
            Controls<InputField>(vc, properties, "_objectCellX", "_objectCellY", "_objectOffsetX", "_objectOffsetY", "_objectOffsetZ",
                "_objectRotation", "_objectScale").Wire(vc, nameof(vc.OnPositionChange));
            Control<Button>(properties, "Delete").Wired(vc, nameof(vc.OnDeleteObjectClick));
            Controls<BindedField>(vc, Panel(vc, "_specialActionIdPanel", properties), "_specialActionId");
            Transform meta = Panel(vc, "_metaPanel", properties);
            Controls<BindedField>(vc, meta, "_metaField");
            Controls<Text>(vc, meta, "_metaLabel");
            Controls<BindedField>(vc, Panel(vc, "_activeObjectArgsPanel", properties), "_activeObjectArgsField");
            Transform custom = Panel(vc, "_customSettingsPanel", properties);
            Controls<BindedToggle>(vc, custom, "_enableCustomSettingsToggle");
            Transform deletable = Panel(vc, "_deletableRailsPanel", custom);
            Controls<BindedToggle>(vc, deletable, "_deletableToggle");
            Controls<BindedField>(vc, deletable, "_deletablePriceField");
            Controls<BindedToggle>(vc, Panel(vc, "_dontBlockRailsPanel", custom), "_dontBlockRailsToggle");

            Transform city = Panel(vc, "_cityProperties", vc);
            Rows<Dropdown>(vc, city, "_questResources").Wire(vc, nameof(vc.OnQuestResourceChange));
            Rows<InputField>(vc, city, "_questCounts").Wire(vc, nameof(vc.OnQuestCountChange));

            Transform production = Panel(vc, "_productionProperties", vc);
            Controls<BindedToggle>(vc, production, "_incompliteProduction");
            Controls<BindedField>(vc, production, "_completeProductionPrice");
            Transform time = Panel(vc, "_timeToProducePanel", production);
            Controls<BindedField>(vc, time, "_timeToProduce");
            Controls<Text>(vc, time, "_timeToProduceLabel");
            Controls<BindedField>(vc, Panel(vc, "_initialResourcesPanel", production), "_initialResources");
            Transform store = Panel(vc, "_storeSizePanel", production);
            Controls<BindedField>(vc, store, "_storeSize");
            Controls<Text>(vc, store, "_storeSizeLabel");
            Transform resource = Panel(vc, "_customResourcePanel", production);
            Controls<Dropdown>(vc, resource, "_customResource").Wire(vc, nameof(vc.OnProductionRequirementsChange));
            Controls<Text>(vc, resource, "_customResourceLabel");
            Transform radius = Panel(vc, "_radiusSliderPanel", production);
            var binded = Controls<BindedSlider>(vc, radius, "_radiusSlider")[0];
            Controls<BindedText>(vc, radius, "_radiusText");
            // The booster's reach in whole cells (the distance between object cells, ProductionsUpdater), up to the
            // largest level's side; a new production's radius is 20.
            var radiusSlider = binded.GetComponent<Slider>();
            (radiusSlider.wholeNumbers, radiusSlider.minValue, radiusSlider.maxValue) = (true, 1, MaxLevelSize);
            // The booster's flags follow the radius once the binding has sent it (a scene call would run first).
            binded.Slider.onValueChanged.AddListener(_ => vc.OnRadiusChange());

            Transform requirements = Panel(vc, "_productionRequirementPanel", vc);
            Rows<Toggle>(vc, requirements, "_productionRequirementToggle").Wire(vc, nameof(vc.OnProductionRequirementsChange));
            Rows<Dropdown>(vc, requirements, "_productionRequirementValue").Wire(vc, nameof(vc.OnProductionRequirementsChange));
            Rows<Text>(vc, requirements, "_requiresLabels");
            Controls<Text>(vc, requirements, "_producesLabel");
            Controls<Toggle>(vc, requirements, "_requiresElecticityToggle", "_requiresWorkersToggle").Wire(vc, nameof(vc.OnProductionRequirementsChange));
        }

        // The terrain modes' panels. The view shows the runtime's values on the same controls that the terrain
        // controller reads: one brush-size slider, one circle and one square brush button, one target-level slider and
        // one texture atlas, each held by both. Moving a slider or clicking a brush button calls the controller, as do
        // the controller's own Randomize button and keep-altitudes toggle.
        public static void TerrainPanels(LevelEditorView view, TerrainEditorController terrain)
        {
            var fresh = new Client.Runtime.LevelEditorRuntime(null);
            Transform brush = Panel(view, "_brushPanel", view);
            foreach (string shape in new[] { "_circleBrush", "_squareBrush" })
            {
                var button = Control<Button>(brush, shape.TrimStart('_')).Wired(terrain, nameof(terrain.OnBrushShapeChange));
                view.Set(shape, button);
                terrain.Set(shape, button);
            }
            Control<Button>(terrain, "Randomize").Wired(terrain, nameof(terrain.OnRandomizeClick));
            // The keep-altitudes toggle starts as a new editor does.
            var keep = Control<Toggle>(terrain, "KeepAltitudes");
            keep.isOn = fresh.KeepAltitudes;
            keep.Wired(terrain, nameof(terrain.OnKeepAltitudesChange));
            // The runtime's brush sizes, starting at a new editor's size.
            var brushSize = Control<Slider>(brush, "BrushSize");
            (brushSize.wholeNumbers, brushSize.minValue, brushSize.maxValue, brushSize.value) =
                (true, Client.Runtime.LevelEditorRuntime.MinBrushSize, Client.Runtime.LevelEditorRuntime.MaxBrushSize, fresh.BrushSize);
            brushSize.Wired(terrain, nameof(terrain.OnBrushSizeChane));
            view.Set("_brushSizeSlider", brushSize);
            terrain.Set("_brushSizeSlider", brushSize);
            // Whole levels from the ground of new and resized terrain (level 0) up to the level camera's lowest height
            // (CameraVC's 10 units, at TerrainModel.LevelHeight a level).
            var targetLevel = Control<Slider>(Panel(view, "_setLevelPanel", view), "TargetLevel");
            (targetLevel.wholeNumbers, targetLevel.minValue, targetLevel.maxValue, targetLevel.value) =
                (true, 0, 10 / Shared.Model.TerrainModel.LevelHeight, fresh.TargetLevel);
            targetLevel.Wired(terrain, nameof(terrain.OnTargetLevelChane));
            view.Set("_targetLevelSlider", targetLevel);
            terrain.Set("_targetLevelSlider", targetLevel);
            // The atlas of the terrain's 8 x 8 texture tiles, 32 pixels a tile, its origin (pivot) at its bottom-left corner
            // where the click counts tiles from.
            var atlas = Control<RawImage>(Panel(view, "_paintPanel", view), "TextureAtlas");
            atlas.GetComponent<RectTransform>().pivot = Vector2.zero;
            atlas.GetComponent<RectTransform>().sizeDelta = new Vector2(World.TerrainObject.TexturesCountX, World.TerrainObject.TexturesCountY) * 32;
            view.Set("_textureAtlas", atlas);
            terrain.Set("_textureAtlas", atlas);
        }

        // The rails mode's panel: the bridge and tunnel toggles that the view shows call the rails controller.
        public static void RailsPanel(LevelEditorView view, RailsEditorController rails)
        {
            Transform panel = Panel(view, "_railsPanel", view);
            view.Set("_buildBridgeToggle", Control<Toggle>(panel, "BuildBridge").Wired(rails, nameof(rails.OnBuildBridgeToggle)))
                .Set("_buildTunnelToggle", Control<Toggle>(panel, "BuildTunnel").Wired(rails, nameof(rails.OnBuildTunnelToggle)));
        }

        // The editor's shell: one button per mode, held by the shell (which maps it to its mode) and by each panel that
        // shows it, and collapse and expand, each calling the shell with itself; the new, open, save, save-as, resize,
        // publish, play, undo and quit buttons, and the level-name panel (hidden until New or Save As) with its field,
        // OK and Cancel.
        public static void Shell(LevelEditorController shell, LevelEditorView view, LevelEditorObjectVC objects, LevelEditorWorkshopObjectVC workshop)
        {
            var modes = new Dictionary<string, Button>();
            foreach (string mode in new[] { "_changeLevelMode", "_setLevelMode", "_paintMode", "_objectsMode", "_workshopObjectsMode",
                "_railsMode", "_settingsMode", "_collapseEditor", "_expandEditor" })
                shell.Set(mode, modes[mode] = Control<Button>(shell, mode.TrimStart('_')).Wired(shell, nameof(shell.OnModeChane)));
            foreach (string mode in new[] { "_changeLevelMode", "_setLevelMode", "_paintMode", "_railsMode", "_settingsMode" }) view.Set(mode, modes[mode]);
            objects.Set("_objectsMode", modes["_objectsMode"]);
            workshop.Set("_workshopObjectsMode", modes["_workshopObjectsMode"]);
            foreach (var (button, handler) in new[] { ("New", nameof(shell.OnNewClick)), ("Open", nameof(shell.OnOpenClick)), ("Save", nameof(shell.OnSaveClick)),
                ("SaveAs", nameof(shell.OnSaveAsClick)), ("Resize", nameof(shell.OnResizeClick)), ("Publish", nameof(shell.OnPublishLevelClick)),
                ("Play", nameof(shell.OnPlayClick)), ("Quit", nameof(shell.OnQuitClick)) })
                Control<Button>(shell, button).Wired(shell, handler);
            shell.Set("_undoButton", Control<Button>(shell, "Undo").Wired(shell, nameof(shell.OnUndoButtonClick)));
            Transform name = Panel(shell, "_levelNamePanel", shell);
            name.gameObject.SetActive(false);
            Controls<InputField>(shell, name, "_levelNameInputField");
            Control<Button>(name, "Ok").Wired(shell, nameof(shell.OnOkLevelName));
            Control<Button>(name, "Cancel").Wired(shell, nameof(shell.OnCancelLevelName));
        }

        // The resize panel's size slider over the level sizes (moving it shows the size), its Resize and Cancel buttons.
        public static void ResizePanel(ResizeLevelEditorVC panel)
        {
            var size = Control<Slider>(panel, "Size");
            (size.wholeNumbers, size.minValue, size.maxValue) = (true, MinLevelSize, MaxLevelSize);
            size.Wired(panel, nameof(panel.OnSizeChange));
            panel.Set("_size", size);
            Control<Button>(panel, "Resize").Wired(panel, nameof(panel.OnResizeClick));
            Control<Button>(panel, "Cancel").Wired(panel, nameof(panel.OnCancelClick));
        }

        // The publish panel's Publish and Cancel buttons.
        public static void PublishPanel(PublishLevelEditorVC panel)
        {
            Control<Button>(panel, "Publish").Wired(panel, nameof(panel.OnPublishClick));
            Control<Button>(panel, "Cancel").Wired(panel, nameof(panel.OnCancelClick));
        }

        // The custom-object panel: the models folder's field and the model dropdown, the parameter sliders over
        // LevelObjectParameters' ranges (a footprint of 1 to 32 whole cells, a placement tolerance of 0 to 0.75), the
        // free-rotation, permanence and deletion toggles and the destroy fee; changing one applies the parameters. The
        // publish and reload buttons.
        public static void WorkshopObjectPanel(LevelEditorWorkshopObjectVC vc)
        {
            Controls<InputField>(vc, vc.transform, "_rootDirectory").Wire(vc, nameof(vc.OnRootDirectoryChange));
            Controls<Dropdown>(vc, vc.transform, "_modelDropdown").Wire(vc, nameof(vc.OnModelDropdownChange));
            Controls<Button>(vc, vc.transform, "_publishButton").Wire(vc, nameof(vc.OnPublishButtonClick));
            Control<Button>(vc, "Reload").Wired(vc, nameof(vc.OnReloadModelsClick));
            Transform parameters = Panel(vc, "_parametersPanel", vc);
            Controls<Toggle>(vc, Panel(vc, "_freeRotationPanel", parameters), "_freeRotation").Wire(vc, nameof(vc.OnParametersChange));
            Controls<InputField>(vc, Panel(vc, "_destroyPanel", parameters), "_destroyFee").Wire(vc, nameof(vc.OnParametersChange));
            Controls<Toggle>(vc, parameters, "_isPermanent").Wire(vc, nameof(vc.OnParametersChange));
            Controls<Toggle>(vc, Panel(vc, "_donNotBLockDeletionPanel", parameters), "_doNotBlockDeletion").Wire(vc, nameof(vc.OnParametersChange));
            foreach (var (field, min, max, whole) in new[] { ("_width", 1f, 32f, true), ("_height", 1f, 32f, true), ("_placementTolerance", 0f, 0.75f, false) })
            {
                var slider = Control<Slider>(parameters, field.TrimStart('_'));
                (slider.wholeNumbers, slider.minValue, slider.maxValue) = (whole, min, max);
                slider.Wired(vc, nameof(vc.OnParametersChange));
                vc.Set(field, slider);
            }
        }

        // The level-settings panel (hidden until the editor's settings mode): fields and choices bound to the
        // level's settings, the six rows of the colour trains' build schedule, the reward coefficients of each
        // pair of colours and the bridge type.
        public static GameObject SettingsPanel(Component parent)
        {
            var panel = Control<RectTransform>(parent, "SettingsPanel");
            panel.gameObject.SetActive(false);
            foreach (string property in new[] { "GeneralModel.Time1Star", "GeneralModel.Time2Stars", "GeneralModel.Time3Stars",
                "TrainsModel.InitialTrainCount", "TrainsModel.MaximumTrainCount", "TrainsModel.InitialTrainEpoch", "TrainsModel.MaximumTrainEpoch",
                "GeneralModel.ChallengeA.Argument", "GeneralModel.ChallengeB.Argument", "GeneralModel.SpecialMechanicParameters" })
                Control<BindedField>(panel, property).PropertyName = property;
            foreach (string property in new[] { "GeneralModel.ChallengeA.Type", "GeneralModel.ChallengeB.Type", "GeneralModel.SpecialMechanic" })
            {
                var dropdown = Control<BindedDropdown>(panel, property);
                dropdown.EnumTypeName = property.EndsWith("Type") ? "Shared.Model.ChallengeType" : "Shared.Model.SpecialMechanicType";
                dropdown.PropertyName = property;
            }
            foreach (string property in new[] { "GeneralModel.BridgesProhibited", "GeneralModel.TunnelsProhibited" })
                Control<BindedToggle>(panel, property).PropertyName = property;
            for (int i = 0; i < 6; i++)
            {
                var row = Control<BuildScheduleRowVC>(panel, "BuildSchedule" + i);
                var buttons = new Button[8];
                // A colour's button flips its bit, ending an edit of the count sets it.
                for (int b = 0; b < buttons.Length; b++) buttons[b] = Control<Button>(row, "Colour" + b).Wired(row, nameof(row.OnButtonClick));
                row.Set("_scheduled", Control<InputField>(row, "Scheduled").Wired(row, nameof(row.OnScheduledChange))).Set("_buttons", buttons).Set("_index", i);
                row.PropertyName = "ColorTrainsModel.BuildSchedule";
            }
            // A row per colour, with a button (showing its coefficient) for each later colour of the eight.
            var coefficients = Control<CoefficientEditorVC>(panel, "Coefficients");
            string[] rows = { "_a", "_b", "_c", "_d", "_e", "_f", "_g" };
            for (int r = 0; r < rows.Length; r++)
            {
                var buttons = new Button[7 - r];
                for (int b = 0; b < buttons.Length; b++)
                {
                    buttons[b] = Control<Button>(coefficients, rows[r].TrimStart('_') + b);
                    buttons[b].gameObject.AddComponent<Text>();
                }
                coefficients.Set(rows[r], buttons);
            }
            Control<Dropdown>(panel, "Bridge").gameObject.AddComponent<BridgePicker>();
            return panel.gameObject;
        }
    }
}
