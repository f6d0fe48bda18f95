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
            var type = prop.GetType().GetProperty("V");

            object val;
            if (type.PropertyType.IsEnum)
                val = Enum.GetValues(type.PropertyType).GetValue((int)Convert.ChangeType(action.Value, typeof(int), CultureInfo.InvariantCulture));
            else
                val = Convert.ChangeType(action.Value, type.PropertyType, CultureInfo.InvariantCulture);

            type.GetSetMethod().Invoke(prop, new object[] { val });
            return null;
        }
    }
}
