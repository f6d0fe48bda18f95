/*
 * Raises a Changed event on a tree node, then forwards the notification to its parent, so changes
 * propagate upward.
 */
using System;
using Replicator.Interface.View;

namespace Replicator.Implementation.View
{
    public abstract class AbstractMonitoredTree : IMonitoredTree
    {
        private readonly IMonitoredTree _parentRuntime;
        public event Action Changed;
        protected AbstractMonitoredTree(IMonitoredTree parentRuntime)
        {
            _parentRuntime = parentRuntime;
        }

        public void NotifyChanged()
        {
            if (Changed != null) Changed();
            // A null parent ends the upward chain; this node's handlers run before the parent's.
            if (_parentRuntime != null) _parentRuntime.NotifyChanged();
        }
    }
}
