// The editor's object panel and level-settings panel as the Editor scene holds them: the controls that the code binds
// to the model or reads are shown children of their panels (so they bind when their panel shows), with as many rows
// as the code indexes; the rest is filled with blank placeholders like any scene object.
using Replicator.Implementation.View;
using UI.LevelEditor;
using UI.ViewControllers.LevelEditor;
using UnityEngine;
using UnityEngine.UI;
using static Host.Placeholders;

namespace Host
{
    static class EditorPanels
    {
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

        // The owner's field holds a control under the panel; an array field holds three rows.
        static void Controls<T>(Component owner, Transform panel, params string[] fields) where T : Component
        {
            foreach (string field in fields) owner.Set(field, Control<T>(panel, field.TrimStart('_')));
        }

        static void Rows<T>(Component owner, Transform panel, params string[] fields) where T : Component
        {
            foreach (string field in fields)
            {
                var rows = new T[3];
                for (int i = 0; i < rows.Length; i++) rows[i] = Control<T>(panel, field.TrimStart('_') + i);
                owner.Set(field, rows);
            }
        }

        // The object panel: the palette, the selected object's fields, a city's three quests, a production's
        // settings and its three requirement rows.
        public static void ObjectPanel(LevelEditorObjectVC vc)
        {
            Transform objects = Panel(vc, "_objectsPanel", vc);
            objects.gameObject.SetActive(false);
            vc.Set("_objectsList", Control<RectTransform>(objects, "ObjectsList"));
            Transform properties = Panel(vc, "_objectProperties", vc);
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
            Rows<Dropdown>(vc, city, "_questResources");
            Rows<InputField>(vc, city, "_questCounts");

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
            Controls<Dropdown>(vc, resource, "_customResource");
            Controls<Text>(vc, resource, "_customResourceLabel");
            Transform radius = Panel(vc, "_radiusSliderPanel", production);
            Controls<BindedSlider>(vc, radius, "_radiusSlider");
            Controls<BindedText>(vc, radius, "_radiusText");

            Transform requirements = Panel(vc, "_productionRequirementPanel", vc);
            Rows<Toggle>(vc, requirements, "_productionRequirementToggle");
            Rows<Dropdown>(vc, requirements, "_productionRequirementValue");
            Rows<Text>(vc, requirements, "_requiresLabels");
            Controls<Text>(vc, requirements, "_producesLabel");
            Controls<Toggle>(vc, requirements, "_requiresElecticityToggle", "_requiresWorkersToggle");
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
                for (int b = 0; b < buttons.Length; b++) buttons[b] = Control<Button>(row, "Colour" + b);
                row.Set("_scheduled", Control<InputField>(row, "Scheduled")).Set("_buttons", buttons).Set("_index", i);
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
