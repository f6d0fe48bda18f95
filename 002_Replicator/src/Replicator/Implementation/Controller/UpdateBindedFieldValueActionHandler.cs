/*
 * Sets the value of a model property, found by name, from a client request. Reflection on the
 * property's V member gives its type, the request's value is converted to that type, and V's
 * setter is invoked.
 */
using System;
using System.Collections;
using System.Globalization;
using Replicator.Implementation.Interation;
using Replicator.Interface.Controller;
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;

namespace Replicator.Implementation.Controller
{
    public class UpdateBindedFieldValueActionHandler<TController, TModel, TClient> : IActionHandler<TController, TModel, UpdateBindedFieldValueAction, TClient>
        where TController : IController<TModel, TClient> 
        where TModel : IModel 
        where TClient : IClient
    {
        public IEnumerator HandleAction(TModel model, UpdateBindedFieldValueAction action, TClient client, TController controller)
        {
            var prop = model.FindProperty(action.PropertyName);
            var valueProperty = prop.GetType().GetProperty("V");

            object value;
            // For enums the incoming value is read as an int and used as an index into
            // Enum.GetValues, so "2" selects the third listed member, not the member whose numeric
            // value is 2.
            if (valueProperty.PropertyType.IsEnum)
                value = Enum.GetValues(valueProperty.PropertyType).GetValue((int)Convert.ChangeType(action.Value, typeof(int), CultureInfo.InvariantCulture));
            else
                value = Convert.ChangeType(action.Value, valueProperty.PropertyType, CultureInfo.InvariantCulture);

            valueProperty.GetSetMethod().Invoke(prop, new object[] { value });
            return null;
        }
    }
}
