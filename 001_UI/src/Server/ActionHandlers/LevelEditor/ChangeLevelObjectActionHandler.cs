/*
 * Applies a level editor edit to one placed object and changes only the properties the action
 * supplies. When the object is a production, the model's boostable flags are recalculated.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Server.Updaters;
using Shared.Actions.LevelEditor;
using Shared.Model;
using Shared.Model.Utils;

namespace Server.ActionHandlers.LevelEditor
{
    public class ChangeLevelObjectActionHandler: IActionHandler<TVController, TVModel, ChangeLevelObjectAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, ChangeLevelObjectAction action, TVClient client, TVController controller)
        {
            var levelObject = model.LevelObjectsModel.Objects[action.RuntimeId];
            var parameters = levelObject.GetParameters(controller);
            if (action.Cell != null)
            {
                levelObject.Cell.V = action.Cell.Value;
            }

            if (action.Offset != null)
            {
                levelObject.Offset.V = action.Offset.Value;
            }

            if (action.Rotation != null)
            {
                // The rotation is passed through NormalizeAngle with the object's parameters
                // before it is stored.
                levelObject.Rotation.V = LevelObjectModelUtils.NormalizeAngle(action.Rotation.Value, parameters);
            }

            // A scale sent for a NonScaleable object is ignored, while the other fields are still
            // applied.
            if (action.Scale != null && !parameters.NonScaleable)
            {
                levelObject.Scale.V = action.Scale.Value;
            }

            // Only edits to productions trigger the recalculation.
            if (model.LevelObjectsModel.Productions.ContainsKey(action.RuntimeId))
            {
                ProductionsUpdater.RecalculateBoostableFlag(model, controller);
            }
            return null;
        }
    }
}
