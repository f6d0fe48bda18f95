/*
 * Serializes the game model into undo snapshots before actions go out. When keepHistory is set,
 * SendAction writes Client.Game.Model to a byte array and only then passes the action to the base
 * SendAction. Snapshots are at least one second of real time apart, and
 * SynchronizeObjectParametersAction never triggers one.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Hull;

using Replicator;
using Replicator.Implementation.Interation;
using Replicator.Implementation.Model;
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;

using Shared;
using Shared.Actions;
using Shared.Model;

using Debug = UnityEngine.Debug;
using Time = UnityEngine.Time;

namespace Server
{
    public class TVClient : LocalConnector
    {
        private readonly Type[] _ignoredActions = { typeof(SynchronizeObjectParametersAction) };

        /// <summary>
        /// Static, so every TVClient instance shares one history, with the oldest snapshot first;
        /// trimming to 19 before each add keeps at most 20.
        /// </summary>
        public static readonly LinkedList<byte[]> Undo = new LinkedList<byte[]>();
        private readonly bool _keepHistory;
        
        public TVClient(IModelChangeListener modelChangeListener, bool keepHistory) : base(modelChangeListener)
        {
            _keepHistory = keepHistory;
        }

        private float _lastUndoTime;

        public override void SendAction(IAction action)
        {
            // Example: if the last snapshot was at 10.0 s, an action at 10.8 s is sent without a
            // snapshot and one at 11.2 s takes one.
            if (_keepHistory && Time.realtimeSinceStartup - 1 > _lastUndoTime && Array.IndexOf(_ignoredActions, action.GetType()) == -1)
            {
                while(Undo.Count > 19)
                    Undo.RemoveFirst();
                _lastUndoTime = Time.realtimeSinceStartup;
                Undo.AddLast(Clone(Client.Game.Model));
            }
            
            base.SendAction(action);
        }

        private byte[] Clone(TVModel model)
        {
            var ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            ((BaseModelProperty)model).Serialize(writer);

            return ms.GetBuffer();
        }
    }
}
