/*
 * Applies a client request to a dictionary property of the model, found by name. The dictionary's
 * generic arguments give the key and value types, and the request's raw values are converted to
 * them. The handler finishes in one step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Replicator.Implementation.Interation;
using Replicator.Interface.Controller;
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;

namespace Replicator.Implementation.Controller
{
    public class UpdateBindedDictionaryValueActionHandler<TController, TModel, TClient> : IActionHandler<TController, TModel, UpdateBindedDictionaryValueAction, TClient>
        where TController : IController<TModel, TClient>
        where TModel : IModel
        where TClient : IClient
    {

        public IEnumerator HandleAction(TModel model, UpdateBindedDictionaryValueAction action, TClient client, TController controller)
        {
            var prop = (IDictionary)model.FindProperty(action.PropertyName);
            // Assumes the runtime type has exactly two generic arguments, key first and value
            // second.
            var genericArgs = prop.GetType().GetGenericArguments();
            var keyType = genericArgs[0];
            var valueType = genericArgs[1];

            // Removal runs before the set, so an action with equal Remove and Key replaces the
            // entry's value.
            if (action.Remove != null)
            {
                // Conversion uses invariant culture, so "1.5" becomes 1.5 for a double key
                // regardless of locale.
                var key = Convert.ChangeType(action.Remove, keyType, CultureInfo.InvariantCulture);
                prop.Remove(key);
            }

            if (action.Key != null)
            {
                var key = Convert.ChangeType(action.Key, keyType, CultureInfo.InvariantCulture);
                var value = Convert.ChangeType(action.Value, valueType, CultureInfo.InvariantCulture);
                prop[key] = value;
            }

            // Returning null tells the controller the action completed immediately.
            return null;
        }
    }
}
