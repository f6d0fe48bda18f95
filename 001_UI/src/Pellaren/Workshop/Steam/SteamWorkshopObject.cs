/*
 * Wraps one Steam Workshop item. Its metadata is copied from a SteamWorkshopObjectInfo into
 * read-only properties when the object is built, while install state, install folder and
 * subscription are asked of SteamUGC each time they are read. Each asynchronous operation starts a
 * Steam API call and binds it to a CallResult, whose handler later reports through a stored
 * callback. A ResultCallback gets null on success and an error message otherwise. Subscription
 * state sits in one static list shared by every instance: IsSubscribed fills it lazily, and
 * ResetSubscribed and each finished subscribe or unsubscribe without an I/O failure clear it.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Pellaren.Workshop.Steam
{
    public class SteamWorkshopObject : IWorkshopObject
    {
        /// <summary>
        /// Shared by all instances. Null means not yet read, so the next IsSubscribed call rebuilds
        /// it with one Steam query that covers every subscribed item.
        /// </summary>
        private static IEnumerable<ulong> _subscribedLevels;
        private readonly SteamWorkshopObjectInfo _info;
        /// <summary>
        /// Created lazily by Subscribe, then disposed and nulled by its handler, so the next
        /// Subscribe after a completed one makes a fresh CallResult.
        /// </summary>
        private CallResult<RemoteStorageSubscribePublishedFileResult_t> _remoteStorageSubscribePublishedFileResult;
        private ResultCallback _subscribeCallback;
        private CallResult<RemoteStorageUnsubscribePublishedFileResult_t> _remoteStorageUnsubscribePublishedFileResult;
        private ResultCallback _unsubscribeCallback;
        /// <summary>
        /// Replaced on every GetChildren call, as is _getChildrenCallback, which the completion
        /// handler always reads from the field.
        /// </summary>
        private CallResult<SteamUGCQueryCompleted_t> _steamUGCQueryCompleted;
        private Action<ulong[]> _getChildrenCallback;

        public ulong Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public IWorkshopAuthor Author { get; private set; }
        public float Rating { get; private set; }
        public IWorkshopUserScore UserScore { get; private set; }
        public IEnumerable<string> Tags { get; private set; }
        public uint TimeUpdated { get; private set; }
        public IWorkshopPreview Preview { get; private set; }
        public IWorkshopVote UserVote { get; private set; }

        /// <summary>
        /// Packs the loose values into a SteamWorkshopObjectInfo and delegates, so both
        /// constructors derive the properties the same way.
        /// </summary>
        public SteamWorkshopObject(ulong id, string title, string description, ulong author, float rating, string previewUrl, string tagStr, uint timeUpdated)
            : this(new SteamWorkshopObjectInfo {Id = id, Title = title, Description = description,
                Author = author, Rating = rating, PreviewUrl = previewUrl, TagStr = tagStr, TimeUpdated = timeUpdated
            })
        {
        }

        public SteamWorkshopObject(SteamWorkshopObjectInfo info)
        {
            _info = info;

            Id = info.Id;
            Title = info.Title;
            Description = info.Description;
            Rating = info.Rating;
            Author = new SteamWorkshopAuthor(info.Author);
            Preview = new SteamWorkshopPreview(info.Id, info.PreviewUrl);
            UserVote = new SteamWorkshopVote(info.Id);
            // Vote and score objects are keyed by the item id; SteamWorkshopUserScore reads the
            // stored result for that id in its constructor.
            UserScore = new SteamWorkshopUserScore(info.Id);
            // Tags are split on commas, trimmed and lower-cased, so "Puzzle, Hard" gives
            // ["puzzle", "hard"]. An empty TagStr yields one empty tag, and TagStr must not be
            // null.
            Tags = info.TagStr.Split(',').Select(t => t.Trim().ToLowerInvariant()).ToArray();
            TimeUpdated = info.TimeUpdated;
        }

        public SteamWorkshopObjectInfo Info { get { return _info; } }

        public void ShowObjectPage()
        {
            Vendors.Environment.ShowWebPage(string.Format("https://steamcommunity.com/sharedfiles/filedetails/?id={0}", Id), false);
        }

        /// <summary>
        /// Tests only the installed bit of the state flags, so an item that also has other state
        /// bits set still counts as installed.
        /// </summary>
        public bool Installed { get { return (SteamUGC.GetItemState(new PublishedFileId_t(Id)) & (uint)EItemState.k_EItemStateInstalled) != 0; } }

        public string DataPath
        {
            get
            {
                ulong sizeOnDisk;
                string folder;
                uint timestamp;
                SteamUGC.GetItemInstallInfo(new PublishedFileId_t(Id), out sizeOnDisk, out folder, 1024, out timestamp);
                // Returns an empty string, not null, when nothing is on disk or the folder is
                // empty or missing, so callers can test with string.IsNullOrEmpty.
                return sizeOnDisk != 0 && !string.IsNullOrEmpty(folder) && Directory.Exists(folder) ? folder : "";
            }
        }

        /// <summary>
        /// Asks Steam for this item's details with children included. OnSteamUGCQueryCompleted
        /// later calls callback with the child ids, or with null on failure.
        /// </summary>
        public void GetChildren(Action<ulong[]> callback)
        {
            _getChildrenCallback = callback;

            _steamUGCQueryCompleted = CallResult<SteamUGCQueryCompleted_t>.Create(OnSteamUGCQueryCompleted);

            // The query covers just this one id, so the handler reads result index 0.
            UGCQueryHandle_t handle = SteamUGC.CreateQueryUGCDetailsRequest(new PublishedFileId_t[] { new PublishedFileId_t(Id) }, 1);
            SteamUGC.SetReturnChildren(handle, true);
            SteamAPICall_t hSteamAPICall = SteamUGC.SendQueryUGCRequest(handle);

            _steamUGCQueryCompleted.Set(hSteamAPICall);
        }

        public void AddChild(ulong id, ResultCallback callback)
        {
            SteamAPICall_t hSteamAPICall = SteamUGC.AddDependency(new PublishedFileId_t(Id), new PublishedFileId_t(id));
            // Declared null first so the lambda can capture cr and dispose its own CallResult once
            // it has reported. Each call gets its own CallResult, so several AddChild calls can be
            // pending at once.
            CallResult<AddAppDependencyResult_t> cr = null;
            cr = CallResult<AddAppDependencyResult_t>.Create((param, failure) =>
            {
                // An I/O failure and a non-OK result are both reported as an error. With no
                // callback, the message is only logged.
                if (failure || param.m_eResult != EResult.k_EResultOK)
                {
                    string error = "Failed to add dependency: " + param.m_eResult.ToString();
                    if (callback != null)
                    {
                        callback(error);
                    }
                    else
                    {
                        Debug.Log(error);
                    }
                }
                else if (callback != null)
                {
                    callback(null);
                }
                if (cr != null)
                {
                    cr.Dispose();
                }
            });
            cr.Set(hSteamAPICall);
        }

        /// <summary>
        /// Mirrors AddChild for removing the dependency, with the same per-call CallResult and
        /// error handling.
        /// </summary>
        public void RemoveChild(ulong id, ResultCallback callback)
        {
            SteamAPICall_t hSteamAPICall = SteamUGC.RemoveDependency(new PublishedFileId_t(Id), new PublishedFileId_t(id));
            CallResult<RemoveAppDependencyResult_t> cr = null;
            cr = CallResult<RemoveAppDependencyResult_t>.Create((param, failure) =>
            {
                if (failure || param.m_eResult != EResult.k_EResultOK)
                {
                    string error = "Failed to remove dependency: " + param.m_eResult.ToString();
                    if (callback != null)
                    {
                        callback(error);
                    }
                    else
                    {
                        Debug.Log(error);
                    }
                }
                else if (callback != null)
                {
                    callback(null);
                }
                if (cr != null)
                {
                    cr.Dispose();
                }
            });
            cr.Set(hSteamAPICall);
        }

        private void OnSteamUGCQueryCompleted(SteamUGCQueryCompleted_t param, bool bIoFailure)
        {
            // A failure passes null rather than an empty array, so callers can tell a failed query
            // from an item with no children.
            if (!param.m_eResult.Equals(EResult.k_EResultOK) || bIoFailure)
            {
                _getChildrenCallback(null);
                return;
            }

            SteamUGCDetails_t res;
            SteamUGC.GetQueryUGCResult(param.m_handle, 0, out res);

            // Sized from the reported child count: 3 children give a 3-element buffer, which
            // GetQueryUGCChildren fills.
            var childs = new PublishedFileId_t[res.m_unNumChildren];
            SteamUGC.GetQueryUGCChildren(param.m_handle, 0, childs, (uint)childs.Length);

            _steamUGCQueryCompleted.Dispose();

            _getChildrenCallback(childs.Select(c => c.m_PublishedFileId).ToArray());
        }

        public void ResetSubscribed()
        {
            _subscribedLevels = null;
        }

        /// <summary>
        /// Answers from the shared cache. The first read after a reset costs one Steam query; later
        /// reads are a linear Contains.
        /// </summary>
        public bool IsSubscribed
        {
            get
            {
                if (_subscribedLevels == null)
                {
                    _subscribedLevels = GetSubscribedList();
                }

                return _subscribedLevels.Contains(Id);
            }
        }

        private static IEnumerable<ulong> GetSubscribedList()
        {
            uint itemCount = SteamUGC.GetNumSubscribedItems();
            // Sized to the reported count so GetSubscribedItems fills every slot. The ids are
            // copied into an array so later lookups do not call Steam again.
            var publishedFileIDs = new PublishedFileId_t[itemCount];

            SteamUGC.GetSubscribedItems(publishedFileIDs, itemCount);

            return publishedFileIDs.Select(i => i.m_PublishedFileId).ToArray();
        }

        /// <summary>
        /// The callback field is shared, so a second Subscribe before the first one completes
        /// replaces the callback that will be told the outcome.
        /// </summary>
        public void Subscribe(ResultCallback callback)
        {
            SteamAPICall_t hSteamAPICall = SteamUGC.SubscribeItem(new PublishedFileId_t(Id));
            // Reuses a pending CallResult if there is one; Set then rebinds it to the newest call
            // handle.
            if (_remoteStorageSubscribePublishedFileResult == null)
            {
                _remoteStorageSubscribePublishedFileResult = CallResult<RemoteStorageSubscribePublishedFileResult_t>.Create(OnRemoteStorageSubscribePublishedFileResult);
            }
            _remoteStorageSubscribePublishedFileResult.Set(hSteamAPICall);
            _subscribeCallback = callback;
        }

        /// <summary>
        /// Has its own CallResult and callback fields, separate from Subscribe's, so a subscribe
        /// and an unsubscribe can be pending together.
        /// </summary>
        public void Unsubscribe(ResultCallback callback)
        {
            SteamAPICall_t hSteamAPICall = SteamUGC.UnsubscribeItem(new PublishedFileId_t(Id));
            if (_remoteStorageUnsubscribePublishedFileResult == null)
            {
                _remoteStorageUnsubscribePublishedFileResult = CallResult<RemoteStorageUnsubscribePublishedFileResult_t>.Create(OnRemoteStorageUnsubscribePublishedFileResult);
            }
            _remoteStorageUnsubscribePublishedFileResult.Set(hSteamAPICall);
            _unsubscribeCallback = callback;
        }

        private void OnRemoteStorageUnsubscribePublishedFileResult(RemoteStorageUnsubscribePublishedFileResult_t param, bool ioFailure)
        {
            // Disposed first so the CallResult is released whatever the outcome. Nulling it makes
            // the next Unsubscribe create a new one.
            _remoteStorageUnsubscribePublishedFileResult.Dispose();
            _remoteStorageUnsubscribePublishedFileResult = null;

            // On an I/O failure the callback receives an error and the subscription cache is kept.
            if (ioFailure)
            {
                if (_unsubscribeCallback != null)
                {
                    _unsubscribeCallback("Unsubscribing on workshop item failed with an I/O failure.");
                }
                return;
            }
            // The cache is cleared once Steam has answered, even with an error result, so the next
            // IsSubscribed reads fresh state.
            _subscribedLevels = null;
            if (_unsubscribeCallback != null)
            {
                _unsubscribeCallback(param.m_eResult == EResult.k_EResultOK ? null : "Unsubscribing on workshop item failed with error: " + param.m_eResult.ToString());
            }
        }

        private void OnRemoteStorageSubscribePublishedFileResult(RemoteStorageSubscribePublishedFileResult_t param, bool ioFailure)
        {
            // Same cleanup and reporting as the unsubscribe handler: dispose and clear the field,
            // keep the cache on an I/O failure, and otherwise clear it and pass null or the error
            // text.
            _remoteStorageSubscribePublishedFileResult.Dispose();
            _remoteStorageSubscribePublishedFileResult = null;

            if (ioFailure)
            {
                if (_subscribeCallback != null)
                {
                    _subscribeCallback("Subscribing on workshop item failed with an I/O failure.");
                }
                return;
            }
            _subscribedLevels = null;
            if (_subscribeCallback != null)
            {
                _subscribeCallback(param.m_eResult == EResult.k_EResultOK ? null : "Subscribing on workshop item failed with error: " + param.m_eResult.ToString());
            }
        }
    }
}
