/*
 * Creates the platform backends once, in static initializers, and exposes them through read-only
 * properties; the workshop and environment are always the Steam implementations.
 */
using System.Collections.Generic;
using Pellaren.DataHolder;
using Pellaren.DataHolder.Standalone;
using Pellaren.DataHolder.Steam;
using Pellaren.Env;
using Pellaren.Env.Steam;
using Pellaren.Workshop;
using Pellaren.Workshop.Steam;

namespace Pellaren
{
	public static class Vendors
	{
		public const string IdSteam = "Steam";
		public const string IdGog = "Gog";
		public const string IdHumble = "Humble";
		public const string IdStandalone = "Standalone";
		public const string IdEpic = "Epic";

		private static readonly IWorkshop _workshop = new SteamWorkshop();
		public static IWorkshop Workshop => _workshop;

		private static readonly IEnvironment _environment = new SteamEnvironment();
		public static IEnvironment Environment => _environment;

		/// <summary>
		/// The "force-cloud" flag is read once, when the class initializes, and leaves only the
		/// Steam holder; otherwise the file, Steam and PlayerPrefs holders are listed in that
		/// order.
		/// </summary>
		private static readonly IEnumerable<IPersistentDataHolder> _dataHolders = Flag.HasFlag("force-cloud") ?
			new List<IPersistentDataHolder>() { new SteamDataHolder() } :
			new List<IPersistentDataHolder>() { new FileDataHolder(), new SteamDataHolder(), new PlayerPrefsDataHolder() };
		public static IEnumerable<IPersistentDataHolder> DataHolders => _dataHolders;
	}
}
