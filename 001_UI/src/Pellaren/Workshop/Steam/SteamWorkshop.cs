/*
 * Talks to the Steam UGC API about workshop items of the running app. A reload requests
 * ready-to-use items ranked by publication date, page after page, and gathers them in a pending
 * list; that list becomes the visible one only after the last page. The progress, finish and fail
 * events report along the way. Single-item loads and playtime start and stop each go through a
 * CallResult, whose handler calls the callback stored by the latest request of that kind. The
 * visible list can also be saved to, and restored from, a UTF-8 JSON cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Steamworks;
using UnityEngine;
namespace Pellaren.Workshop.Steam
{
	public class SteamWorkshop : IWorkshop
	{
		/// <summary>
		/// A new CallResult is created for each page request and each single-item load, and kept in
		/// these fields until its result arrives.
		/// </summary>
		private CallResult<SteamUGCQueryCompleted_t> _steamUgcQueryCompleted;
		private CallResult<SteamUGCQueryCompleted_t> _steamUgcSingleQueryCompleted;
		/// <summary>
		/// These are created only if Steam was initialized at construction; otherwise they stay
		/// null.
		/// </summary>
		private readonly CallResult<StartPlaytimeTrackingResult_t> _startPlaytimeTrackingResult;
		private readonly CallResult<StopPlaytimeTrackingResult_t> _stopPlaytimeTrackingResult;
		/// <summary>
		/// There is one stored callback per kind, so a second start or stop call made before the
		/// first result arrives replaces it.
		/// </summary>
		private ResultCallback _stopPlaytimeTrackingCallback;
		private ResultCallback _startPlaytimeTrackingCallback;

		private readonly List<IWorkshopObject> _objects = new List<IWorkshopObject>();
		/// <summary>
		/// Pages collect here during a reload, so WorkshopObjects keeps the previous complete list
		/// until the final page swaps the new one in.
		/// </summary>
		private readonly List<IWorkshopObject> _pendingObjects = new List<IWorkshopObject>();

		/// <summary>
		/// This is true from ReloadObjects until the last page or a failure; _page holds the number
		/// of the page being requested.
		/// </summary>
		private bool _isPending;
		private uint _page;
		private LoadObjectCallback _loadObjectCallback;

		public SteamWorkshop()
		{
			if (SteamManager.Initialized)
			{
				_startPlaytimeTrackingResult =
					CallResult<StartPlaytimeTrackingResult_t>.Create(OnStartPlaytimeTrackingResult);
				_stopPlaytimeTrackingResult =
					CallResult<StopPlaytimeTrackingResult_t>.Create(OnStopPlaytimeTrackingResult);
			}
		}

		public void ReloadObjects()
		{
			if (!SteamManager.Initialized)
			{
				if (OnFail != null)
				{
					OnFail("Steam is not initialized");
				}

				return;
			}

			// A reload that is already running is not restarted, and this call raises no event.
			if (_isPending)
			{
				return;
			}

			_pendingObjects.Clear();
			_isPending = true;
			RequestPage(1u);
		}

		public IEnumerable<IWorkshopObject> WorkshopObjects => _objects;

		public event Finished OnFinish;
		public event Failed OnFail;
		public event Progress OnProgress;

		public ulong CurrentUserId
		{
			get
			{
				try
				{
					return SteamUser.GetSteamID().m_SteamID;
				}
				catch
				{
					return 0;
				}
			}
		}

		public bool Available => SteamManager.Initialized;

		public void StartPlaytimeTracking(ulong id, ResultCallback callback = null)
		{
			_startPlaytimeTrackingCallback = callback;
			var asyncId = SteamUGC.StartPlaytimeTracking(new[] { new PublishedFileId_t(id) }, 1);
			_startPlaytimeTrackingResult.Set(asyncId);
		}

		private void OnStartPlaytimeTrackingResult(StartPlaytimeTrackingResult_t param, bool biofailure)
		{
			string error = null;
			if (biofailure || param.m_eResult != EResult.k_EResultOK)
			{
				error = param.m_eResult.ToString();
			}

			if (_startPlaytimeTrackingCallback != null)
			{
				_startPlaytimeTrackingCallback(error);
			}
			else
			{
				if (error != null)
				{
					Debug.LogError("Failed to start tracking: " + error);
				}
			}
		}

		public void StopPlaytimeTracking(ulong id, ResultCallback callback = null)
		{
			_stopPlaytimeTrackingCallback = callback;
			var asyncId = SteamUGC.StopPlaytimeTracking(new[] { new PublishedFileId_t(id) }, 1);
			_stopPlaytimeTrackingResult.Set(asyncId);
		}

		public void CreateItem(CreateItemCallback createdCallback)
		{
			SteamWorkshopObjectPublisher.CreateItem(createdCallback);
		}

		public void UpdateItem(ulong id, string dir, string[] files, string title, string description,
			IEnumerable<string> tags, UpdateItemCallback updatedCallback, bool autoCreate = false)
		{
			SteamWorkshopObjectPublisher.UpdateItem(id, dir, files, title, description, tags, updatedCallback,
				autoCreate);
		}


		public void LoadObject(ulong id, LoadObjectCallback callback)
		{
			// All single loads share this field, so a later LoadObject replaces the callback that
			// a pending result will call.
			_loadObjectCallback = callback;

			var handle = SteamUGC.CreateQueryUGCDetailsRequest(new[]
				{
					new PublishedFileId_t(id)
				}, 1
			);
			var call = SteamUGC.SendQueryUGCRequest(handle);
			_steamUgcSingleQueryCompleted = CallResult<SteamUGCQueryCompleted_t>.Create(OnSteamUGCSingleQueryCompleted);
			_steamUgcSingleQueryCompleted.Set(call);
		}

		public void ShowObjectsListInBrowserByTags(IEnumerable<string> tags)
		{
			var url = string.Format("https://steamcommunity.com/workshop/browse/?appid={0}&requiredtags[]={1}",
				SteamUtils.GetAppID(), string.Join(",", tags.ToArray()));
			SteamFriends.ActivateGameOverlayToWebPage(url);
		}

		public void ShowObjectsListInBrowserByAuthor(ulong author)
		{
			var url =
				string.Format("https://steamcommunity.com/profiles/{0}/myworkshopfiles/?appid={1}", author,
					SteamUtils.GetAppID());
			SteamFriends.ActivateGameOverlayToWebPage(url);
		}

		public byte[] GetObjectsCache()
		{
			// Every listed object must be a SteamWorkshopObject, and only its Info record is
			// written to the JSON.
			var info = new SteamWorkshopInfo
			{
				Objects = _objects.Select(o => ((SteamWorkshopObject)o).Info).ToArray()
			};
			var s = JsonUtility.ToJson(info);
			return Encoding.UTF8.GetBytes(s);
		}

		public void LoadFromCache(byte[] cache)
		{
			var s = Encoding.UTF8.GetString(cache);
			var info = JsonUtility.FromJson<SteamWorkshopInfo>(s);
			// The cached set replaces the visible list wholesale; a reload in progress is not
			// touched.
			_objects.Clear();
			_objects.AddRange(info.Objects.Select(o => new SteamWorkshopObject(o)));
		}

		private void OnStopPlaytimeTrackingResult(StopPlaytimeTrackingResult_t param, bool biofailure)
		{
			string error = null;
			if (biofailure || param.m_eResult != EResult.k_EResultOK)
			{
				error = param.m_eResult.ToString();
			}

			if (_stopPlaytimeTrackingCallback != null)
			{
				_stopPlaytimeTrackingCallback(error);
			}
			else
			{
				if (error != null)
				{
					Debug.LogError("Failed to stop tracking: " + error);
				}
			}
		}

		private void RequestPage(uint page)
		{
			_page = page;
			// The app's own id is given as both the creator and the consumer app, and page numbers
			// start at 1.
			var handle = SteamUGC.CreateQueryAllUGCRequest(
				EUGCQuery.k_EUGCQuery_RankedByPublicationDate, EUGCMatchingUGCType.k_EUGCMatchingUGCType_Items_ReadyToUse,
				SteamUtils.GetAppID(), SteamUtils.GetAppID(), page);
			SteamUGC.SetReturnLongDescription(handle, true);
			var call = SteamUGC.SendQueryUGCRequest(handle);
			_steamUgcQueryCompleted = CallResult<SteamUGCQueryCompleted_t>.Create(OnSteamUGCQueryCompleted);
			_steamUgcQueryCompleted.Set(call);
		}

		private void OnSteamUGCQueryCompleted(SteamUGCQueryCompleted_t param, bool ioFailure)
		{
			// On failure the guard is cleared so that a new reload can start, and the visible list
			// keeps its previous contents.
			if (param.m_eResult != EResult.k_EResultOK || ioFailure)
			{
				_isPending = false;
				if (OnFail != null)
				{
					OnFail("Communication with workshop failed with error: " + param.m_eResult);
				}

				return;
			}

			for (uint i = 0u; i < param.m_unNumResultsReturned; i += 1u)
			{
				var obj = CreateWorkshopObject(param, i);
				// An item whose own detail result is not OK is skipped; it does not end the
				// reload.
				if (obj == null) continue;
				_pendingObjects.Add(obj);
			}

			// Paging assumes 50 results per page. With 120 matches, page 2 returns 50, and 50 + 50
			// = 100 < 120, so page 3 is requested. Page 3 returns 20, and 100 + 20 = 120 is not
			// less, so the reload ends. Progress runs 1/3, 2/3, 3/3, since pagesCount =
			// ceil(120/50) = 3.
			var hasMorePages = 50 * (_page - 1) + param.m_unNumResultsReturned < param.m_unTotalMatchingResults;
			float pagesCount = Mathf.Ceil(param.m_unTotalMatchingResults / 50f);
			if (OnProgress != null)
				OnProgress(_page / pagesCount, _pendingObjects);

			// This page's handle is released once its results are read, before any next request.
			SteamUGC.ReleaseQueryUGCRequest(param.m_handle);

			if (hasMorePages)
			{
				RequestPage(_page + 1u);
			}
			else
			{
				// Only here does the pending list become the visible one, and then the finish
				// event is raised.
				_isPending = false;
				_objects.Clear();
				_objects.AddRange(_pendingObjects);
				_pendingObjects.Clear();
				if (OnFinish != null) OnFinish();
			}
		}

		private void OnSteamUGCSingleQueryCompleted(SteamUGCQueryCompleted_t param, bool ioFailure)
		{
			if (param.m_eResult != EResult.k_EResultOK || ioFailure)
			{
				var error = "Communication with workshop failed with error: " + param.m_eResult;
				if (_loadObjectCallback != null)
				{
					_loadObjectCallback(null, error);
				}
				else
				{
					Debug.Log(error);
				}

				return;
			}

			// Without a stored callback, a successful result is dropped and the visible list is
			// left as it was.
			if (_loadObjectCallback != null)
			{
				var w = CreateWorkshopObject(param, 0u);
				if (w != null)
				{
					var found = false;
					// An object with the same Id is replaced in place; otherwise the loaded one is
					// appended, so a load never duplicates an Id that is already listed.
					for (var i = 0; i < _objects.Count; i++)
					{
						if (_objects[i].Id != w.Id) continue;
						_objects[i] = w;
						found = true;
						break;
					}

					if (!found)
					{
						_objects.Add(w);
					}
				}

				// The object is null, with a null error, when the item's own detail result was not
				// OK.
				_loadObjectCallback(w, null);
			}
		}

		private static SteamWorkshopObject CreateWorkshopObject(SteamUGCQueryCompleted_t param, uint i)
		{
			// Both the read of result i and that item's own result code must succeed.
			if (SteamUGC.GetQueryUGCResult(param.m_handle, i, out var pDetails) &&
			    pDetails.m_eResult == EResult.k_EResultOK)
			{
				SteamUGC.GetQueryUGCPreviewURL(param.m_handle, i, out var para, 1024u);
				// The score s is mapped to (4s + 1) / 5, so 0 becomes 0.2, 0.5 becomes 0.6 and 1
				// stays 1.
				return new SteamWorkshopObject(pDetails.m_nPublishedFileId.m_PublishedFileId, pDetails.m_rgchTitle,
					pDetails.m_rgchDescription, pDetails.m_ulSteamIDOwner, (pDetails.m_flScore * 4f + 1f) / 5f, para,
					pDetails.m_rgchTags, pDetails.m_rtimeUpdated);
			}

			return null;
		}
	}
}
