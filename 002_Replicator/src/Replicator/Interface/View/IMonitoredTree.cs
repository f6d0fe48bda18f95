/*
 * Exposes a Changed event alongside a NotifyChanged method.
 */
using System;

namespace Replicator.Interface.View
{
    public interface IMonitoredTree
    {
        event Action Changed;

        void NotifyChanged();
    }
}
