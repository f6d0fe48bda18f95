// Stand-in for the Discord game SDK (its C# wrapper), with the members Client.HighScores calls.
// There is no Discord client here: DiscordStandIn.CurrentUserId is the user signed in to the
// local Discord client (a host may set it; 0 means Discord is not running, and then making a
// Discord fails as the SDK does when it cannot reach the client). The current user becomes known
// on the first RunCallbacks.
using System;

namespace Discord
{
    public static class DiscordStandIn
    {
        public static long CurrentUserId = new Random().NextInt64(1, long.MaxValue);
    }

    public enum CreateFlags
    {
        NoRequireDiscord = 1,
    }

    public struct User
    {
        public long Id;
    }

    public class UserManager
    {
        internal long? Current;

        public delegate void CurrentUserUpdateHandler();

        public event CurrentUserUpdateHandler OnCurrentUserUpdate;

        internal void Update(long id)
        {
            Current = id;
            OnCurrentUserUpdate?.Invoke();
        }

        public User GetCurrentUser()
        {
            if (Current == null) throw new InvalidOperationException("The current Discord user is not known yet");
            return new User { Id = Current.Value };
        }
    }

    public class Discord : IDisposable
    {
        private readonly UserManager _users = new UserManager();
        private bool _disposed;

        public Discord(long clientId, ulong flags)
        {
            if (DiscordStandIn.CurrentUserId == 0) throw new InvalidOperationException("Discord is not running");
        }

        public UserManager GetUserManager() { return _users; }

        public void RunCallbacks()
        {
            if (_disposed) throw new ObjectDisposedException(nameof(Discord));
            if (_users.Current == null) _users.Update(DiscordStandIn.CurrentUserId);
        }

        public void Dispose() { _disposed = true; }
    }
}
