/*
 * Flips the switch arrow flag of one cell, found through the terrain's cell index for the given
 * coordinates; sending the action twice restores the original direction.
 */
using System.Collections;
using Replicator.Interface.Controller;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;

namespace Server.ActionHandlers
{
    public class SwitchArrowActionHandler: IActionHandler<TVController, TVModel, SwitchArrowAction, TVClient>
    {        
        public IEnumerator HandleAction(TVModel model, SwitchArrowAction action, TVClient client, TVController controller)
        {
            var cellIndex = TerrainModelUtils.GetCellIndex(model.TerrainModel, action.CellX, action.CellY);
            model.RailsModel.ArrowDirection[cellIndex] = !model.RailsModel.ArrowDirection[cellIndex];
            return null;
        }
    }
}
