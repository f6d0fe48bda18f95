/*
 * Registers workshop items tagged levelobject as level object prefabs and adds their parameters to
 * the game configuration. It then reports through FetchResult, where null means success. Nothing
 * is done or reported when the workshop is unavailable.
 */
using System;
using Client;
using Prefabs;
using Shared.Model;
using System.Linq;
using UI.Controllers.LevelEditor;
using UnityEngine;
using UnityEngine.Networking;
using Pellaren;
using Pellaren.Workshop;
using World;

namespace UI.Controllers.LevelEditor
{
	public static class WorkshopObjectsFetcher
    {
        public static event Action<string> FetchResult;

        public static void Fetch()
        {
            if (!Vendors.Workshop.Available)
                return;
            
            var workshopObjects = Vendors.Workshop.WorkshopObjects.Where(o => o.Tags.Contains("levelobject"));

            GamePrefabs.ClearWorkshopLevelObjects();

            foreach (var workshopLevelObject in workshopObjects)
            {
                // Items whose "ws-" prefixed id is already registered are skipped, so the
                // configuration entry is written only for newly added prefabs.
                if (!GamePrefabs.HasWorkshopLevelObject("ws-" + workshopLevelObject.Id))
                {
                    var prefab = AddWorkshopObject(
                        workshopLevelObject.Id,
                        workshopLevelObject.Title,
                        workshopLevelObject.Author);

                    Game.Controller.Configuration.LevelObjectParameters[prefab.PrefabId] = prefab.Parameters;
                }
            }

            Success();
        }

        public static WorkshopLevelObject AddWorkshopObject(ulong publishedFieldId, string title = "", IWorkshopAuthor authorId = null)
        {
            GameObject gameObject = new GameObject(title);
            gameObject.AddComponent<LevelObjectController>();
            var levelObject = gameObject.AddComponent<WorkshopLevelObject>();
            levelObject.PublishedFieldId = publishedFieldId;
            levelObject.AuthorId = authorId;
            // A failed Load is swallowed, so the object is still deactivated, registered and
            // returned even if its data did not load.
            try
            {
                levelObject.Load();
            }
            catch
            {
            }
            // Deactivated before registration, so the created GameObject is inactive in the scene.
            gameObject.SetActive(false);
            GamePrefabs.AddWorkshopLevelObject(levelObject);

            return levelObject;
        }

        private static void Fail(string reason)
        {
            FetchResult?.Invoke(reason);
        }

        private static void Success()
        {
            FetchResult?.Invoke(null);
        }
    }
}
