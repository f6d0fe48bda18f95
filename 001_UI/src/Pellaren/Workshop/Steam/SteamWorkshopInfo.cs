/*
 * Serializable structs hold a list of workshop object snapshots: id, title, description, author
 * id, rating, preview URL, one tag string and update time.
 */
using System;

namespace Pellaren.Workshop.Steam
{
	[Serializable]
	public struct SteamWorkshopInfo
	{
		public SteamWorkshopObjectInfo[] Objects;
	}

	[Serializable]
	public struct SteamWorkshopObjectInfo
	{
		public UInt64 Id;
		public String Title;
		public String Description;
		public UInt64 Author;
		public Single Rating;
		public String PreviewUrl;
		public String TagStr;
		public UInt32 TimeUpdated;
	}
}
