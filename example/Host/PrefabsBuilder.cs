// The prefab registry the Prefabs scene holds (Prefabs.GamePrefabs): placeholder prefabs, without art, that carry the
// parameters a level needs: productions (one for each special mechanic, a timed generator and a factory that needs its
// power), a station, colour stations, gates, a city and its upgrade, decorations, animals and equipment, water, objects
// that the special mechanics trigger, two bridges and a tunnel, the crater and the construction scaffold, engines in the
// garage slots (era * 10 + variant, 6 eras of 9), the special trains and wagons.
using System;
using System.Collections.Generic;
using Prefabs;
using Shared.Model;
using UnityEngine;
using UnityEngine.UI;
using World;
using static Host.Placeholders;

namespace Host
{
    public static class PrefabsBuilder
    {
        public static GamePrefabs Build()
        {
            var groups = new Dictionary<string, List<LevelObject>>();
            LevelObject Obj(string id, string group, int size, Action<LevelObjectParameters> setup = null, Action<GameObject> add = null) =>
                Prefab<LevelObject>(id, o =>
                {
                    var parameters = new LevelObjectParameters { Width = size, Height = size };
                    setup?.Invoke(parameters);
                    o.Set("_id", id).Set("_group", group).Set("_parameters", parameters);
                    add?.Invoke(o.gameObject);
                    if (!groups.ContainsKey(group)) groups[group] = new List<LevelObject>();
                    groups[group].Add(o);
                }, false);
            ProductionObjectParameters Production(string id, string group, ResourceType produces, params ResourceType[] requires)
            {
                var parameters = new ProductionObjectParameters { ExitLength = 1, ProducingResource = produces, RequiredResources = requires };
                // Two animation clips: producing and idle.
                Obj(id, group, 2, null, go => Fill(go.AddComponent<ProductionObject>().Set("_parameters", parameters).Slots(2, "_clips"), go));
                return parameters;
            }
            LevelObject City(string id, GameObject upgrade) => Obj(id, "Cities", 2, null, go =>
                go.AddComponent<CityObject>().Set("_parameters", new CityObjectParameters { UpgradeCost = 5000 }).Set("_upgrade", upgrade));

            Production("Forest", "Productions", ResourceType.Logs);
            Production("Sawmill", "Productions", ResourceType.Boards, ResourceType.Logs);
            Production("CoalMine", "Productions", ResourceType.Coal);
            Production("PowerPlant", "Productions", ResourceType.Electricity, ResourceType.Coal);
            Production("Station", "Stations", ResourceType.Workers);
            // A city's station: cargo unloaded there goes to the quests of the cities beside it.
            Production("CityStation", "Stations", ResourceType.Workers).AcceptsCityGoods = true;
            // Colour stations of three colours, and linked gates that a train drives through (open while producing).
            foreach (ResourceType colour in new[] { ResourceType.ColorA, ResourceType.ColorB, ResourceType.ColorC })
                Production("Station" + colour, "Stations", colour).SpecialMechanics = ProductionObjectSpecialMechanics.ColorStation;
            ProductionObjectParameters gates = Production("Gates", "Stations", ResourceType.Workers);
            (gates.SpecialMechanics, gates.ExitLength) = (ProductionObjectSpecialMechanics.Gates, 2);
            // A production for every other mechanic, named after it (the hyperloops share their first one's value with
            // the flag); the drivethroughs span two cells of track.
            ProductionObjectParameters Special(ProductionObjectSpecialMechanics mechanics, int exit, ResourceType produces, params ResourceType[] requires)
            {
                string id = (mechanics & ProductionObjectSpecialMechanics.HyperloopFlag) != 0
                    ? "Hyperloop" + ((int)(mechanics & ProductionObjectSpecialMechanics.HyperloopMask) + 1) : mechanics.ToString();
                ProductionObjectParameters p = Production(id, exit > 1 ? "Stations" : "Productions", produces, requires);
                (p.SpecialMechanics, p.ExitLength) = (mechanics, exit);
                return p;
            }
            foreach (ProductionObjectSpecialMechanics m in new[] { ProductionObjectSpecialMechanics.LongNonControllableTrain,
                ProductionObjectSpecialMechanics.ShortNonControllableTrain, ProductionObjectSpecialMechanics.KingsCross,
                ProductionObjectSpecialMechanics.Hogwarts, ProductionObjectSpecialMechanics.Ushuaia, ProductionObjectSpecialMechanics.Hyperloop1,
                ProductionObjectSpecialMechanics.Hyperloop2, ProductionObjectSpecialMechanics.Hyperloop3, ProductionObjectSpecialMechanics.Hyperloop4 })
                Special(m, 1, ResourceType.Workers, ResourceType.Workers);
            foreach (ProductionObjectSpecialMechanics m in new[] { ProductionObjectSpecialMechanics.Customs, ProductionObjectSpecialMechanics.ExplodingMountain,
                ProductionObjectSpecialMechanics.PaidDrivethrough, ProductionObjectSpecialMechanics.OneWayDrivethrough,
                ProductionObjectSpecialMechanics.EmbargoStation, ProductionObjectSpecialMechanics.CountedDrivethrough, ProductionObjectSpecialMechanics.FastTrack,
                ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough, ProductionObjectSpecialMechanics.CloningFacility })
                Special(m, 2, ResourceType.Goods, ResourceType.Goods);
            Special(ProductionObjectSpecialMechanics.Market, 1, ResourceType.Goods);
            Special(ProductionObjectSpecialMechanics.Warehouse, 1, ResourceType.Goods, ResourceType.Goods);
            Special(ProductionObjectSpecialMechanics.CustomRequirements, 1, ResourceType.Goods, ResourceType.Logs);
            Special(ProductionObjectSpecialMechanics.TimeFreeze, 1, ResourceType.Workers, ResourceType.Workers);
            Special(ProductionObjectSpecialMechanics.Booster, 1, ResourceType.Workers, ResourceType.Workers);
            // The decompositor's products and input are set in the editor (a candy input by default).
            Special(ProductionObjectSpecialMechanics.Decompositor, 1, ResourceType.Chocolate).AllowChangeProducingResources = true;
            // A generator that works on a timer, and a factory that needs its power.
            Production("Generator", "Productions", ResourceType.Electricity).TimeBasedProduction = true;
            Production("Factory", "Productions", ResourceType.Goods, ResourceType.Electricity);
            City("City", City("BigCity", null).gameObject);
            Obj("Tree", "Forest", 1, p => { p.Type = LevelObjectType.Tree; p.FreeRotation = true; p.PlacementTolerance = 0.5f; });
            Obj("Rock", "Rocks", 1);
            Obj("Cow", "Animals", 1, p => p.Type = LevelObjectType.Animal);
            Obj("Crane", "Industrial", 1, p => p.Type = LevelObjectType.ConstructionEquipment);
            // Water (its colour in the object's metadata), and rocks that glow while a meteorite is down.
            Obj("Lake", "Water", 2, p => p.MetaKey = MetaKey.WaterColor, go => Fill(go.AddComponent<WaterObject>(), go));
            Obj("MeteoriteRock", "Rocks", 1, null, go => Fill(go.AddComponent<MeteoriteRock>(), go));
            // Objects that the special mechanics trigger (by their special id): a rise ("height;duration" in the
            // object's arguments), a charge that destroys itself, hidden ground, and a meteorite that falls in water.
            void Activated(string id, LevelObjectActivatorType type, Action<LevelObjectParameters> setup = null, Action<GameObject> add = null) =>
                Obj(id, "Activable", 1, setup, go =>
                {
                    add?.Invoke(go);
                    Fill(go.AddComponent<LevelObjectActivator>().Set("_type", type).Set("_delta", Vector3.down).Set("_duration", 1f).Set("_activeTime", 5f), go);
                });
            Activated("Lift", LevelObjectActivatorType.Move);
            Activated("Charge", LevelObjectActivatorType.DestroyObject);
            Activated("HiddenGround", LevelObjectActivatorType.Hidden);
            Activated("Meteorite", LevelObjectActivatorType.Meteorite, p => p.MetaKey = MetaKey.WaterColor, go => Fill(go.AddComponent<WaterObject>(), go));
            // The rocket whose launch ends the last level and opens the credits.
            Obj("Rocket", "Rocks", 2, null, go => go.AddComponent<Utilities.Rocket>());
            LevelObject crater = Obj("Crater", "Rocks", 1, p => p.IsPermanent = true);
            LevelObject bridgeEnd = Obj("BridgeEnd", "Bridges", 1, p => p.IsBridge = true);
            LevelObject bridgeSection = Obj("BridgeSection", "Bridges", 1, p => p.IsBridge = true);
            LevelObject stoneEnd = Obj("StoneBridgeEnd", "Bridges", 1, p => p.IsBridge = true);
            LevelObject tunnelEnd = Obj("TunnelEnd", "Bridges", 1, p => { p.IsBridge = true; p.IsTunnel = true; });
            BridgeObject Bridge(string id, bool tunnel, int price, LevelObject end, LevelObject section) => Prefab<BridgeObject>(id, b =>
                b.Set("_id", id).Set("_isTunnel", tunnel).Set("_pricePerCell", price).Set("_entrance", end).Set("_mainSection", section).Set("_fillSection", section));

            EngineObject Engine(string id, int generation, EngineSpecialMechanics mechanics = EngineSpecialMechanics.None) =>
                Prefab<EngineObject>(id, e => e.Set("_id", id).Set("_parameters", new EngineParameters
                    { Generation = generation, Upgrade = 1, Speed = 0.5f + 0.25f * generation, Acceleration = 0.5f, Length = 1, SpecialMechanics = mechanics }));
            var engines = new EngineObject[64];
            for (int i = 0; i < 60; i++)
                if (i % 10 < 9) engines[i] = Engine($"Engine{i / 10 + 1}-{i % 10 + 1}", i / 10 + 1);
            EngineObject longTrain = engines[60] = Engine("LongTrain", 2, EngineSpecialMechanics.LongNonControllableTrain);
            EngineObject shortTrain = engines[61] = Engine("ShortTrain", 2, EngineSpecialMechanics.ShortNonControllableTrain);
            EngineObject hogwarts = engines[62] = Engine("HogwartsExpress", 2, EngineSpecialMechanics.HogwartsExpress);
            EngineObject ushuaia = engines[63] = Engine("UshuaiaEngine", 2, EngineSpecialMechanics.UshuaiaTrain);

            // Wagons without a tender engine; [0] is the default one, and a later wagon for a resource wins.
            VagonObject Vagon(string id, ResourceType carries) =>
                Prefab<VagonObject>(id, v => v.Set("_id", id).Set("_parameters", new VagonParameters { CarriedResource = carries, Length = 1 }), false);
            var workers = new[] { Vagon("WorkersVagon1", ResourceType.Workers), Vagon("WorkersVagon2", ResourceType.Workers) };
            VagonObject hogwartsVagon = Vagon("HogwartsVagon", ResourceType.Workers);
            var vagons = new List<VagonObject> { Vagon("Vagon", ResourceType.Goods), hogwartsVagon };
            vagons.AddRange(workers);
            foreach (ResourceType r in new[] { ResourceType.Logs, ResourceType.Boards, ResourceType.Coal, ResourceType.Electricity, ResourceType.Workers })
                vagons.Add(Vagon(r + "Vagon", r));

            var replicas = new Replicas()
                .Set("_terrain", Prefab<Client.Replicas.TerrainReplica>("TerrainReplica"))
                .Set("_levelObject", Prefab<Client.Replicas.LevelObjectReplica>("LevelObjectReplica"))
                .Set("_rails", Prefab<Client.Replicas.RailsReplica>("RailsReplica"))
                .Set("_train", Prefab<Client.Replicas.TrainReplica>("TrainReplica"));

            // Icons indexed by resource (or resource icon) and by challenge.
            Sprite[] Sprites(params Type[] enums)
            {
                int n = 0;
                foreach (Type e in enums) foreach (int v in Enum.GetValues(e)) n = Math.Max(n, v + 1);
                var sprites = new Sprite[n];
                for (int i = 0; i < n; i++) sprites[i] = new Sprite { name = "Icon" + i };
                return sprites;
            }
            var ui = new UIPrefabs().Set("_resourceIcons", Sprites(typeof(ResourceType), typeof(Utilities.ResourceIcon)))
                .Set("_challengeIconsLight", Sprites(typeof(ChallengeType))).Set("_challengeIconsDark", Sprites(typeof(ChallengeType)))
                // Panels with eight progress steps or colours, a city panel with three quests. Their buttons call them: a
                // production panel is its dispatch button, with its build button and the switch buttons of a decompositor's
                // products (made from their prefab); a colour station's dispatch; a city panel is a button (which selects it
                // in the editor).
                .Set("_productionVC", Prefab<UI.ViewControllers.ProductionVC>("ProductionVC", p =>
                {
                    p.gameObject.AddComponent<Button>().Wired(p, nameof(p.OnDispatchButtonClick));
                    p.Set("_buildButton", Add<Button>("BuildButton", p).Wired(p, nameof(p.OnBuidButtonClick))).Set("_decompositionButtonPrefab",
                        Prefab<UI.ViewControllers.SwitchDecompositorVC>("SwitchDecompositorVC", d => d.gameObject.AddComponent<Button>().Wired(d, nameof(d.OnClick))));
                }, true, 8))
                .Set("_colorStationVC", Prefab<UI.ViewControllers.ColorStationVC>("ColorStationVC",
                    c => c.Set("_button", Add<Button>("Button", c).Wired(c, nameof(c.OnDispatchClick))), true, 8))
                .Set("_trainVC", Prefab<UI.ViewControllers.TrainVC>("TrainVC", null, true, 8))
                .Set("_cityVC", Prefab<UI.ViewControllers.CityVC>("CityVC", c => c.gameObject.AddComponent<Button>().Wired(c, nameof(c.OnClick)), true, 3))
                .Set("_drawbridgeVC", Prefab<UI.ViewControllers.DrawbridgeVC>("DrawbridgeVC", null, true, 8));

            // The editor's gizmo: each axis has a renderer and a collider to hover.
            LevelEditor.GizmoAxis Axis<T>(Component gizmo) where T : LevelEditor.GizmoAxis
            {
                var go = new GameObject(typeof(T).Name);
                go.transform.SetParent(gizmo.transform, false);
                go.AddComponent<BoxCollider>();
                Art(go.AddComponent<MeshRenderer>());
                return go.AddComponent<T>();
            }
            var levelEditor = new LevelEditorPrefabs().Set("_gizmo", Prefab<LevelEditor.GizmoObject>("Gizmo", g => g
                .Set("_translateGizmo", Axis<LevelEditor.TranslateGizmoAxis>(g)).Set("_rotateGizmo", Axis<LevelEditor.RotateGizmoAxis>(g))
                .Set("_scaleGizmo", Axis<LevelEditor.ScaleGizmoAxis>(g)).Set("_altitudeGizmo", Axis<LevelEditor.AltitudeGizmoAxis>(g))))
                // A palette group opens on a click: its pending indicator and its list start hidden.
                .Set("_objectsGroupUI", Prefab<UI.LevelEditor.ObjectsGroupUI>("ObjectsGroupUI", g =>
                {
                    foreach (string part in new[] { "_pendingIndicator", "_content" })
                    {
                        var go = new GameObject(part.TrimStart('_'), typeof(RectTransform));
                        go.transform.SetParent(g.transform, false);
                        go.SetActive(false);
                        g.Set(part, go);
                    }
                    // Its header is the button that opens and closes it.
                    Add<Button>("Header", g).Wired(g, nameof(g.OnClick));
                }));

            var levelObjects = new List<GamePrefabs.LevelObjectGroup>();
            foreach (var g in groups) levelObjects.Add(new GamePrefabs.LevelObjectGroup { Name = g.Key, LevelObjects = g.Value });
            var prefabs = new GamePrefabs()
                .Set("_levelObjects", levelObjects.ToArray())
                .Set("_engineObjects", engines)
                .Set("_vagonObjects", vagons.ToArray())
                .Set("_bridgeObjects", new[] { Bridge("Bridge", false, 100, bridgeEnd, bridgeSection),
                    Bridge("StoneBridge", false, 200, stoneEnd, stoneEnd), Bridge("Tunnel", true, 150, tunnelEnd, tunnelEnd) })
                .Set("_crater", crater)
                // The scaffold that plays the building of a production: an animation with one (blank) clip.
                .Set("_construction", Prefab<Animation>("Construction", a => a.clip = new AnimationClip { name = "Construct" }).gameObject)
                .Set("_replicas", replicas)
                .Set("_ui", ui)
                .Set("_levelEditor", levelEditor)
                .Set("_longNonControllableTrain", longTrain)
                .Set("_shortNonControllableTrain", shortTrain)
                .Set("_hogwartsExpress", hogwarts)
                .Set("_ushuaiaEngine", ushuaia)
                .Set("_hogwartsVagon", hogwartsVagon)
                .Set("_workersVagonsPrefabs", workers);
            // Everything else (terrain chunk, rails pieces, UI, sounds, editor items) is a blank placeholder.
            Fill(prefabs, null);
            return prefabs;
        }
    }
}
