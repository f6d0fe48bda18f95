// Stand-in for Steamworks.NET's handles, enums, callback and call-result structs, and its
// dispatch classes (SteamAPI, Callback<T>, CallResult<T>), as the game's Steam code uses them.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;
        public PublishedFileId_t(ulong id) { m_PublishedFileId = id; }
        public override string ToString() { return m_PublishedFileId.ToString(); }
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint id) { m_AppId = id; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public readonly record struct SteamAPICall_t(ulong m_SteamAPICall);
    public readonly record struct UGCQueryHandle_t(ulong m_UGCQueryHandle);
    public readonly record struct UGCUpdateHandle_t(ulong m_UGCUpdateHandle);
    public readonly record struct UGCFileWriteStreamHandle_t(ulong m_UGCFileWriteStreamHandle);

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail,
        k_EResultInvalidParam,
        k_EResultFileNotFound,
        k_EResultAccessDenied,
        k_EResultTimeout,
        k_EResultNotLoggedOn,
        k_EResultInsufficientPrivilege,
        k_EResultLimitExceeded,
        k_EResultLockingFailed,
    }

    [Flags]
    public enum EItemState
    {
        k_EItemStateSubscribed = 1,
        k_EItemStateInstalled = 4,
    }

    public enum EUGCQuery { k_EUGCQuery_RankedByPublicationDate }
    public enum EUGCMatchingUGCType { k_EUGCMatchingUGCType_Items_ReadyToUse }
    public enum EWorkshopFileType { k_EWorkshopFileTypeFirst }
    public enum ERemoteStoragePublishedFileVisibility { k_ERemoteStoragePublishedFileVisibilityPublic }
    public enum EActivateGameOverlayToWebPageMode { k_EActivateGameOverlayToWebPageMode_Default }

    public struct UserStatsReceived_t { public EResult m_eResult; }
    public struct UserStatsStored_t { public EResult m_eResult; }
    public struct PersonaStateChange_t { public ulong m_ulSteamID; }
    public struct StartPlaytimeTrackingResult_t { public EResult m_eResult; }
    public struct StopPlaytimeTrackingResult_t { public EResult m_eResult; }
    /// <summary>Results of AddDependency/RemoveDependency, the types the game waits for.</summary>
    public struct AddAppDependencyResult_t { public EResult m_eResult; }
    public struct RemoveAppDependencyResult_t { public EResult m_eResult; }
    public struct RemoteStorageSubscribePublishedFileResult_t { public EResult m_eResult; public PublishedFileId_t m_nPublishedFileId; }
    public struct RemoteStorageUnsubscribePublishedFileResult_t { public EResult m_eResult; }
    public struct GetUserItemVoteResult_t { public EResult m_eResult; public bool m_bVotedUp, m_bVotedDown; }
    public struct SetUserItemVoteResult_t { public EResult m_eResult; public bool m_bVoteUp; }

    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SteamUGCQueryCompleted_t
    {
        public UGCQueryHandle_t m_handle;
        public EResult m_eResult;
        public uint m_unNumResultsReturned;
        public uint m_unTotalMatchingResults;
    }

    public struct SteamUGCDetails_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
        public string m_rgchTitle;
        public string m_rgchDescription;
        public ulong m_ulSteamIDOwner;
        public uint m_rtimeUpdated;
        public string m_rgchTags;
        public float m_flScore;
        public uint m_unNumChildren;
    }

    public static class SteamAPI
    {
        internal static bool Running;

        /// <summary>Signs in the local user of the data folder (made on first use).</summary>
        public static bool Init()
        {
            Running = Local.User.SteamId != 0;
            return Running;
        }

        public static void RunCallbacks()
        {
            if (Running) Dispatcher.Run();
        }

        public static void Shutdown()
        {
            Running = false;
            Dispatcher.Clear();
        }
    }

    /// <summary>A listener for one kind of callback, for as long as the process runs.</summary>
    public sealed class Callback<T> where T : struct
    {
        public static Callback<T> Create(Action<T> func)
        {
            if (!Dispatcher.Listeners.TryGetValue(typeof(T), out var list))
                Dispatcher.Listeners[typeof(T)] = list = new List<Action<object>>();
            list.Add(o => func((T)o));
            return new Callback<T>();
        }
    }

    public abstract class CallResultBase
    {
        internal ulong Handle;
        internal abstract void Deliver(object result);
    }

    /// <summary>Waits for the result of the one call it was last Set to; a result of another type is not its own.</summary>
    public sealed class CallResult<T> : CallResultBase where T : struct
    {
        private readonly Action<T, bool> _func;

        private CallResult(Action<T, bool> func) { _func = func; }

        public static CallResult<T> Create(Action<T, bool> func)
        {
            return new CallResult<T>(func);
        }

        public void Set(SteamAPICall_t call)
        {
            Handle = call.m_SteamAPICall;
            if (!Dispatcher.Bound.Contains(this)) Dispatcher.Bound.Add(this);
        }

        public void Dispose()
        {
            Dispatcher.Bound.Remove(this);
        }

        internal override void Deliver(object result)
        {
            if (!(result is T t)) return;
            Dispatcher.Bound.Remove(this);
            _func(t, false);
        }
    }
}
