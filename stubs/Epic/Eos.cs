// Stand-in for the Epic Online Services C# SDK (the class-based API: options objects, a
// clientData argument, callbacks delivered by PlatformInterface.Tick) as EosManager uses it:
// the root types, the platform, logging, and the local account behind Auth and Connect.
// State lives under EosStandIn.DataFolder/eos (the host sets DataFolder; by default it is the
// environment variable GAME_DATA_DIR, else a folder "game-data" in the temp folder):
//   account.json             the local Epic account (made on first use), its stored persistent
//                            login and its product user id once Connect made one
//   <product user>/progress.json   ingested stats and unlocked achievements
//   <product user>/storage/  Player Data Storage files
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Epic.OnlineServices
{
    public static class EosStandIn
    {
        private static string _dataFolder;

        public static string DataFolder
        {
            get
            {
                return _dataFolder ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR") ??
                       Path.Combine(Path.GetTempPath(), "game-data");
            }
            set { _dataFolder = value; Eos.Account = null; }
        }
    }

    public enum Result
    {
        Success,
        NotFound,
        InvalidAuth,
        AuthExpired,
        InvalidUser,
        Canceled,
        OperationWillRetry,
    }

    public static class Common
    {
        /// <summary>False only while the SDK will retry the operation by itself.</summary>
        public static bool IsOperationComplete(Result result) { return result != Result.OperationWillRetry; }
    }

    public enum ExternalCredentialType { Epic }

    public enum LoginStatus { NotLoggedIn, LoggedIn }

    /// <summary>An id the SDK hands out; two ids of one kind are equal when their values are.</summary>
    public abstract class Handle
    {
        internal readonly string Value;
        internal Handle(string value) { Value = value; }
        public override string ToString() { return Value; }
        public override bool Equals(object obj) { return obj is Handle o && o.GetType() == GetType() && o.Value == Value; }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public static bool operator ==(Handle a, Handle b) { return Equals(a, b); }
        public static bool operator !=(Handle a, Handle b) { return !Equals(a, b); }
    }

    public sealed class EpicAccountId : Handle { internal EpicAccountId(string value) : base(value) { } }

    public sealed class ProductUserId : Handle
    {
        internal ProductUserId(string value) : base(value) { }
        public Result ToString(out string outBuffer) { outBuffer = Value; return Result.Success; }
    }

    /// <summary>Lets Connect make a product user for the Epic account it was given for.</summary>
    public sealed class ContinuanceToken
    {
        internal readonly string AccountId;
        internal ContinuanceToken(string accountId) { AccountId = accountId; }
    }

    internal class AccountFile
    {
        public string AccountId;
        public string PreferredLanguage = "en";
        public bool PersistentAuth;
        public string ProductUserId;
    }

    internal class ProgressFile
    {
        public Dictionary<string, long> StatSums = new Dictionary<string, long>();
        public Dictionary<string, int> StatMaxima = new Dictionary<string, int>();
        public Dictionary<string, DateTime> Achievements = new Dictionary<string, DateTime>();
    }

    /// <summary>The callbacks an AddNotify call registered, by the id it gave them.</summary>
    internal sealed class Listeners<T>
    {
        private readonly Dictionary<ulong, T> _all = new Dictionary<ulong, T>();
        internal ulong Add(T callback) { var id = Eos.NextNotification(); _all[id] = callback; return id; }
        internal void Remove(ulong id) { _all.Remove(id); }
        internal void Notify(Action<T> call) { foreach (var l in new List<T>(_all.Values)) call(l); }
    }

    /// <summary>The local account, the signed-in sessions and the callbacks waiting for Tick.</summary>
    internal static class Eos
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        private static readonly List<Action> Pending = new List<Action>();
        private static ulong _nextNotification = 1;
        private static AccountFile _account;

        /// <summary>The Auth access token while the Epic account is signed in, else null.</summary>
        internal static string AccessToken;
        internal static ProductUserId ConnectUser;

        internal static AccountFile Account
        {
            get
            {
                if (_account != null) return _account;
                _account = Load<AccountFile>("account.json");
                if (_account.AccountId == null)
                {
                    _account.AccountId = Guid.NewGuid().ToString("N");
                    SaveAccount();
                }
                return _account;
            }
            set { _account = value; AccessToken = null; ConnectUser = null; }
        }

        internal static EpicAccountId SignedIn { get { return AccessToken == null ? null : new EpicAccountId(Account.AccountId); } }

        internal static bool IsConnectUser(ProductUserId id) { return ConnectUser != null && ConnectUser == id; }

        internal static string Folder(string name)
        {
            var dir = Path.Combine(EosStandIn.DataFolder, "eos", name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static T Load<T>(string file) where T : new()
        {
            var path = Path.Combine(Folder(""), file);
            // An unreadable file counts as absent.
            try { return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Json) : new T(); }
            catch (JsonException) { return new T(); }
        }

        internal static void Save<T>(string file, T value)
        {
            var path = Path.Combine(Folder(""), file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(value, Json));
            File.Move(path + ".tmp", path, true);
        }

        internal static void SaveAccount() { Save("account.json", _account); }

        internal static ulong NextNotification() { return _nextNotification++; }

        internal static void Queue(Action callback) { Pending.Add(callback); }

        /// <summary>Runs what was queued before this call; what the callbacks queue waits for the next Tick.</summary>
        internal static void Tick()
        {
            var now = Pending.ToArray();
            Pending.Clear();
            foreach (var cb in now) cb();
        }

        internal static void Clear() { Pending.Clear(); }
    }
}

