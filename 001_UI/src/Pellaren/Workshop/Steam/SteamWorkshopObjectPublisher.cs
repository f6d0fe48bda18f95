/*
 * Publishes content to the Steam Workshop through one static pipeline. UpdateItem stages the files
 * in a temporary folder, fills an item update and submits it. A successful submit is followed by a
 * subscription and then by Vendors.Workshop.LoadObject, whose result finally goes to the update
 * callback. When the id is 0 and autoCreate is set, a new item is created first and Republish
 * feeds its id back into UpdateItem. All state lives in static fields and three shared
 * CallResults, so a second call overwrites the callbacks and parameters of one still running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;

namespace Pellaren.Workshop.Steam
{
    public static class SteamWorkshopObjectPublisher
    {
        /// <summary>
        /// Called as (id, error, fallBackOnCreation). On failure it gets id 0 and a message; at the
        /// end of the chain it gets the loaded object's id and the loader's error.
        /// </summary>
        private static UpdateItemCallback _updateCallback;
        private static CreateItemCallback _createCallback;
        private static readonly CallResult<CreateItemResult_t> CreateItemResult;
        private static readonly CallResult<SubmitItemUpdateResult_t> SubmitItemUpdateResult;
        private static readonly CallResult<RemoteStorageSubscribePublishedFileResult_t> RemoteStorageSubscribePublishedFileResult;
        private static bool _userNeedsToAcceptWorkshopLegalAgreement;
        /// <summary>
        /// The parameters from _directory through _autoCreate hold the current UpdateItem call, so
        /// that Republish can rerun it with the id of a newly created item.
        /// </summary>
        private static string _directory;
        private static string[] _files;
        private static bool _republish;
        private static string _title;
        private static string _description;
        private static IEnumerable<string> _tags;
        private static bool _autoCreate;

        static SteamWorkshopObjectPublisher()
        {
            // The CallResults stay null when Steam is not initialized at first use, so CreateItem
            // and UpdateItem need an initialized Steam.
            if (SteamManager.Initialized)
            {
                CreateItemResult = CallResult<CreateItemResult_t>.Create(OnCreateItem);
                SubmitItemUpdateResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItem);
                RemoteStorageSubscribePublishedFileResult = CallResult<RemoteStorageSubscribePublishedFileResult_t>.Create(OnRemoteStorageSubscribePublishedFileResult);
            }
        }

        /// <summary>
        /// Creates an empty community item for this app. OnCreateItem reports the new id or an
        /// error to createdCallback.
        /// </summary>
        public static void CreateItem(CreateItemCallback createdCallback)
        {
            _createCallback = createdCallback;

            SteamAPICall_t hSteamAPICall = SteamUGC.CreateItem(SteamUtils.GetAppID(), EWorkshopFileType.k_EWorkshopFileTypeFirst);
            CreateItemResult.Set(hSteamAPICall);
        }

        /// <summary>
        /// Returns the last path component, even when the platform's Path does not split on that
        /// separator. On Unix, "levels\a.dat" comes back unchanged from Path.GetFileName, so the
        /// backslash search returns "a.dat". A bare "a.dat" is returned as it is.
        /// </summary>
        public static string GetFilename(string path)
        {
            // Get the part after the last /
            string fileName = Path.GetFileName(path);
            if (path == fileName)
            {
                // Did not manage to split by Unix paths, try with windows paths
                var lastWinIndex = path.LastIndexOf("\\");
                if (lastWinIndex >= 0)
                {
                    return path.Substring(lastWinIndex + 1);
                }

                var lastUnixIndex = path.LastIndexOf("/");
                return lastUnixIndex >= 0 ? path.Substring(lastUnixIndex + 1) : path;
            }

            // Return the part after the last /
            return fileName;
        }

        /// <summary>
        /// Stages the files from dir and submits them with the given title, description and tags as
        /// a public item. updatedCallback gets the final outcome, and autoCreate lets a missing
        /// item be created instead of failing.
        /// </summary>
        public static void UpdateItem(ulong id, string dir, string[] files, string title, string description, IEnumerable<string> tags, UpdateItemCallback updatedCallback, bool autoCreate)
        {
            _updateCallback = updatedCallback;
            _files = files;
            _directory = dir;
            // An id of 0 means no existing item: with autoCreate it is created first and then
            // updated, as LevelPublisher does.
            _republish = id == 0;
            _title = title;
            _description = description;
            _tags = tags;
            _autoCreate = autoCreate;
            if (_republish && _autoCreate)
            {
                // UpdateItem returns here and resumes from Republish once the new id is known.
                CreateItem(Republish);
                return;
            }

            var publishedFileId = new PublishedFileId_t(id);

            // Content is staged under the temporary cache in a folder named by the id. Files from
            // an earlier upload of the same id are cleared before staging.
            var workshopDirectory = Path.Combine(Application.temporaryCachePath, publishedFileId.m_PublishedFileId.ToString());
            try
            {
                if (Directory.Exists(workshopDirectory))
                {
                    Directory.Delete(workshopDirectory, true);
                }
                Directory.CreateDirectory(workshopDirectory);

                foreach (var fileName in _files)
                {
                    // Try starting from the given absolute path
                    var sourceFilePath = Path.Combine(_directory, fileName);
                    var targetFilePath = Path.Combine(workshopDirectory, fileName);

                    // Fall back to using just the filename
                    if (!File.Exists(sourceFilePath))
                    {
                        // For example, "sub/a.dat" that is not found under dir is retried as
                        // dir/a.dat and staged flat as a.dat.
                        sourceFilePath = Path.Combine(_directory, GetFilename(fileName));
                        targetFilePath = Path.Combine(workshopDirectory, GetFilename(fileName));
                    }

                    File.Copy(sourceFilePath, targetFilePath, true);
                }
            }
            catch (Exception e)
            {
                // Any copy failure stops before an update is started. The exception message is
                // appended directly after the text.
                var error = "Failed to copy files" + e.Message;
                if (_updateCallback != null)
                {
                    _updateCallback(0, error, false);
                }
                else
                {
                    Debug.Log(error);
                }
                return;
            }

            // The update handle only collects settings; nothing is sent until SubmitItemUpdate.
            UGCUpdateHandle_t hSteamAPICall = SteamUGC.StartItemUpdate(SteamUtils.GetAppID(), publishedFileId);
            SteamUGC.SetItemTitle(hSteamAPICall, title);
            SteamUGC.SetItemDescription(hSteamAPICall, _description);
            SteamUGC.SetItemVisibility(hSteamAPICall, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);
            // Steam uploads this freshly created folder, so the item holds just the copied files.
            SteamUGC.SetItemContent(hSteamAPICall, workshopDirectory);
            // The preview is read from screenshot.png in the temporary cache, so that file must be
            // written there before UpdateItem is called.
            SteamUGC.SetItemPreview(hSteamAPICall, Application.temporaryCachePath + "/screenshot.png");
            // Tags are lower-cased, matching the lower-casing SteamWorkshopObject applies when it
            // reads tags back.
            SteamUGC.SetItemTags(hSteamAPICall, _tags.Select(tag => tag.ToLowerInvariant()).ToList());

            SteamAPICall_t hSteamAPICall2 = SteamUGC.SubmitItemUpdate(hSteamAPICall, "");
            SubmitItemUpdateResult.Set(hSteamAPICall2);
        }

        private static void OnCreateItem(CreateItemResult_t result, bool ioFailure)
        {
            // An I/O failure that comes with an OK result code falls to the default branch, whose
            // text shows both values.
            if (ioFailure || result.m_eResult != EResult.k_EResultOK)
            {
                string errorText;
                switch (result.m_eResult)
                {
                    case EResult.k_EResultTimeout:
                        errorText = "The operation took longer than expected, have the user retry the create process.";
                        break;
                    case EResult.k_EResultNotLoggedOn:
                        errorText = "The user is not currently logged into Steam.";
                        break;
                    case EResult.k_EResultInsufficientPrivilege:
                        errorText = "The user creating the item is currently banned in the community.";
                        break;
                    default:
                        errorText = "Unknown error (ioFailure=" + ioFailure + ", result=" + result.m_eResult + ")";
                        break;
                }

                if (_createCallback != null)
                {
                    _createCallback(0, errorText);
                }
                else
                {
                    Debug.Log(errorText);
                }
                return;
            }

            // If the user still has to accept the Workshop legal agreement, the item page opens in
            // the overlay, and the creation still counts as a success.
            if (result.m_bUserNeedsToAcceptWorkshopLegalAgreement)
            {
                SteamFriends.ActivateGameOverlayToWebPage("steam://url/CommunityFilePage/" + result.m_nPublishedFileId.m_PublishedFileId, EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
            }
            if (_createCallback != null)
            {
                _createCallback(result.m_nPublishedFileId.m_PublishedFileId, null);
            }
        }

        private static void OnSubmitItem(SubmitItemUpdateResult_t result, bool ioFailure)
        {
            if (ioFailure || result.m_eResult != EResult.k_EResultOK)
            {
                string errorText;
                bool shouldFallBackOnCreation = false;

                switch (result.m_eResult)
                {
                    // Reached only when ioFailure is set, because an OK result without an I/O
                    // failure skips this whole block.
                    case EResult.k_EResultOK:
                        errorText = "The operation completed successfully.";
                        break;
                    case EResult.k_EResultFail:
                        errorText = "Generic failure.";
                        break;
                    case EResult.k_EResultInvalidParam:
                        errorText =
                            "Either the provided app ID is invalid or doesn't match the consumer app ID of the item or, you have not enabled ISteamUGC for the provided app ID on the Steam Workshop Configuration App Admin page. The preview file is smaller than 16 bytes.";
                        break;
                    case EResult.k_EResultAccessDenied:
                        errorText = "The user doesn't own a license for the provided app ID.";
                        break;
                    case EResult.k_EResultFileNotFound:
                        // A missing item is recreated only on a first attempt with autoCreate. If
                        // this run already comes from a new item, or autoCreate is off, the caller
                        // is told instead, with the fallback flag set.
                        if (_republish || !_autoCreate)
                        {
                            shouldFallBackOnCreation = true;
                            errorText = "Failed to get the workshop info for the item or failed to read the preview file. The provided content folder is not valid.";
                        }
                        else
                        {
                            // Item does not exist.
                            CreateItem(Republish);
                            return;
                        }
                        break;
                    case EResult.k_EResultLockingFailed:
                        errorText = "Failed to aquire UGC Lock.";
                        break;
                    case EResult.k_EResultLimitExceeded:
                        errorText = "The preview image is too large, it must be less than 1 Megabyte; or there is not enough space available on the users Steam Cloud.";
                        break;
                    default:
                        errorText = "Unknown error (ioFailure=" + ioFailure + ", result=" + result.m_eResult + ")";
                        break;
                }

                _updateCallback(0, errorText, shouldFallBackOnCreation);
                return;
            }

            if (result.m_bUserNeedsToAcceptWorkshopLegalAgreement)
            {
                SteamFriends.ActivateGameOverlayToWebPage("steam://url/CommunityFilePage/" + result.m_nPublishedFileId.m_PublishedFileId, EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
            }
            // A successful submit goes on to a subscription, which continues in
            // OnRemoteStorageSubscribePublishedFileResult.
            SteamAPICall_t hSteamAPICall = SteamUGC.SubscribeItem(result.m_nPublishedFileId);
            RemoteStorageSubscribePublishedFileResult.Set(hSteamAPICall);
        }

        /// <summary>
        /// Acts as the CreateItem callback within UpdateItem. It reruns UpdateItem with the saved
        /// parameters and autoCreate false, so a second FileNotFound reports an error instead of
        /// creating items in a loop.
        /// </summary>
        private static void Republish(ulong id, string error)
        {
            if (error != null)
            {
                // OnCreateItem passes id 0 with its errors, so those reach the update callback; an
                // error that comes with a nonzero id is only logged.
                if (id == 0)
                {
                    _updateCallback(0, error, false);
                }
                else
                {
                    Debug.Log(error);
                }
                return;
            }

            UpdateItem(id, _directory, _files, _title, _description, _tags, _updateCallback, false);
        }

        private static void OnRemoteStorageSubscribePublishedFileResult(RemoteStorageSubscribePublishedFileResult_t result, bool ioFailure)
        {
            if (ioFailure || result.m_eResult != EResult.k_EResultOK)
            {
                string errorText = "Failed to subscribe to published item: " + result.m_eResult;
                if (_updateCallback != null)
                {
                    _updateCallback(0, errorText, false);
                }
                else
                {
                    Debug.Log(errorText);
                }
                return;
            }

            // The final callback waits for the item to load. It reports the object's id, or 0 if
            // no object came back, together with the loader's error.
            Vendors.Workshop.LoadObject(result.m_nPublishedFileId.m_PublishedFileId,
                (workshopObject, error) =>
                {
                    if (_updateCallback != null)
                    {
                        _updateCallback(workshopObject == null ? 0 : workshopObject.Id, error, false);
                    }
                });
        }
    }
}
