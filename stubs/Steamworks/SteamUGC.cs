// Stand-in for Steamworks.NET's SteamUGC (the Steam Workshop), over a local store: the folder
// workshop/ of the Steam data folder (see SteamStandIn.cs) holds index.json and, per item,
// <id>/content (a copy of the content folder submitted last) and <id>/preview.* (its preview).
// Items are made by CreateItem and filled by StartItemUpdate..SubmitItemUpdate; the local user's
// subscriptions, votes and play time are kept on the items. A subscribed item with content is
// installed at once, in its content folder. Results come through SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Steamworks
{
    internal class WorkshopItem
    {
        public ulong Id, Owner;
        public string OwnerName;
        public string Title = "", Description = "", Preview;
        public List<string> Tags = new List<string>();
        public bool Public, HasContent, Subscribed;
        public uint TimeCreated, TimeUpdated;
        public List<ulong> Children = new List<ulong>();
        /// <summary>The local user's vote: 1 up, -1 down, 0 none.</summary>
        public int Vote;
        public double PlaytimeSeconds;
        public int PlaytimeSessions;
    }

    internal class WorkshopIndex
    {
        public ulong LastId;
        public List<WorkshopItem> Items = new List<WorkshopItem>();
    }

    public static class SteamUGC
    {
        private const int PageSize = 50;
        private const int ShortDescription = 255;

        private class Update
        {
            public ulong Id;
            public string Title, Description, Content, Preview;
            public bool? Public;
            public List<string> Tags;
        }

        private class Query
        {
            public ulong[] Ids;
            public uint Page;
            public bool Children, LongDescription;
            public SteamUGCDetails_t[] Details = new SteamUGCDetails_t[0];
            public string[] Previews;
            public ulong[][] ChildIds;
        }

        private static readonly Dictionary<ulong, Query> Queries = new Dictionary<ulong, Query>();
        private static readonly Dictionary<ulong, Update> Updates = new Dictionary<ulong, Update>();
        private static readonly Dictionary<ulong, DateTime> Playing = new Dictionary<ulong, DateTime>();

        private static WorkshopItem Find(ulong id) { return Local.Workshop.Items.FirstOrDefault(i => i.Id == id); }
        private static WorkshopItem Find(PublishedFileId_t id) { return Find(id.m_PublishedFileId); }
        private static uint Now() { return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        private static string ItemFolder(ulong id) { return Local.Folder(Path.Combine("workshop", id.ToString())); }
        private static string ContentFolder(ulong id) { return Path.Combine(ItemFolder(id), "content"); }
        private static EResult Found(WorkshopItem item) { return item != null ? EResult.k_EResultOK : EResult.k_EResultFileNotFound; }

        // ---- queries

        public static UGCQueryHandle_t CreateQueryAllUGCRequest(EUGCQuery eQueryType, EUGCMatchingUGCType eMatchingType,
            AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage)
        {
            var h = Local.NextHandle();
            Queries[h] = new Query { Page = Math.Max(1, unPage) };
            return new UGCQueryHandle_t(h);
        }

        public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
        {
            var h = Local.NextHandle();
            Queries[h] = new Query { Ids = pvecPublishedFileID.Take((int)unNumPublishedFileIDs).Select(i => i.m_PublishedFileId).ToArray() };
            return new UGCQueryHandle_t(h);
        }

        public static bool SetReturnLongDescription(UGCQueryHandle_t handle, bool bReturnLongDescription)
        {
            if (!Queries.TryGetValue(handle.m_UGCQueryHandle, out var q)) return false;
            q.LongDescription = bReturnLongDescription;
            return true;
        }

        public static bool SetReturnChildren(UGCQueryHandle_t handle, bool bReturnChildren)
        {
            if (!Queries.TryGetValue(handle.m_UGCQueryHandle, out var q)) return false;
            q.Children = bReturnChildren;
            return true;
        }

        /// <summary>
        /// A listing gives the public items that have content, newest first, 50 a page; a details
        /// request gives one entry per id asked (FileNotFound in the entry for an unknown id).
        /// </summary>
        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
        {
            if (!Queries.TryGetValue(handle.m_UGCQueryHandle, out var q))
                return Dispatcher.Complete(new SteamUGCQueryCompleted_t { m_handle = handle, m_eResult = EResult.k_EResultInvalidParam });
            uint total;
            WorkshopItem[] items;
            if (q.Ids != null)
            {
                items = q.Ids.Select(Find).ToArray();
                total = (uint)items.Length;
            }
            else
            {
                var all = Local.Workshop.Items.Where(i => i.Public && i.HasContent)
                    .OrderByDescending(i => i.TimeCreated).ThenByDescending(i => i.Id).ToList();
                total = (uint)all.Count;
                items = all.Skip((int)(q.Page - 1) * PageSize).Take(PageSize).ToArray();
            }
            var ids = q.Ids ?? items.Select(i => i.Id).ToArray();
            q.Details = items.Select((item, n) => item == null
                ? new SteamUGCDetails_t { m_nPublishedFileId = new PublishedFileId_t(ids[n]), m_eResult = EResult.k_EResultFileNotFound }
                : new SteamUGCDetails_t
                {
                    m_nPublishedFileId = new PublishedFileId_t(item.Id),
                    m_eResult = EResult.k_EResultOK,
                    m_rgchTitle = item.Title,
                    m_rgchDescription = q.LongDescription || item.Description.Length <= ShortDescription
                        ? item.Description : item.Description.Substring(0, ShortDescription),
                    m_ulSteamIDOwner = item.Owner,
                    m_rtimeUpdated = item.TimeUpdated,
                    m_rgchTags = string.Join(",", item.Tags),
                    m_flScore = item.Vote > 0 ? 1f : 0f,
                    m_unNumChildren = (uint)item.Children.Count,
                }).ToArray();
            q.Previews = items.Select(i => i?.Preview == null ? "" : new Uri(Path.Combine(ItemFolder(i.Id), i.Preview)).AbsoluteUri).ToArray();
            q.ChildIds = items.Select(i => i?.Children.ToArray() ?? new ulong[0]).ToArray();
            return Dispatcher.Complete(new SteamUGCQueryCompleted_t
            {
                m_handle = handle,
                m_eResult = EResult.k_EResultOK,
                m_unNumResultsReturned = (uint)items.Length,
                m_unTotalMatchingResults = total,
            });
        }

        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            pDetails = default(SteamUGCDetails_t);
            if (!Queries.TryGetValue(handle.m_UGCQueryHandle, out var q) || index >= q.Details.Length) return false;
            pDetails = q.Details[index];
            return true;
        }

        public static bool GetQueryUGCPreviewURL(UGCQueryHandle_t handle, uint index, out string pchURL, uint cchURLSize)
        {
            pchURL = "";
            if (!Queries.TryGetValue(handle.m_UGCQueryHandle, out var q) || index >= q.Details.Length) return false;
            pchURL = q.Previews[index];
            return true;
        }

        public static bool GetQueryUGCChildren(UGCQueryHandle_t handle, uint index, PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            if (!Queries.TryGetValue(handle.m_UGCQueryHandle, out var q) || !q.Children || index >= q.Details.Length) return false;
            var children = q.ChildIds[index];
            for (var i = 0; i < children.Length && i < cMaxEntries && i < pvecPublishedFileID.Length; i++)
                pvecPublishedFileID[i] = new PublishedFileId_t(children[i]);
            return true;
        }

        public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle)
        {
            return Queries.Remove(handle.m_UGCQueryHandle);
        }

        // ---- publishing

        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            var index = Local.Workshop;
            var item = new WorkshopItem
            {
                Id = ++index.LastId,
                Owner = Local.User.SteamId,
                OwnerName = Local.User.PersonaName,
                TimeCreated = Now(),
                TimeUpdated = Now(),
            };
            index.Items.Add(item);
            Local.SaveWorkshop();
            return Dispatcher.Complete(new CreateItemResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = new PublishedFileId_t(item.Id) });
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            var h = Local.NextHandle();
            Updates[h] = new Update { Id = nPublishedFileID.m_PublishedFileId };
            return new UGCUpdateHandle_t(h);
        }

        private static bool Change(UGCUpdateHandle_t handle, Action<Update> change)
        {
            if (!Updates.TryGetValue(handle.m_UGCUpdateHandle, out var u)) return false;
            change(u);
            return true;
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle) { return Change(handle, u => u.Title = pchTitle); }
        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription) { return Change(handle, u => u.Description = pchDescription); }
        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder) { return Change(handle, u => u.Content = pszContentFolder); }
        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile) { return Change(handle, u => u.Preview = pszPreviewFile); }
        public static bool SetItemTags(UGCUpdateHandle_t handle, IList<string> pTags) { return Change(handle, u => u.Tags = pTags.ToList()); }

        public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility)
        {
            return Change(handle, u => u.Public = eVisibility == ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
        }

        /// <summary>
        /// Applies the update to an existing item; an unknown item, a missing content folder or a
        /// missing preview file gives FileNotFound and changes nothing.
        /// </summary>
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            var result = new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultInvalidParam };
            if (!Updates.Remove(handle.m_UGCUpdateHandle, out var u)) return Dispatcher.Complete(result);
            result.m_nPublishedFileId = new PublishedFileId_t(u.Id);
            var item = Find(u.Id);
            result.m_eResult = item == null || (u.Content != null && !Directory.Exists(u.Content)) ||
                               (u.Preview != null && !File.Exists(u.Preview))
                ? EResult.k_EResultFileNotFound : EResult.k_EResultOK;
            if (result.m_eResult != EResult.k_EResultOK) return Dispatcher.Complete(result);

            item.Title = u.Title ?? item.Title;
            item.Description = u.Description ?? item.Description;
            item.Tags = u.Tags ?? item.Tags;
            item.Public = u.Public ?? item.Public;
            if (u.Content != null)
            {
                var target = ContentFolder(item.Id);
                if (Directory.Exists(target)) Directory.Delete(target, true);
                CopyFolder(u.Content, target);
                item.HasContent = true;
            }
            if (u.Preview != null)
            {
                if (item.Preview != null) File.Delete(Path.Combine(ItemFolder(item.Id), item.Preview));
                item.Preview = "preview" + Path.GetExtension(u.Preview);
                File.Copy(u.Preview, Path.Combine(ItemFolder(item.Id), item.Preview), true);
            }
            item.TimeUpdated = Now();
            Local.SaveWorkshop();
            return Dispatcher.Complete(result);
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
            foreach (var d in Directory.GetDirectories(from)) CopyFolder(d, Path.Combine(to, Path.GetFileName(d)));
        }

        public static SteamAPICall_t AddDependency(PublishedFileId_t nParentPublishedFileID, PublishedFileId_t nChildPublishedFileID)
        {
            var parent = Find(nParentPublishedFileID);
            if (parent != null && !parent.Children.Contains(nChildPublishedFileID.m_PublishedFileId))
            {
                parent.Children.Add(nChildPublishedFileID.m_PublishedFileId);
                Local.SaveWorkshop();
            }
            return Dispatcher.Complete(new AddAppDependencyResult_t { m_eResult = Found(parent) });
        }

        public static SteamAPICall_t RemoveDependency(PublishedFileId_t nParentPublishedFileID, PublishedFileId_t nChildPublishedFileID)
        {
            var parent = Find(nParentPublishedFileID);
            if (parent != null && parent.Children.Remove(nChildPublishedFileID.m_PublishedFileId)) Local.SaveWorkshop();
            return Dispatcher.Complete(new RemoveAppDependencyResult_t { m_eResult = Found(parent) });
        }

        // ---- the local user's items

        public static SteamAPICall_t SubscribeItem(PublishedFileId_t nPublishedFileID)
        {
            var item = Find(nPublishedFileID);
            if (item != null)
            {
                item.Subscribed = true;
                Local.SaveWorkshop();
            }
            return Dispatcher.Complete(new RemoteStorageSubscribePublishedFileResult_t { m_eResult = Found(item), m_nPublishedFileId = nPublishedFileID });
        }

        public static SteamAPICall_t UnsubscribeItem(PublishedFileId_t nPublishedFileID)
        {
            var item = Find(nPublishedFileID);
            if (item != null)
            {
                item.Subscribed = false;
                Local.SaveWorkshop();
            }
            return Dispatcher.Complete(new RemoteStorageUnsubscribePublishedFileResult_t { m_eResult = Found(item) });
        }

        public static uint GetNumSubscribedItems()
        {
            return (uint)Local.Workshop.Items.Count(i => i.Subscribed);
        }

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            var ids = Local.Workshop.Items.Where(i => i.Subscribed).Take((int)Math.Min(cMaxEntries, pvecPublishedFileID.Length)).ToArray();
            for (var i = 0; i < ids.Length; i++) pvecPublishedFileID[i] = new PublishedFileId_t(ids[i].Id);
            return (uint)ids.Length;
        }

        public static uint GetItemState(PublishedFileId_t nPublishedFileID)
        {
            var item = Find(nPublishedFileID);
            if (item == null || !item.Subscribed) return 0;
            return (uint)(EItemState.k_EItemStateSubscribed | (item.HasContent ? EItemState.k_EItemStateInstalled : 0));
        }

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder,
            uint cchFolderSize, out uint punTimeStamp)
        {
            punSizeOnDisk = 0;
            pchFolder = "";
            punTimeStamp = 0;
            var item = Find(nPublishedFileID);
            if ((GetItemState(nPublishedFileID) & (uint)EItemState.k_EItemStateInstalled) == 0) return false;
            pchFolder = ContentFolder(item.Id);
            punSizeOnDisk = (ulong)new DirectoryInfo(pchFolder).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
            punTimeStamp = item.TimeUpdated;
            return true;
        }

        public static SteamAPICall_t GetUserItemVote(PublishedFileId_t nPublishedFileID)
        {
            var item = Find(nPublishedFileID);
            return Dispatcher.Complete(new GetUserItemVoteResult_t
            {
                m_eResult = Found(item),
                m_bVotedUp = item != null && item.Vote > 0,
                m_bVotedDown = item != null && item.Vote < 0,
            });
        }

        public static SteamAPICall_t SetUserItemVote(PublishedFileId_t nPublishedFileID, bool bVoteUp)
        {
            var item = Find(nPublishedFileID);
            if (item != null)
            {
                item.Vote = bVoteUp ? 1 : -1;
                Local.SaveWorkshop();
            }
            return Dispatcher.Complete(new SetUserItemVoteResult_t { m_eResult = Found(item), m_bVoteUp = bVoteUp });
        }

        public static SteamAPICall_t StartPlaytimeTracking(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
        {
            foreach (var id in pvecPublishedFileID.Take((int)unNumPublishedFileIDs)) Playing[id.m_PublishedFileId] = DateTime.UtcNow;
            return Dispatcher.Complete(new StartPlaytimeTrackingResult_t { m_eResult = EResult.k_EResultOK });
        }

        /// <summary>Adds the time since StartPlaytimeTracking to each item's play time and counts a session.</summary>
        public static SteamAPICall_t StopPlaytimeTracking(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs)
        {
            foreach (var id in pvecPublishedFileID.Take((int)unNumPublishedFileIDs))
            {
                var item = Find(id);
                if (!Playing.Remove(id.m_PublishedFileId, out var start) || item == null) continue;
                item.PlaytimeSeconds += (DateTime.UtcNow - start).TotalSeconds;
                item.PlaytimeSessions++;
                Local.SaveWorkshop();
            }
            return Dispatcher.Complete(new StopPlaytimeTrackingResult_t { m_eResult = EResult.k_EResultOK });
        }
    }
}