namespace Epic.OnlineServices.Platform
{
    using Epic.OnlineServices.Achievements;
    using Epic.OnlineServices.Auth;
    using Epic.OnlineServices.Connect;
    using Epic.OnlineServices.PlayerDataStorage;
    using Epic.OnlineServices.Stats;
    using Epic.OnlineServices.UserInfo;

    /// <summary>The local platform, whose handle the native plugin's stand-in (stubs/EpicNative) hands out.</summary>
    public sealed class PlatformInterface
    {
        private readonly AuthInterface _auth = new AuthInterface();
        private readonly ConnectInterface _connect = new ConnectInterface();
        private readonly UserInfoInterface _userInfo = new UserInfoInterface();
        private readonly StatsInterface _stats = new StatsInterface();
        private readonly AchievementsInterface _achievements = new AchievementsInterface();
        private readonly PlayerDataStorageInterface _playerDataStorage = new PlayerDataStorageInterface();
        private bool _released;

        public PlatformInterface(IntPtr innerHandle) { }

        public void Tick()
        {
            if (!_released) Eos.Tick();
        }

        public void Release() { _released = true; }

        /// <summary>Drops what was not delivered and signs the local account out.</summary>
        public static Result Shutdown()
        {
            Eos.Clear();
            Eos.AccessToken = null;
            Eos.ConnectUser = null;
            return Result.Success;
        }

        public AuthInterface GetAuthInterface() { return _auth; }
        public ConnectInterface GetConnectInterface() { return _connect; }
        public UserInfoInterface GetUserInfoInterface() { return _userInfo; }
        public StatsInterface GetStatsInterface() { return _stats; }
        public AchievementsInterface GetAchievementsInterface() { return _achievements; }
        public PlayerDataStorageInterface GetPlayerDataStorageInterface() { return _playerDataStorage; }
    }
}

namespace Epic.OnlineServices.Logging
{
    public enum LogCategory { AllCategories }

    public enum LogLevel { Off, Info }

    public class LogMessage
    {
        public string Message;
    }

    public delegate void LogMessageFunc(LogMessage message);

    public static class LoggingInterface
    {
        private static LogLevel _level = LogLevel.Off;
        private static LogMessageFunc _callback;

        public static Result SetLogLevel(LogCategory category, LogLevel level)
        {
            _level = level;
            return Result.Success;
        }

        public static Result SetCallback(LogMessageFunc callback)
        {
            _callback = callback;
            return Result.Success;
        }

        internal static void Info(string message)
        {
            if (_level >= LogLevel.Info && _callback != null) _callback(new LogMessage { Message = message });
        }
    }
}
