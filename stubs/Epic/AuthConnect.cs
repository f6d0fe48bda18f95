// Stand-in for the Auth and Connect interfaces of the Epic Online Services C# SDK: the local
// Epic account (see Eos.cs) signs in, and Connect gives it a product user.
using System;
using Epic.OnlineServices.Logging;

namespace Epic.OnlineServices.Auth
{
    public enum LoginCredentialType { ExchangeCode, PersistentAuth, AccountPortal }

    public class Credentials
    {
        public string Id;
        public string Token;
        public LoginCredentialType Type;
    }

    public class LoginOptions { public Credentials Credentials; }
    public class AddNotifyLoginStatusChangedOptions { }
    public class DeletePersistentAuthOptions { }
    public class CopyUserAuthTokenOptions { }

    public class Token { public string AccessToken; }

    public class LoginCallbackInfo
    {
        public Result ResultCode;
        public object ClientData;
        public EpicAccountId LocalUserId;
    }

    public class LoginStatusChangedCallbackInfo
    {
        public EpicAccountId LocalUserId;
        public LoginStatus PrevStatus;
        public LoginStatus CurrentStatus;
    }

    public class DeletePersistentAuthCallbackInfo { public Result ResultCode; }

    public delegate void OnLoginCallback(LoginCallbackInfo data);
    public delegate void OnLoginStatusChangedCallback(LoginStatusChangedCallbackInfo data);
    public delegate void OnDeletePersistentAuthCallback(DeletePersistentAuthCallbackInfo data);

    public sealed class AuthInterface
    {
        private readonly Listeners<OnLoginStatusChangedCallback> _statusListeners = new Listeners<OnLoginStatusChangedCallback>();

        /// <summary>
        /// A stored persistent login signs in (NotFound when there is none); an exchange code signs
        /// in when one is given; the account portal (the user signing in) always does, and stores
        /// a persistent login for the next time.
        /// </summary>
        public void Login(LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            var account = Eos.Account;
            var c = options.Credentials;
            var result = c.Type == LoginCredentialType.PersistentAuth ? (account.PersistentAuth ? Result.Success : Result.NotFound)
                : c.Type == LoginCredentialType.ExchangeCode ? (string.IsNullOrEmpty(c.Token) ? Result.InvalidAuth : Result.Success)
                : Result.Success;
            if (result == Result.Success && c.Type == LoginCredentialType.AccountPortal && !account.PersistentAuth)
            {
                account.PersistentAuth = true;
                Eos.SaveAccount();
            }
            var wasSignedIn = Eos.AccessToken != null;
            if (result == Result.Success) Eos.AccessToken = Guid.NewGuid().ToString("N");
            var info = new LoginCallbackInfo { ResultCode = result, ClientData = clientData, LocalUserId = Eos.SignedIn };
            Eos.Queue(() =>
            {
                LoggingInterface.Info("Auth login (" + c.Type + "): " + result);
                completionDelegate(info);
                if (result != Result.Success || wasSignedIn) return;
                _statusListeners.Notify(l => l(new LoginStatusChangedCallbackInfo { LocalUserId = info.LocalUserId, PrevStatus = LoginStatus.NotLoggedIn, CurrentStatus = LoginStatus.LoggedIn }));
            });
        }

        public ulong AddNotifyLoginStatusChanged(AddNotifyLoginStatusChangedOptions options, object clientData, OnLoginStatusChangedCallback notification)
        {
            return _statusListeners.Add(notification);
        }

        public void RemoveNotifyLoginStatusChanged(ulong inId) { _statusListeners.Remove(inId); }

        public void DeletePersistentAuth(DeletePersistentAuthOptions options, object clientData, OnDeletePersistentAuthCallback completionDelegate)
        {
            Eos.Account.PersistentAuth = false;
            Eos.SaveAccount();
            Eos.Queue(() => completionDelegate(new DeletePersistentAuthCallbackInfo { ResultCode = Result.Success }));
        }

        public Result CopyUserAuthToken(CopyUserAuthTokenOptions options, EpicAccountId localUserId, out Token outUserAuthToken)
        {
            outUserAuthToken = null;
            if (localUserId == null || localUserId != Eos.SignedIn) return Result.InvalidUser;
            outUserAuthToken = new Token { AccessToken = Eos.AccessToken };
            return Result.Success;
        }
    }
}

namespace Epic.OnlineServices.Connect
{
    public class Credentials
    {
        public string Token;
        public ExternalCredentialType Type;
    }

