/*
 * Workshop item whose properties keep their defaults because nothing sets them. Id, TimeUpdated
 * and Rating are 0, Installed and IsSubscribed are false, and the strings, tags and nested objects
 * are null. The child, subscription and page methods do nothing, and none of them invokes its
 * callback.
 */
using System;
using System.Collections.Generic;

namespace Pellaren.Workshop.Dummy
{
    public class DummyWorkshopObject : IWorkshopObject
    {
        public UInt64 Id { get; private set; }

        public bool Installed { get; private set; }

        public string DataPath { get; private set; }

        /// <summary>
        /// The callback is never called, so a caller awaiting the children list gets no answer.
        /// </summary>
        public void GetChildren(Action<UInt64[]> callback)
        {
        }

        public void AddChild(ulong id, ResultCallback callback)
        {
        }

        public void RemoveChild(ulong id, ResultCallback callback)
        {
        }

        public bool IsSubscribed { get; private set; }

        public void Subscribe(ResultCallback callback)
        {
        }

        public void Unsubscribe(ResultCallback callback)
        {
        }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public IWorkshopAuthor Author { get; private set; }

        public IWorkshopPreview Preview { get; private set; }

        public IWorkshopVote UserVote { get; private set; }

        public float Rating { get; private set; }

        public IWorkshopUserScore UserScore { get; private set; }

        public IEnumerable<string> Tags { get; private set; }

        public UInt32 TimeUpdated { get; private set; }

        public void ShowObjectPage()
        {
        }
    }
}
