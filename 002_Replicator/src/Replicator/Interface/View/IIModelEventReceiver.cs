/*
 * Contract for handling a model event; the IEnumerator return lets handling run over several
 * steps.
 */
using System.Collections;
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;

namespace Replicator.Interface.View
{
    public interface IIModelEventReceiver
    {
        IEnumerator ModelEventReceived(IModelEvent modelEvent, IModel model);
    }
}
