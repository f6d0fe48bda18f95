/*
 * Workshop that reports itself unavailable and does no work. The user id is 0, the object list and
 * cache are empty, and the tracking, browser and cache-loading calls do nothing. The three events
 * are never raised.
 */
using System;
using System.Collections.Generic;

namespace Pellaren.Workshop.Dummy
{
    public class DummyWorkshop : IWorkshop
    {
        public event Finished OnFinish;
        public event Failed OnFail;
        public event Progress OnProgress;

        public ulong CurrentUserId
        {
            get { return 0; }
        }

        public bool Available
        {
            get { return false; }
        }

        /// <summary>
        /// Any id gives a fresh object whose properties all keep their defaults.
        /// </summary>
        public IWorkshopObject GetObject(ulong id)
        {
            return new DummyWorkshopObject();
        }

        public void StartPlaytimeTracking(ulong id, ResultCallback callback = null)
        {
        }

        public void StopPlaytimeTracking(ulong id, ResultCallback callback = null)
        {
        }

        /// <summary>
        /// The callback runs synchronously with id 0 and a null second argument, so callers waiting
        /// on creation still continue.
        /// </summary>
        public void CreateItem(CreateItemCallback createdCallback)
        {
            createdCallback(0, null);
        }

        public void UpdateItem(ulong id, string dir, string[] files, string title, string description, IEnumerable<string> tags, UpdateItemCallback updatedCallback, bool autoCreate = false)
        {
            updatedCallback(0, null, false);
        }

        /// <summary>
        /// Both callback arguments are null, so callers must handle a load that yields nothing.
        /// </summary>
        public void LoadObject(ulong id, LoadObjectCallback callback)
        {
            callback(null, null);
        }

        public void ReloadObjects()
        {
        }

        public IEnumerable<IWorkshopObject> WorkshopObjects
        {
            get { return new IWorkshopObject[0]; }
        }

        public void ShowObjectsListInBrowserByTags(IEnumerable<string> tags)
        {
        }

        public void ShowObjectsListInBrowserByAuthor(ulong author)
        {
        }

        public byte[] GetObjectsCache()
        {
            return new byte[0];
        }

        public void LoadFromCache(byte[] cache)
        {
        }
    }
}
