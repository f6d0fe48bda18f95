/*
 * Resolves Steam persona names for workshop authors, caching them in a static dictionary shared by
 * all instances. GetName answers from the cache, or at once when Steam already holds the data, and
 * otherwise queues the callback for the shared persona-change handler. Equality and hashing use
 * only Id.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

namespace Pellaren.Workshop.Steam
{
	public class SteamWorkshopAuthor : IWorkshopAuthor, IEquatable<IWorkshopAuthor>
	{
		public ulong Id { get; set; }
		public SteamWorkshopAuthor(ulong id)
		{
			Id = id;
			// The handler is static and registered only by the first instance; later instances
			// reuse it.
			if (_personaStateChange == null)
			{
				_personaStateChange = Callback<PersonaStateChange_t>.Create(OnPersonaStateChange);
			}
		}

		public void GetName(Action<string> callback) {
			if (NameCache.TryGetValue(Id, out string name))
			{
				callback(name);
				return;
			}

			CSteamID steamId = new CSteamID(Id);
			// Passing true asks for the name only; a false return means Steam already has it, so
			// it is read synchronously.
			if (!SteamFriends.RequestUserInformation(steamId, true))
			{
				NameCache[Id] = name = SteamFriends.GetFriendPersonaName(steamId);
				callback(name);
				return;
			}

			PendingItems.Add(new PendingItem
			{
				Id = Id,
				Callback = callback
			});
		}
		private static void OnPersonaStateChange(PersonaStateChange_t param)
		{
			// Walking backwards keeps RemoveAt from skipping entries, and every queued request for
			// this ID is answered.
			for (int i = PendingItems.Count - 1; i >= 0; i--)
			{
				if (PendingItems[i].Id == param.m_ulSteamID)
				{
					string name = SteamFriends.GetFriendPersonaName(new CSteamID(param.m_ulSteamID));
					PendingItems[i].Callback(name);
					PendingItems.RemoveAt(i);
					NameCache[param.m_ulSteamID] = name;
				}
			}
		}
		private struct PendingItem
		{
			public ulong Id;
			public Action<string> Callback;
		}
		private static readonly Dictionary<ulong, string> NameCache = new Dictionary<ulong, string>();
		private static readonly List<PendingItem> PendingItems = new List<PendingItem>();
		private static Callback<PersonaStateChange_t> _personaStateChange;

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public bool Equals(IWorkshopAuthor other)
		{
			return other != null && Id == other.Id;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (this == obj)
			{
				return true;
			}
			// Needs the same runtime type, whereas Equals(IWorkshopAuthor) accepts any author with
			// a matching Id.
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals((IWorkshopAuthor)obj);
		}
	}
}
