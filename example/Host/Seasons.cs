// The base game's seasons s1 and s2 as the installed game holds them: under LevelSelector.BundleRoot/<season>/ an `info`
// bundle (SeasonBundleInfo: the levels' names, icons and authors, the season's index and name, "" as the add-on name of
// the base game) and a `levels` bundle (SeaonBundleLevels: the level files in the same order), each a file on disk and
// its assets. The levels are made here in the plainest playable form: a forest whose exit faces a city's station three
// cells of rails away, the city beside the station wanting one load of logs, one train and the funds of a new level;
// its challenges (no crashed train, no bridge) are met by a plain run.
using System.IO;
using Client;
using Hull.Types;
using Menu;
using Shared.Model;
using UnityEngine;
using static Host.Placeholders;

namespace Host
{
    public static class Seasons
    {
        const int Levels = 2;

        // Made from the prefab registry (loaded before).
        public static void Install()
        {
            GameObject icon = Prefab<Transform>("LevelIcon").gameObject;
            for (int season = 0; season < 2; season++)
            {
                string dir = Path.Combine(LevelSelector.BundleRoot, "s" + (season + 1));
                var items = new SeasonBundleItem[Levels];
                var levels = new TextAsset[Levels];
                for (int i = 0; i < Levels; i++)
                {
                    // The game's own names for its levels, in order (Level1, Level2, ...).
                    string name = "Level" + (season * Levels + i + 1);
                    items[i] = new SeasonBundleItem { LevelName = name, IconPrefab = icon, Author = "" };
                    levels[i] = UnityHost.TextAsset(name, Level(name));
                }
                int index = season;
                Bundle(dir, Prefab<SeasonBundleInfo>("info", b => b.Set("_levels", items).Set("_index", index)
                    .Set("_name", "Season" + (index + 1)).Set("_dlcName", "")));
                Bundle(dir, Prefab<SeaonBundleLevels>("levels", b => b.Set("_levels", levels)));
            }
        }

        static void Bundle(string dir, Component asset)
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, asset.name);
            File.WriteAllText(path, "");
            UnityHost.RegisterBundle(path, asset.gameObject);
        }

        static byte[] Level(string name)
        {
            TVModel model = ModelSerializer.Create(name);
            LevelObjectsModel objects = model.LevelObjectsModel;
            // An object with its footprint's corner at the cell, as the editor places it.
            string Place(string prefab, int x, int y, float rotation)
            {
                World.LevelObject o = PrefabsHolder.Prefabs.LevelObjects[prefab];
                string id = Server.TVController.UniqueId;
                objects.Objects[id] = new LevelObjectModel(id, prefab, new Vector2I(x, y), Vector3.zero, rotation, 1, 0, null, null, o.Parameters);
                if (o.GetComponent<World.ProductionObject>() is World.ProductionObject p) objects.Productions[id] = new ProductionModel(p.Parameters);
                return id;
            }
            model.BeginUpdate();
            // Inside the level camera's view (its buildable cells).
            Place("Forest", 30, 40, 180);
            Place("CityStation", 31, 34, 0);
            var city = new CityModel();
            city.Quests.Add(new CityQuest { ResourceType = ResourceType.Logs, Count = 1 });
            objects.Cities[Place("City", 33, 34, 180)] = city;
            // Challenges that a plain run delivering the logs meets, so the level can give five stars.
            model.GeneralModel.ChallengeA.Type.V = ChallengeType.DoNotCrashTrains;
            model.GeneralModel.ChallengeB.Type.V = ChallengeType.DoNotBuildBridges;
            model.EndUpdate();
            var stream = new MemoryStream();
            ModelSerializer.Serialize(stream, model);
            return stream.ToArray();
        }
    }
}
