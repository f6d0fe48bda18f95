using System.Collections;
using Replicator.Interface.Controller;
using Shared.Actions.LevelEditor;
using Shared.Model;
using UnityEngine;

namespace Server.ActionHandlers.LevelEditor
{
	/// <summary>
	/// Seeds from real time since startup in milliseconds, which runs on while the editor is paused,
	/// e.g. 12.3456 s gives 12346.
	/// </summary>
	public class RandomizeLevelActionHandler : IActionHandler<TVController, TVModel, RandomizeLevelAction, TVClient>
	{
		public IEnumerator HandleAction(TVModel model, RandomizeLevelAction action, TVClient client, TVController controller)
		{
			model.TerrainModel.RandomSeed.V = Mathf.RoundToInt(Time.realtimeSinceStartup * 1000f);
			return null;
		}
	}
}
