/*
 * Limits the picker to bridge prefabs that are neither tunnels nor internal, and binds it to the
 * model's BridgeId property.
 */
using System.Linq;
using Client;
using UnityEngine;
using World;

namespace UI.LevelEditor
{
    public class BridgePicker : BindedIdentifiedBehaviourPicker
	{
        private void Awake()
		{
			Objects = PrefabsHolder.Prefabs.BridgeObjects.Where((b) => !b.IsTunnel).Where((b) => !b.Internal).Select(o => (IdentifiedBehaviour)o).ToList();
			PropertyName = Game.Model.GeneralModel.BridgeId.Name;
		}
	}
}
