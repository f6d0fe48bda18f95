/*
 * Declares a user-content workshop contract: a collection of objects reloaded with progress
 * reported through finish, fail and progress events, per-object operations that report results
 * through callbacks, and a byte-array cache of the object list. Most operations take a callback
 * whose string parameter carries the error.
 */
using System;
using Client;
using static Client.HighScores;
using System.Collections.Generic;
using UnityEngine;

namespace Pellaren.Workshop
{
	/// <summary>
	/// None is the first member, so it is the default value of any uninitialised Vote.
	/// </summary>
	public enum Vote
	{
		None,
		Positive,
		Negative
	}

	public delegate void Failed(String error);
	public delegate void Finished();
	/// <summary>
	/// Progress passes a float progress value together with a set of workshop objects.
	/// </summary>
	public delegate void Progress(Single progress, IEnumerable<IWorkshopObject> levels);
	public delegate void ResultCallback(String errorOrNull);

	public delegate void CreateItemCallback(UInt64 id, String error);
	/// <summary>
	/// Besides the error string, a separate notFound flag reports a missing item.
	/// </summary>
	public delegate void UpdateItemCallback(UInt64 id, String error, Boolean notFound);
	public delegate void LoadObjectCallback(IWorkshopObject workshopObject, String error);

	public interface IWorkshop
	{
		void ReloadObjects();
		IEnumerable<IWorkshopObject> WorkshopObjects { get; }

		event Finished OnFinish;
		event Failed OnFail;
		event Progress OnProgress;

		UInt64 CurrentUserId { get; }
		Boolean Available { get; }

		void StartPlaytimeTracking(UInt64 id, ResultCallback callback = null);
		void StopPlaytimeTracking(UInt64 id, ResultCallback callback = null);

		void CreateItem(CreateItemCallback createdCallback);
		/// <summary>
		/// Takes a directory plus a file list, title, description and tags; autoCreate is false
		/// when omitted.
		/// </summary>
		void UpdateItem(UInt64 id, String dir, String[] files, String title, String description, IEnumerable<String> tags, UpdateItemCallback updatedCallback, Boolean autoCreate = false);

		void LoadObject(UInt64 id, LoadObjectCallback callback);
		void ShowObjectsListInBrowserByTags(IEnumerable<String> tags);
		void ShowObjectsListInBrowserByAuthor(UInt64 author);

		/// <summary>
		/// The object list is exported and imported as a raw byte array.
		/// </summary>
		Byte[] GetObjectsCache();
		void LoadFromCache(Byte[] cache);
	}

	public interface IWorkshopObject
	{
		UInt64 Id { get; }

		Boolean Installed { get; }
		String DataPath { get; }

		/// <summary>
		/// Children are identified only by their UInt64 ids, which are delivered through the
		/// callback.
		/// </summary>
		void GetChildren(Action<UInt64[]> callback);
		void AddChild(UInt64 id, ResultCallback callback);
		void RemoveChild(UInt64 id, ResultCallback callback);

		Boolean IsSubscribed { get; }
		void Subscribe(ResultCallback callback);
		void Unsubscribe(ResultCallback callback);

		String Title { get; }
		String Description { get; }

		IWorkshopAuthor Author { get; }
		IWorkshopPreview Preview { get; }
		IWorkshopVote UserVote { get; }

		Single Rating { get; }
		IWorkshopUserScore UserScore { get; }

		IEnumerable<String> Tags { get; }
		UInt32 TimeUpdated { get; }

		void ShowObjectPage();
	}

	public interface IWorkshopUserScore
	{
		LevelResult Result { get; }

		Int32 TimeStars { get; }
		Boolean ChallengeA { get; }
		Boolean ChallengeB { get; }
		Int32 TotalStars { get; }

		LevelResult Update(Int32 timeStars, Boolean challengeA, Boolean challengeB, LevelResult result);
	}

	/// <summary>
	/// Through IEquatable, implementations supply equality between author instances.
	/// </summary>
	public interface IWorkshopAuthor : IEquatable<IWorkshopAuthor>
	{
		UInt64 Id { get; }

		void GetName(Action<String> callback);
	}

	public interface IWorkshopPreview
	{
		String Url { get; }
		void GetTexture(Action<Texture> callback);
	}

	public interface IWorkshopVote
	{
		void GetVote(Action<Vote> callback);
		void SetVote(Vote vote, Action<Vote> callback);
	}
}
