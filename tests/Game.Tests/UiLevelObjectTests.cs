using System.Collections.Generic;
using System.Linq;
using Client;
using Replicator.Implementation.View;
using Shared.Actions;
using Shared.Model;
using UI.Controllers.LevelEditor;
using UI.LevelEditor;
using UI.ViewControllers;
using UI.ViewControllers.LevelEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using World;
using Xunit;

namespace GameTests
{
    public class UiLevelObjectTests : UiTestBase
    {
        static void Mode(string button)
        {
            // Two frames let the editor switch panels before the next step.
            Field<Button>(Find<LevelEditorController>(), button).onClick.Invoke();
            Frames(2);
        }

        // Selects a placed object as a click on it does; the object panel shows it.
        static LevelEditorObjectVC Select(string id)
        {
            // NotifyChanged makes the object panel rebuild for the new selection, as a click
            // would.
            Game.Runtime.LevelEditorRuntime.SelectedLevelObject = Object.FindObjectsOfType<LevelObject>().Single(o => o.RuntimeId == id);
            Game.Runtime.LevelEditorRuntime.NotifyChanged();
            Frames(1);
            return Find<LevelEditorObjectVC>();
        }

        // Types into a bound field and ends the edit.
        static void Type(BindedField field, string text)
        {
            var input = field.GetComponent<InputField>();
            // Setting the text alone commits nothing; the value is written only through onEndEdit.
            input.text = text;
            input.onEndEdit.Invoke(text);
            Frames(1);
        }

        /// <summary>
        /// Single throws if the settings panel has no control for the property, or more than one.
        /// </summary>
        static T Setting<T>(string property) where T : BindedComponent =>
            Field<GameObject>(Find<UI.Views.LevelEditor.LevelEditorView>(), "_settingsPanel").GetComponentsInChildren<T>().Single(c => c.PropertyName == property);

        // Every object of the palette (a production for each mechanic among them) is placed and shown in the object
        // panel, then the level is played.
        [Fact]
        public void EveryObjectKindIsEditedAndPlayed()
        {
            byte[] level = MakeLevel(() =>
            {
                Mode("_objectsMode");
                int i = 0;
                foreach (var group in PrefabsHolder.Prefabs.GrouppedLevelObjects.Where(g => g.Name != "Bridges"))
                    foreach (LevelObject o in group.LevelObjects)
                    {
                        // Twelve objects per row, 5 cells apart: object 13 goes to (9, 11).
                        Select(Place(o.PrefabId, 4 + i % 12 * 5, 6 + i / 12 * 5));
                        i++;
                    }
            });
            StartLevel(level);
            StartPlaying();
            Frames(120);
            var productions = Game.Controller.Configuration.ProductionObjectParameters;
            var mechanics = Game.Model.LevelObjectsModel.Productions.Keys.Select(id => productions[Game.Model.LevelObjectsModel.Objects[id].PrefabId.V].SpecialMechanics);
            // Every special mechanic must appear among the placed productions, except
            // HyperloopMask.
            Assert.Empty(System.Enum.GetValues<ProductionObjectSpecialMechanics>().Except(mechanics).Except(new[] { ProductionObjectSpecialMechanics.HyperloopMask }));
            NoExceptions();
        }

