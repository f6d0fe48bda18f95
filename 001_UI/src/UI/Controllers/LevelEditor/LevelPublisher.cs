/*
 * Publishes the open level to the workshop as a chain of callbacks. Publish first claims the level
 * for the current user if needed, then either creates a new item or loads the existing one.
 * UpdateItem saves the model to a temporary folder and submits it with recomputed tags. A
 * successful submission goes on to match the item's children to the workshop objects the level
 * uses. Outcomes are reported through PublishResult, and a submission reporting the item as not
 * found restarts the chain as a republish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;

using Client;
using Shared.Model;

namespace UI.Controllers.LevelEditor
{
    public static class LevelPublisher
    {
        /// <summary>
        /// Raised with the published id and a null error on success, or with 0 and an error message
        /// on failure.
        /// </summary>
        public static event Action<UInt64, string /*error*/> PublishResult;

        /// <summary>
        /// Records whether the current run was started as a republish.
        /// </summary>
        private static bool _republish;

        public static void Publish(bool republish = false)
        {
            _republish = republish;

            Game.Model.BeginUpdate();

            UInt64 currentUserId = Pellaren.Vendors.Workshop.CurrentUserId;
            UInt64 authorSteamId = Game.Model.GeneralModel.AuthorSteamId.V;
            // A republish, or a level not authored by the current user, is claimed by the current
            // user and given a fresh item.
            if (_republish || authorSteamId != currentUserId)
            {
                Game.Model.GeneralModel.AuthorSteamId.V = currentUserId;
                Game.Model.GeneralModel.PublishedFileId.V = 0;
            }

            Game.Model.EndUpdate();

            // Id 0 means there is no workshop item yet, so one is created. Otherwise the existing
            // item is loaded so its tags can be kept; if that load yields no object, UpdateItem
            // starts from an empty tag list.
            if (Game.Model.GeneralModel.PublishedFileId.V == 0)
                Pellaren.Vendors.Workshop.CreateItem(OnCreateItem);
            else
            {
                UInt64 id = Game.Model.GeneralModel.PublishedFileId.V;
                Pellaren.Vendors.Workshop.LoadObject(id, delegate (Pellaren.Workshop.IWorkshopObject workshopObject, string error) { UpdateItem(id, workshopObject); });
            }
        }

        private static void OnCreateItem(UInt64 id, string error)
        {
            // A zero id signals that creation failed.
            if (id == 0)
            {
                Debug.Log(error);
                Fail(error);
                return;
            }
            // The new id is stored in the model before uploading, so later publishes update this
            // item.
            Game.Model.BeginUpdate();
            Game.Model.GeneralModel.PublishedFileId.V = id;
            Game.Model.EndUpdate();

            UpdateItem(id, null);
        }

        private static void UpdateItem(UInt64 id, Pellaren.Workshop.IWorkshopObject obj)
        {
            // Content is staged in a folder named after the level under the temporary cache path.
            string contentFolder = Path.Combine(Application.temporaryCachePath, Game.Model.GeneralModel.LevelName.V);
            string fileName = Path.Combine(contentFolder, "tv2level.bytes");
            try
            {
                Directory.CreateDirectory(contentFolder);
                Client.ModelSerializer.Save(Game.Model, fileName);
            }
            catch (Exception ex)
            {
                Fail("Failed to save file (fileName=" + fileName + "): " + ex.Message);
                return;
            }

            string description = Game.Model.GeneralModel.Description.V;
            if (description == null) description = "";
            IEnumerable<string> existingTags = obj == null ? null : obj.Tags;
            // The tags managed here are removed from the item's existing tags and then derived
            // again, so other tags survive and these never appear twice.
            var tags = new List<string>(existingTags == null ? new string[0] : existingTags);
            tags.Remove("small");
            tags.Remove("large");
            tags.Remove("medium");
            tags.Remove("passenger flow");
            tags.Remove("level");
            // The size tag comes from terrain width: below 70 is small, above 80 is large, and 70
            // through 80 is medium, so a width of 75 gets medium.
            if (Game.Model.TerrainModel.Width.V < 70) tags.Add("small");
            else if (Game.Model.TerrainModel.Width.V > 80) tags.Add("large");
            else tags.Add("medium");
            // Tagged passenger flow when any production's prefab has ColorStation special
            // mechanics.
            if (Game.Model.LevelObjectsModel.Productions.Any(p => Game.Controller.Configuration.ProductionObjectParameters[Game.Model.LevelObjectsModel.Objects[p.Key].PrefabId.V].SpecialMechanics == ProductionObjectSpecialMechanics.ColorStation))
                tags.Add("passenger flow");
            tags.Add("level");
            Pellaren.Vendors.Workshop.UpdateItem(id, contentFolder, new string[] { "tv2level.bytes" }, Game.Model.GeneralModel.Title.V, description, tags, OnSubmitItem);
        }

        private static void OnSubmitItem(UInt64 id, string error, bool notfound)
        {
            // Not found means the item is gone, so Publish(true) claims the level and creates a
            // fresh item.
            if (notfound)
            {
                Publish(true);
                return;
            }
            if (id == 0)
            {
                Debug.Log(error);
                Fail(error);
                return;
            }
            ResolveDependencies(id);
        }

        private static void ResolveDependencies(UInt64 publishedFileId)
        {
            Pellaren.Vendors.Workshop.LoadObject(publishedFileId, ObjectLoaded);
        }
        
        private static void ObjectLoaded(Pellaren.Workshop.IWorkshopObject workshopObject, string error)
        {
            if (workshopObject == null)
            {
                Fail(error);
                return;
            }
            
            workshopObject.GetChildren(delegate (UInt64[] children)
            {
                if (children == null)
                {
                    Fail("Cannot load children of the level");
                    return;
                }

                // After the passes below, add holds ids the level references that are not yet
                // children, and remove holds children no longer referenced. For example, children
                // {1,2} and referenced {2,3} give add {3} and remove {1}.
                List<UInt64> remove = new List<UInt64>(children);

                HashSet<UInt64> add = new HashSet<UInt64>();
                foreach (var ob in Game.Model.LevelObjectsModel.Objects)
                {
                    // Prefab ids beginning with "ws" name workshop items, and the segment after
                    // the first dash is parsed as the item id, so "ws-123" yields 123.
                    string[] pid = ob.Value.PrefabId.V.Split('-');
                    if (pid[0] == "ws")
                    {
                        add.Add(UInt64.Parse(pid[1]));
                    }
                }

                foreach (UInt64 itemId in add)
                    remove.Remove(itemId);
                foreach (UInt64 childrenItemId in children)
                    add.Remove(childrenItemId);

                // counter holds the number of pending add and remove calls. Success fires at once
                // when nothing changes, otherwise when the last callback returns, whatever its
                // err.
                int counter = add.Count + remove.Count;
                if (counter == 0)
                    Success(workshopObject.Id);
                foreach (UInt64 itemId in add)
                {
                    workshopObject.AddChild(itemId, delegate(string err)
                    {
                        if (--counter == 0)
                            Success(workshopObject.Id);
                    });
                }
                foreach (UInt64 childrenItemId in remove)
                {
                    workshopObject.RemoveChild(childrenItemId, delegate(string err)
                    {
                        if (--counter == 0)
                            Success(workshopObject.Id);
                    });
                }
            });
        }

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        private static void Fail(string reason)
        {
            if (PublishResult != null)
                PublishResult(0, reason);
        }

        private static void Success(UInt64 id)
        {
            if (PublishResult != null)
                PublishResult(id, null);
        }
    }
}
