/*
 * Reads and writes the current user's vote on one Steam UGC item through asynchronous Steam calls.
 * GetVote and SetVote each create their CallResult lazily, store the caller's callback and bind
 * the pending call. The matching handler maps the result to a Vote, disposes and clears the
 * CallResult so the next call builds a new one, then invokes the stored callback. Only one
 * callback per kind is held, so a second call before the first result replaces it.
 */
using System;
using Steamworks;
using Pellaren.Workshop;

namespace Pellaren.Workshop.Steam
{
    public class SteamWorkshopVote : IWorkshopVote
    {
        private readonly UInt64 _id;

        private CallResult<GetUserItemVoteResult_t> _getUserItemVoteResult;
        private CallResult<SetUserItemVoteResult_t> _setUserItemVoteResult;

        private Action<Vote> _getVoteCallback;
        private Action<Vote> _setVoteCallback;

        public SteamWorkshopVote(UInt64 id)
        {
            _id = id;
        }

        public void GetVote(Action<Vote> callback)
        {
            if (_getUserItemVoteResult == null)
            {
                _getUserItemVoteResult = CallResult<GetUserItemVoteResult_t>.Create(OnGetUserItemVoteResult);
            }

            _getVoteCallback = callback;
            var call = SteamUGC.GetUserItemVote(new PublishedFileId_t(_id));
            _getUserItemVoteResult.Set(call);
        }

        public void SetVote(Vote value, Action<Vote> callback)
        {
            if (_setUserItemVoteResult == null)
            {
                _setUserItemVoteResult = CallResult<SetUserItemVoteResult_t>.Create(OnSetUserItemVoteResult);
            }

            _setVoteCallback = callback;
            // Vote.None and Vote.Positive both send an up vote; only Negative sends false.
            var call = SteamUGC.SetUserItemVote(new PublishedFileId_t(_id), value != Vote.Negative);
            _setUserItemVoteResult.Set(call);
        }

        private void OnGetUserItemVoteResult(GetUserItemVoteResult_t param, bool ioFailure)
        {
            // A failure and an item the user has not voted on both yield Vote.None. Up is checked
            // before down.
            var vote = Vote.None;
            if (!ioFailure && param.m_eResult == EResult.k_EResultOK)
            {
                if (param.m_bVotedUp)
                {
                    vote = Vote.Positive;
                }
                else if (param.m_bVotedDown)
                {
                    vote = Vote.Negative;
                }
            }

            _getUserItemVoteResult.Dispose();
            _getUserItemVoteResult = null;
            _getVoteCallback.Invoke(vote);
        }

        private void OnSetUserItemVoteResult(SetUserItemVoteResult_t param, bool ioFailure)
        {
            // On success the result follows the up flag Steam reports and is never None. An IO
            // failure or error code reports None.
            var vote = Vote.None;
            if (!ioFailure && param.m_eResult == EResult.k_EResultOK)
            {
                if (param.m_bVoteUp)
                {
                    vote = Vote.Positive;
                }
                else
                {
                    vote = Vote.Negative;
                }
            }

            _setUserItemVoteResult.Dispose();
            _setUserItemVoteResult = null;
            _setVoteCallback.Invoke(vote);
        }
    }
}