        // The palette: a closed group opens on a click and lists its objects; a click on one picks it for placing,
        // Escape drops it.
        [Fact]
        public void PaletteGroupOpensAndPicksAnObject()
        {
            StartLevel(null, true);
            Mode("_objectsMode");
            var group = Object.FindObjectsOfType<ObjectsGroupUI>().Single(g => g.Label == "Productions");
            Click(group, "Header");
            // Twenty frames give the previews of the open group time to be drawn.
            Frames(20);                                    // previews are drawn three a frame
            var factory = Object.FindObjectsOfType<ObjectPreviewUI>().Single(p => p.Id == "Factory");
            factory.OnPointerDown(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
            Assert.Equal("Factory", Game.Runtime.LevelEditorRuntime.PlacingLevelObject.PrefabId);
            // The city is placed while the factory is still picked, so Escape drops the pick
            // without touching placed objects.
            Place("City", 20, 20);
            Key(KeyCode.Escape);
            Frames(3);
            Assert.Null(Game.Runtime.LevelEditorRuntime.PlacingLevelObject);
            // Only the city is in the level: picking the factory placed nothing.
            Assert.Single(Game.Model.LevelObjectsModel.Objects);      // the edited level is kept
            NoExceptions();
        }

        // Object panel: a city's three quests, the requirements of a production with custom ones, a booster's radius.
        [Fact]
        public void ObjectPanelSetsCityQuestsProductionRequirementsAndBoosterRadius()
        {
            StartLevel(null, true);
            Mode("_objectsMode");
            string city = Place("City", 20, 20), custom = Place("CustomRequirements", 30, 30), booster = Place("Booster", 40, 40);
            var panel = Select(city);
            var resources = Field<Dropdown[]>(panel, "_questResources");
            var counts = Field<InputField[]>(panel, "_questCounts");
            var wanted = new[] { ResourceType.Logs, ResourceType.Coal, ResourceType.Boards };
            for (int i = 0; i < 3; i++)
            {
                // Options are matched by their text, which is the resource's enum name.
                resources[i].value = resources[i].options.FindIndex(o => o.text == wanted[i].ToString());
                counts[i].text = "" + (10 + i);
                counts[i].onEndEdit.Invoke(counts[i].text);
            }
            var quests = Game.Model.LevelObjectsModel.Cities[city].Quests;
            Assert.Equal(wanted, quests.Select(q => q.ResourceType));
            Assert.Equal(new[] { 10, 11, 12 }, quests.Select(q => q.Count));

            panel = Select(custom);
            var toggles = Field<Toggle[]>(panel, "_productionRequirementToggle");
            var values = Field<Dropdown[]>(panel, "_productionRequirementValue");
            Assert.True(toggles[0].isOn);                      // the prefab's own requirement
            toggles[1].isOn = true;
            values[1].value = values[1].options.FindIndex(o => o.text == "Coal");
            Frames(1);
            Assert.Equal(new[] { ResourceType.Logs, ResourceType.Coal }, Game.Model.LevelObjectsModel.Productions[custom].RequiredResources);

            panel = Select(booster);
            var radius = Field<BindedSlider>(panel, "_radiusSlider").GetComponent<Slider>();
            radius.value = 12;
            Frames(1);
            Assert.Equal(12f, Game.Model.LevelObjectsModel.Productions[booster].Radius.V);
            // The booster at (40, 40) is about 14.1 cells from (30, 30), so a radius of 12 misses
            // it and 30 reaches it.
            Assert.False(Game.Model.LevelObjectsModel.Productions[custom].Boostable.V);   // 14 cells away
            radius.value = 30;
            Frames(1);
            Assert.True(Game.Model.LevelObjectsModel.Productions[custom].Boostable.V);
            NoExceptions();
        }

        // Settings panel: every level setting is set from its control and kept when the saved level is opened again.
        [Fact]
        public void LevelSettingsAreSetFromThePanelAndKeptOnReopen()
        {
            StartLevel(null, true);
            var shell = Find<LevelEditorController>();
            Click(shell, "New");
            Field<InputField>(shell, "_levelNameInputField").text = "Settings";
            Click(shell, "Ok");
            Frames(2);
            Mode("_settingsMode");
            var panel = Field<GameObject>(Find<UI.Views.LevelEditor.LevelEditorView>(), "_settingsPanel");
            Assert.True(panel.activeInHierarchy);
            var values = new Dictionary<string, string> { ["GeneralModel.Time1Star"] = "300", ["GeneralModel.Time2Stars"] = "200",
                ["GeneralModel.Time3Stars"] = "100", ["TrainsModel.InitialTrainCount"] = "2", ["TrainsModel.MaximumTrainCount"] = "5",
                ["TrainsModel.InitialTrainEpoch"] = "2", ["TrainsModel.MaximumTrainEpoch"] = "4", ["GeneralModel.ChallengeA.Argument"] = "7",
                ["GeneralModel.ChallengeB.Argument"] = "9", ["GeneralModel.SpecialMechanicParameters"] = "30" };
            // Every bound field of the panel must have an entry here, or the lookup throws.
            foreach (var field in panel.GetComponentsInChildren<BindedField>()) Type(field, values[field.PropertyName]);
            // Index 2 of each dropdown gives challenge type 2 for both challenges and
            // QuestCompletions as the special mechanic.
            foreach (var dropdown in panel.GetComponentsInChildren<BindedDropdown>()) dropdown.Dropdown.value = 2;
            // Switching every toggle on is what prohibits bridges and tunnels.
            foreach (var toggle in panel.GetComponentsInChildren<BindedToggle>()) toggle.GetComponent<Toggle>().isOn = true;
            var rows = panel.GetComponentsInChildren<BuildScheduleRowVC>();
            Assert.Equal(6, rows.Length);
            // The fourth button of each of the 6 rows gives a mask of 1 << 3 = 8.
            foreach (var row in rows) Field<Button[]>(row, "_buttons")[3].onClick.Invoke();
            var coefficients = panel.GetComponentsInChildren<CoefficientEditorVC>().Single();
            Button pair = Field<Button[]>(coefficients, "_b")[0];  // colours B and C
            coefficients.OnClick(new PointerEventData(null) { pointerPress = pair.gameObject, button = PointerEventData.InputButton.Left });
            Frames(1);
            // The coefficient is stored ten times the shown value: 1.5 is kept as 15 under the key
            // (1 << 1) | (1 << 2) = 6.
            Assert.Equal("1.5", pair.GetComponent<Text>().text);
            var bridge = panel.GetComponentsInChildren<BridgePicker>().Single().GetComponent<Dropdown>();
            bridge.value = bridge.options.FindIndex(o => o.text == "StoneBridge");
            Frames(1);
            Click(shell, "Save");

            // Reopening loads the saved level, so each setting is read back from the save and not
            // from the open model.
            LevelEditorController.OpenLevel("Settings");
            Frames(10);
            Assert.All(values, v => Assert.Equal(v.Value, Game.Model.FindProperty(v.Key).ToString()));
            var general = Game.Model.GeneralModel;
            Assert.Equal((ChallengeType)2, general.ChallengeA.Type.V);
            Assert.Equal((ChallengeType)2, general.ChallengeB.Type.V);
            Assert.Equal(SpecialMechanicType.QuestCompletions, general.SpecialMechanic.V);
            Assert.True(general.BridgesProhibited.V && general.TunnelsProhibited.V);
            Assert.All(Game.Model.ColorTrainsModel.BuildSchedule, s => Assert.Equal(8, s.Mask));
            Assert.Equal(15, Game.Model.ColorTrainsModel.RewardCoefficient[(1 << 1) | (1 << 2)]);
            Assert.Equal("StoneBridge", general.BridgeId.V);
            NoExceptions();
        }

        // Activators: objects with a special id are triggered when the level's Activators mechanic reaches their
        // time: a rise comes up to its place, a charge destroys itself.
        [Fact]
        public void ActivatorsFireTheirObjectsAtTheirTime()
        {
            string lift = null, charge = null;
            byte[] level = MakeLevel(() =>
            {
                Mode("_objectsMode");
                lift = Place("Lift", 30, 30);
                var panel = Select(lift);
                Type(Field<BindedField>(panel, "_specialActionId"), "1");
                Type(Field<BindedField>(panel, "_activeObjectArgsField"), "2;1");       // rises 2 in 1 s
                charge = Place("Charge", 34, 30);
                Type(Field<BindedField>(Select(charge), "_specialActionId"), "1");
                Mode("_settingsMode");
                Setting<BindedDropdown>("GeneralModel.SpecialMechanic").Dropdown.value = (int)SpecialMechanicType.Activators;
                Type(Setting<BindedField>("GeneralModel.SpecialMechanicParameters"), "1");
            });
            StartLevel(level);
            var objects = Game.Model.LevelObjectsModel.Objects;
            // A rise of 2 starts 2 below its place and ends at offset 0.
            Assert.Equal(-2f, objects[lift].Offset.V.y);
            StartPlaying();
            // At the level's normal speed, 150 frames is enough for both activations to be
            // complete.
            Frames(150);
            Assert.Equal(0f, objects[lift].Offset.V.y);
            Assert.False(objects.ContainsKey(charge));
            NoExceptions();
        }

        // A factory that needs power waits until rails join it to a running generator.
        [Fact]
        public void ElectricProductionWorksOnlyWhenEnergised()
        {
            string generator = null, factory = null;
            byte[] level = MakeLevel(() =>
            {
                generator = Place("Generator", 21, 43);                          // its exit leaves down at (21, 41)
                Game.ActionSender.SendAction(new AddLevelObjectAction { PrefabId = "Factory", Position = new Vector3(22, 0, 37), Rotation = 0 });
                factory = Game.Model.LevelObjectsModel.Objects.Single(o => o.Value.PrefabId.V == "Factory").Key;  // exit up at (21, 38)
            });
            StartLevel(level);
            StartPlaying();
            var hud = Find<InterfaceVC>();
            // Four-times speed lets 200 frames cover the generator's start.
            hud.OnSpeed4XToggle(Field<Toggle>(hud, "_speed4XToggle"));
            Frames(200);
            var power = Game.Model.LevelObjectsModel.Productions[factory];
            Assert.True(Game.Model.LevelObjectsModel.Productions[generator].IsProducing.V);
            Assert.True(power.IsProducing.V);
            // Without power the factory counts as producing, but its production time does not
            // move.
            Assert.Equal(0f, power.ProductionTime.V);
            // The player lays a track from the generator's exit to the factory's, across the view's cells.
            Field<Button>(hud, "_railsToggle").onClick.Invoke();
            var rails = Find<UI.Controllers.RailsController>();
            // Painting starts on the generator's exit at (21, 41) and runs to (21, 39), next to
            // the factory's exit at (21, 38).
            rails.StartPainting(new Hull.Types.Vector2I(21, 41));
            Utilities.RailsPainter.GetPainter(false).MoveTo(Game.Model, 21, 39);
            rails.AcceptPainting();
            // The loop gives up after 100 frames and stops as soon as the timer moves.
            for (int i = 0; i < 100 && power.ProductionTime.V == 0; i++) { Frames(1); System.Threading.Thread.Sleep(5); }
            Assert.True(power.IsEnergized.V);
            Assert.True(power.ProductionTime.V > 0);
            NoExceptions();
        }

        // An incomplete production stands as a scaffold; the player builds it and its construction plays.
        [Fact]
        public void BuildingAnIncompleteProductionPlaysItsConstruction()
        {
            string sawmill = null;
            byte[] level = MakeLevel(() =>
            {
                Mode("_objectsMode");
                sawmill = Place("Sawmill", 30, 30);
                Field<BindedToggle>(Select(sawmill), "_incompliteProduction").GetComponent<Toggle>().isOn = true;
            });
            StartLevel(level);
            StartPlaying();
            var production = Game.Model.LevelObjectsModel.Productions[sawmill];
            Assert.True(production.Incomplete.V);
            GameObject building = Object.FindObjectsOfType<Client.Replicas.LevelObjectReplica>().Single(r => r.LevelObject && r.LevelObject.RuntimeId == sawmill).LevelObject.gameObject;
            // While incomplete, the building is hidden behind its scaffold.
            Assert.False(building.activeSelf);
            Object.FindObjectsOfType<ProductionVC>().Single(p => p.ProductionId == sawmill).BuildButton.onClick.Invoke();
            Frames(2);
            Assert.False(production.Incomplete.V);
            Assert.Contains(Object.FindObjectsOfType<Animation>(), a => a.clip && a.clip.name == "Construct");
            // The scaffold's clip runs its course: the finished building stands in its place.
            Frames(10);
            Assert.True(building.activeSelf);
            NoExceptions();
        }
    }
}