    public class LoginOptions { public Credentials Credentials; }
    public class AddNotifyLoginStatusChangedOptions { }
    public class AddNotifyAuthExpirationOptions { }
    public class CreateUserOptions { public ContinuanceToken ContinuanceToken; }

    public class LoginCallbackInfo
    {
        public Result ResultCode;
        public ProductUserId LocalUserId;
        public ContinuanceToken ContinuanceToken;
    }

    public class LoginStatusChangedCallbackInfo
    {
        public ProductUserId LocalUserId;
        public LoginStatus PreviousStatus;
        public LoginStatus CurrentStatus;
    }

    public class AuthExpirationCallbackInfo { }

    public class CreateUserCallbackInfo
    {
        public Result ResultCode;
        public ProductUserId LocalUserId;
    }

    public delegate void OnLoginCallback(LoginCallbackInfo data);
    public delegate void OnLoginStatusChangedCallback(LoginStatusChangedCallbackInfo data);
    public delegate void OnAuthExpirationCallback(AuthExpirationCallbackInfo data);
    public delegate void OnCreateUserCallback(CreateUserCallbackInfo data);

    /// <summary>The local account's sessions do not expire, so no expiration is ever notified.</summary>
    public sealed class ConnectInterface
    {
        private readonly Listeners<OnLoginStatusChangedCallback> _statusListeners = new Listeners<OnLoginStatusChangedCallback>();

        /// <summary>
        /// Takes the Auth access token of the signed-in Epic account: its product user signs in, or
        /// InvalidUser with a continuance token when it has none yet.
        /// </summary>
        public void Login(LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            var info = new LoginCallbackInfo { ResultCode = Result.InvalidAuth };
            var fresh = false;
            if (Eos.AccessToken != null && options.Credentials.Token == Eos.AccessToken && options.Credentials.Type == ExternalCredentialType.Epic)
            {
                if (Eos.Account.ProductUserId == null)
                {
                    info.ResultCode = Result.InvalidUser;
                    info.ContinuanceToken = new ContinuanceToken(Eos.Account.AccountId);
                }
                else
                {
                    info.ResultCode = Result.Success;
                    fresh = SignIn(out info.LocalUserId);
                }
            }
            Eos.Queue(() =>
            {
                LoggingInterface.Info("Connect login: " + info.ResultCode);
                completionDelegate(info);
                if (fresh) NotifySignedIn(info.LocalUserId);
            });
        }

        public void CreateUser(CreateUserOptions options, object clientData, OnCreateUserCallback completionDelegate)
        {
            var info = new CreateUserCallbackInfo { ResultCode = Result.InvalidAuth };
            var fresh = false;
            if (options.ContinuanceToken != null && options.ContinuanceToken.AccountId == Eos.Account.AccountId && Eos.AccessToken != null)
            {
                Eos.Account.ProductUserId = Eos.Account.ProductUserId ?? Guid.NewGuid().ToString("N");
                Eos.SaveAccount();
                info.ResultCode = Result.Success;
                fresh = SignIn(out info.LocalUserId);
            }
            Eos.Queue(() =>
            {
                completionDelegate(info);
                if (fresh) NotifySignedIn(info.LocalUserId);
            });
        }

        /// <summary>Signs the account's product user in; true when it was not signed in before.</summary>
        private static bool SignIn(out ProductUserId user)
        {
            var wasSignedIn = Eos.ConnectUser != null;
            Eos.ConnectUser = user = new ProductUserId(Eos.Account.ProductUserId);
            return !wasSignedIn;
        }

        private void NotifySignedIn(ProductUserId user)
        {
            _statusListeners.Notify(l => l(new LoginStatusChangedCallbackInfo { LocalUserId = user, PreviousStatus = LoginStatus.NotLoggedIn, CurrentStatus = LoginStatus.LoggedIn }));
        }

        public ulong AddNotifyLoginStatusChanged(AddNotifyLoginStatusChangedOptions options, object clientData, OnLoginStatusChangedCallback notification)
        {
            return _statusListeners.Add(notification);
        }

        public void RemoveNotifyLoginStatusChanged(ulong inId) { _statusListeners.Remove(inId); }

        public ulong AddNotifyAuthExpiration(AddNotifyAuthExpirationOptions options, object clientData, OnAuthExpirationCallback notification)
        {
            return Eos.NextNotification();
        }

        public void RemoveNotifyAuthExpiration(ulong inId) { }
    }
}
