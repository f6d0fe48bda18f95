/*
 * Contract for being told of a model change along with its model events.
 */
using System.Collections.Generic;
using Replicator.Interface.Model;

namespace Replicator.Interface.Interaction
{
    public interface IModelChangeListener
    {
        void ModelChanged(IModel model, IEnumerable<IModelEvent> modelEvents);
    }
}
