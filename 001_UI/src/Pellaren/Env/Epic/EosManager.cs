/*
 * Runs one persistent Unity object that wraps an Epic Online Services platform instance supplied
 * by a native plugin, ticks it, and drives a two-stage sign-in. Auth login uses an exchange code
 * from the command line, otherwise persistent auth, with the account portal as a single fallback.
 * Connect login then uses the Auth token and creates a Connect user when none exists. Outcomes are
 * reported through the UserInfoFetched and LoggedIn events. Stats are buffered and ingested
 * periodically or on request; stats, achievements and player-data file transfers need the product
 * user id that Connect login provides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Epic.OnlineServices;
using Epic.OnlineServices.Auth;
using Epic.OnlineServices.Achievements;
using Epic.OnlineServices.Connect;
using Epic.OnlineServices.Logging;
using Epic.OnlineServices.Platform;
using Epic.OnlineServices.UserInfo;
using Epic.OnlineServices.Stats;
using Epic.OnlineServices.PlayerDataStorage;
using UnityEngine;
using EosDeletePersistentAuthOptions = Epic.OnlineServices.Auth.DeletePersistentAuthOptions;
using LoginOptions = Epic.OnlineServices.Auth.LoginOptions;
using Credentials = Epic.OnlineServices.Auth.Credentials;
using LoginCallbackInfo = Epic.OnlineServices.Auth.LoginCallbackInfo;
using LoginStatusChangedCallbackInfo = Epic.OnlineServices.Auth.LoginStatusChangedCallbackInfo;
using AddNotifyLoginStatusChangedOptions = Epic.OnlineServices.Auth.AddNotifyLoginStatusChangedOptions;

namespace Pellaren.Env.Epic
{
    /// <summary>
    /// DisallowMultipleComponent only blocks a second manager on the same GameObject; Awake handles
    /// duplicates on other objects.
    /// </summary>
    [DisallowMultipleComponent]
    public class EosManager : MonoBehaviour
    {
        /// <summary>
        /// Returns the native platform handle that InitializePlatform wraps; IntPtr.Zero means no
        /// platform is available.
        /// </summary>
        [DllImport("EpicNativePlugin_x64")]
        private static extern IntPtr GetPlatformInterface();
        
        private static EosManager _instance;

        /// <summary>
        /// Set on application quit so that Instance returns null during shutdown instead of
        /// creating a new manager object.
        /// </summary>
        private static bool _quiting;

        public static EosManager Instance
        {
            get
            {
                // The object is created on demand. AddComponent runs Awake immediately, which
                // assigns _instance and initializes the platform before this getter returns.
                if (_instance == null && !_quiting)
                {
                    _instance = new GameObject("EOSManager").AddComponent<EosManager>();
                }
                return _instance;
            }
        }

        private void Awake()
        {
            // A second manager destroys its own object before creating a platform. Its OnDestroy
            // then sees a null _platform and leaves the shared one running.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;
            DontDestroyOnLoad(gameObject);
            InitializePlatform();
        }

        private void Update()
        {
            if (_platform != null)
            {
                // Ticks at most every 0.1 s of unscaled time, so a paused game or a zero time
                // scale still pumps the SDK; asynchronous callbacks run from Tick.
                if (_timeToTick < Time.unscaledTime)
                {
                    _timeToTick = Time.unscaledTime + 0.1f;
                    _platform.Tick();
                }
            }
            // Pending stats are flushed at most every 5 s. While there is no product user id,
            // SaveStats keeps them, so they are retried here until sign-in completes.
            if (_stats.Count > 0 && _timeToFlushStats < Time.unscaledTime)
            {
                _timeToFlushStats = Time.unscaledTime + 5f;
                SaveStats();
            }
        }

        private void OnApplicationQuit()
        {
            _quiting = true;
        }
        
        private void OnDestroy()
        {
            // Only the instance that owns a platform releases it and shuts down the SDK.
            if (_platform != null)
            {
                _platform.Release();
                PlatformInterface.Shutdown();
            }
        }

        private PlatformInterface _platform;
        
        private EpicAccountId _userAccountId;
        private UserInfoData _userInfo;
        private ProductUserId _productUserId;

        public bool Initialized => _platform != null;

        public event Action UserInfoFetched;
        public event Action<bool> LoggedIn;

        private double _timeToFlushStats;
        private readonly Dictionary<string, int> _stats = new Dictionary<string, int>();

        private double _timeToTick;

        private void InitializePlatform()
        {
			global::Epic.OnlineServices.Logging.LoggingInterface.SetLogLevel(LogCategory.AllCategories, LogLevel.Info);
			// Every SDK log message goes to the Unity console and is appended to eos-log.txt,
			// relative to the process working directory.
			global::Epic.OnlineServices.Logging.LoggingInterface.SetCallback((LogMessage message) =>
			{
				Debug.Log(message.Message);
				File.AppendAllText("eos-log.txt", $"{message.Message}\n");
			});
			
			Debug.Log("Initializing EOS platform with external plugin");

			var platformInstanceAddress = GetPlatformInterface();

			_platform = null;
			// A zero handle leaves _platform null, so Initialized stays false and no sign-in
			// starts.
			if (platformInstanceAddress != IntPtr.Zero)
			{
				_platform = new PlatformInterface(platformInstanceAddress);
			}

			if (_platform == null)
			{
				Debug.LogError("Failed to initialize EOS platform interface");
			}
			else
			{
				AuthLogin();
			}
        }

        /// <summary>
        /// Handles for SDK notifications. Null means not registered; they are kept so each handler
        /// is registered once and can be removed on logout.
        /// </summary>
        private ulong? _notifyLoginStatusChangedId;
        private ulong? _connectNotifyLoginStatusChangedId;
        private ulong? _connectNotifyAuthExpirationId;

        private void AuthLogin()
        {
            var authPassword = string.Empty;
            // The prefix match is case-insensitive but the value keeps its case:
            // "-auth_password=AbC" gives "AbC". Only the first matching argument is used.
            var args = Environment.GetCommandLineArgs();
            foreach (var i in args)
            {
                if (i.ToUpper().StartsWith("-AUTH_PASSWORD="))
                {
                    authPassword = i.Substring("-AUTH_PASSWORD=".Length);
                    break;
                }
            }
            
            // With no exchange code, login tries the stored persistent credentials; otherwise the
            // code is sent as an ExchangeCode token with an empty Id.
            if (authPassword == string.Empty)
            {
                var loginOptions = new LoginOptions
                {
                    Credentials = new Credentials()
                    {
                        Type = LoginCredentialType.PersistentAuth,
                    },
                };

				_platform.GetAuthInterface().Login(loginOptions, null, AuthLoginCallback);
            }
            else
            {
                var loginOptions = new LoginOptions
                {
                    Credentials = new Credentials()
                    {
                        Id = "",
                        Token = authPassword,
                        Type = LoginCredentialType.ExchangeCode
                    }
                };

				_platform.GetAuthInterface().Login(loginOptions, null, AuthLoginCallback);
            }
        }

        private void AuthLoginCallback(LoginCallbackInfo cb)
        {
            Debug.Log("EOS Auth login result = " + cb.ResultCode);
            if (cb.ResultCode == Result.Success)
            {
                // The status handler is registered only once across repeated logins. A returned 0
                // counts as failed registration and leaves the field unset, so a later successful
                // login tries again.
                if (!_notifyLoginStatusChangedId.HasValue)
                {
                    var addNotifyLoginStatusChangedOptions = new AddNotifyLoginStatusChangedOptions();
                    var notifyLoginStatusChangedId = _platform.GetAuthInterface().AddNotifyLoginStatusChanged(addNotifyLoginStatusChangedOptions, null, OnLoginStatusChanged);
                    if (notifyLoginStatusChangedId != 0)
                    {
                        _notifyLoginStatusChangedId = notifyLoginStatusChangedId;
                    }
                }
                OnAuthLogIn(cb.LocalUserId);
            }
            else if (Common.IsOperationComplete(cb.ResultCode))
            {
                // Expired or invalid stored credentials are deleted so that later persistent
                // logins do not reuse them.
                if (cb.ResultCode == Result.AuthExpired || cb.ResultCode == Result.InvalidAuth)
                {
                    var options = new EosDeletePersistentAuthOptions();

					_platform.GetAuthInterface().DeletePersistentAuth(options, null, (dcb) =>
					{
						Debug.Log("OnDeletePersistentAuth " + dcb.ResultCode);
					});
                }

                // ClientData separates the first attempt (null) from the account portal retry
                // tagged "fallback". A failed persistent or exchange-code login therefore opens
                // the portal once, and if that also fails, the else branch signs out and raises
                // UserInfoFetched with no account.
                if (null == cb.ClientData)
                {
                    var loginOptions = new LoginOptions()
                    {
                        Credentials = new Credentials()
                        {
                            Type = LoginCredentialType.AccountPortal
                        }
                    };

					_platform.GetAuthInterface().Login(loginOptions, "fallback", AuthLoginCallback);
                }
                else
                {
                    Debug.LogWarning("Failed to log in: " + cb.ResultCode);

                    OnConnectLogOut();
                    _userAccountId = null;
                    UserInfoFetched?.Invoke();
                }
            }
        }

        private void OnLoginStatusChanged(LoginStatusChangedCallbackInfo cb)
        {
            // Reacts only when the current account moves from LoggedIn to NotLoggedIn. The handler
            // unregisters itself, so the next successful login registers it again.
            if (_userAccountId == cb.LocalUserId && cb.PrevStatus == LoginStatus.LoggedIn && cb.CurrentStatus == LoginStatus.NotLoggedIn)
            {
                if (_notifyLoginStatusChangedId.HasValue)
                {
					_platform.GetAuthInterface().RemoveNotifyLoginStatusChanged(_notifyLoginStatusChangedId.Value);
                    _notifyLoginStatusChangedId = null;
                }

                OnConnectLogOut();
                _userAccountId = null;
            }
        }

        private void OnAuthLogIn(EpicAccountId localUserId)
        {
            // Starts the user info query and the Connect login together; neither waits for the
            // other.
            _userAccountId = localUserId;
            Debug.Log("EOS User account id = " + _userAccountId);

            QueryUserInfo();
            ConnectLogin();
        }

        private void QueryUserInfo()
        {
            var options = new QueryUserInfoOptions
            {
                LocalUserId = _userAccountId,
                TargetUserId = _userAccountId,
            };

			_platform.GetUserInfoInterface().QueryUserInfo(options, null, UserInfoCallback);
        }

        private void UserInfoCallback(QueryUserInfoCallbackInfo cb)
        {
            Debug.Log("EOS User info query result = " + cb.ResultCode);
            // On failure _userInfo is left unchanged and UserInfoFetched is not raised.
            if (cb.ResultCode == Result.Success)
            {
                OnUserInfoQueried();
            }
        }

        private void OnUserInfoQueried()
        {
            var options = new CopyUserInfoOptions
            {
                LocalUserId = _userAccountId,
                TargetUserId = _userAccountId
            };
			// The copied info supplies PreferredLanguage to LocaleId.
			_platform.GetUserInfoInterface().CopyUserInfo(options, out _userInfo);

            UserInfoFetched?.Invoke();
        }

        private void ConnectLogin()
        {
			// Connect login reuses the Auth access token. OnConnectAuthExpiration calls this again
			// to refresh the Connect session with a newly copied token.
			_platform.GetAuthInterface().CopyUserAuthToken(new CopyUserAuthTokenOptions(), _userAccountId, out var userAuthToken);

            var loginOptions = new global::Epic.OnlineServices.Connect.LoginOptions
            {
                Credentials = new global::Epic.OnlineServices.Connect.Credentials
                {
                    Token = userAuthToken.AccessToken,
                    Type = ExternalCredentialType.Epic
                }
            };
			_platform.GetConnectInterface().Login(loginOptions, null, ConnectLoginCallback);
        }

        private void ConnectLoginCallback(global::Epic.OnlineServices.Connect.LoginCallbackInfo cb)
        {
            Debug.Log("EOS Connect login result = " + cb.ResultCode);

            if (cb.ResultCode == Result.Success)
            {
                // Uses the same register-once pattern as Auth. A 0 handle leaves the field null so
                // a later login retries the registration.
                if (!_connectNotifyLoginStatusChangedId.HasValue)
                {
                    var addNotifyLoginStatusChangedOptions = new global::Epic.OnlineServices.Connect.AddNotifyLoginStatusChangedOptions();
                    var notifyLoginStatusChangedId = _platform.GetConnectInterface().AddNotifyLoginStatusChanged(addNotifyLoginStatusChangedOptions, null, OnConnectLoginStatusChanged);
                    if (notifyLoginStatusChangedId != 0)
                    {
                        _connectNotifyLoginStatusChangedId = notifyLoginStatusChangedId;
                    }
                }

                if (!_connectNotifyAuthExpirationId.HasValue)
                {
                    var addNotifyAuthExpirationOptions = new AddNotifyAuthExpirationOptions();
                    var notifyLoginStatusChangedId = _platform.GetConnectInterface().AddNotifyAuthExpiration(addNotifyAuthExpirationOptions, null, OnConnectAuthExpiration);
                    if (notifyLoginStatusChangedId != 0)
                    {
                        _connectNotifyAuthExpirationId = notifyLoginStatusChangedId;
                    }
                }

                OnConnectLogIn(cb.LocalUserId);
                return;
            }
            
            // InvalidUser means no product user exists yet for this account; the continuance token
            // lets CreateUser make one and finish the login.
            if (cb.ResultCode == Result.InvalidUser)
            {
                CreateConnectUser(cb.ContinuanceToken);
                return;
            }
            else if (Common.IsOperationComplete(cb.ResultCode))
            {
                OnConnectLogOut();
            }
        }

        private void OnConnectLoginStatusChanged(global::Epic.OnlineServices.Connect.LoginStatusChangedCallbackInfo cb)
        {
            // On a real logout of the current product user, both Connect notifications are removed
            // so the next successful login registers them again.
            if (_productUserId == cb.LocalUserId && cb.PreviousStatus == LoginStatus.LoggedIn && cb.CurrentStatus == LoginStatus.NotLoggedIn)
            {
                if (_connectNotifyLoginStatusChangedId.HasValue)
                {
					_platform.GetConnectInterface().RemoveNotifyLoginStatusChanged(_connectNotifyLoginStatusChangedId.Value);
                    _connectNotifyLoginStatusChangedId = null;
                }

                if (_connectNotifyAuthExpirationId.HasValue)
                {
					_platform.GetConnectInterface().RemoveNotifyAuthExpiration(_connectNotifyAuthExpirationId.Value);
                    _connectNotifyAuthExpirationId = null;
                }

                OnConnectLogOut();
            }
        }

        private void OnConnectAuthExpiration(AuthExpirationCallbackInfo a)
        {
            ConnectLogin();
        }

        private void CreateConnectUser(ContinuanceToken continuanceToken)
        {
            var cuo = new global::Epic.OnlineServices.Connect.CreateUserOptions
            {
                ContinuanceToken = continuanceToken,
            };

			_platform.GetConnectInterface().CreateUser(cuo, null, CreateUserCallback);
        }

        private void CreateUserCallback(CreateUserCallbackInfo cb)
        {
            Debug.Log("EOS Create user result = " + cb.ResultCode);

            if (cb.ResultCode == Result.Success)
            {
                OnConnectLogIn(cb.LocalUserId);
                return;
            }

            // A completed failure to create the user ends in the signed-out state.
            if (Common.IsOperationComplete(cb.ResultCode))
            {
                OnConnectLogOut();
            }
        }

        /// <summary>
        /// Setting the product user id is what enables stats, achievements and file transfers.
        /// LoggedIn(true) is raised before the stats query starts.
        /// </summary>
        private void OnConnectLogIn(ProductUserId localUserId)
        {
            _productUserId = localUserId;

            _productUserId.ToString(out var productUserId);
            Debug.Log("Logged in. Product user id = " + productUserId);
            LoggedIn?.Invoke(true);

            QueryStats();
        }

        private void OnConnectLogOut()
        {
            _productUserId = null;
            LoggedIn?.Invoke(false);
        }

        private void QueryStats()
        {
            var queryStatsOptions = new QueryStatsOptions
            {
                LocalUserId = _productUserId,
                TargetUserId = _productUserId,
            };
			_platform.GetStatsInterface().QueryStats(queryStatsOptions, null, QueryStatsCallback);
        }

        private void QueryStatsCallback(OnQueryStatsCompleteCallbackInfo cb)
        {
            // The query result is only logged; nothing here reads the returned stat values.
            Debug.Log("EOS Query stats result = " + cb.ResultCode);
        }

        /// <summary>
        /// Non-positive deltas are ignored. Positive deltas accumulate until the next flush:
        /// pending 2 plus delta 3 ingests 5.
        /// </summary>
        public void StatAdd(string stat, int delta)
        {
            if (delta > 0)
            {
                _stats.TryGetValue(stat, out var value);
                _stats[stat] = value + delta;
            }
        }

        /// <summary>
        /// Keeps the larger of the pending value and the new one: pending 7 with value 4 stays 7.
        /// With nothing pending the comparison is against 0, so a value of -3 stores 0.
        /// </summary>
        public void StatSet(string stat, int value)
        {
            _stats.TryGetValue(stat, out var v);
            _stats[stat] = Math.Max(value, v);
        }

        public void SaveStats()
        {
            // Does nothing without a product user id or pending stats, and pending values are kept
            // for a later call.
            if (_productUserId != null && _stats.Count > 0)
            {
                var ingestStatOptions = new IngestStatOptions()
                {
                    LocalUserId = _productUserId,
                    TargetUserId = _productUserId,
                    Stats = _stats.Select(it => new IngestData()
                    {
                        StatName = it.Key,
                        IngestAmount = it.Value,
                    }).ToArray()
                };
                
                _platform.GetStatsInterface().IngestStat(ingestStatOptions, null, it =>
                {
                    if (Result.Success != it.ResultCode && Common.IsOperationComplete(it.ResultCode))
                    {
                        Debug.LogError($"EOS ingesting stat failed: {it.ResultCode}");
                    }
                });
                
                // Pending stats are cleared as soon as the request is issued, without waiting for
                // the result. A failed ingest is only logged.
                _stats.Clear();
            }
        }

        public void Achieve(string achievement)
        {
            // Before Connect login the unlock is dropped, not queued.
            if (_productUserId != null)
            {
                var unlockOptions = new UnlockAchievementsOptions()
                {
                    AchievementIds = new[]{achievement},
                    UserId = _productUserId
                };
                
                _platform.GetAchievementsInterface().UnlockAchievements(unlockOptions, null, cb =>
                {
                    if (Result.Success != cb.ResultCode && Common.IsOperationComplete(cb.ResultCode))
                    {
                        Debug.LogError($"EOS unlocking achievement failed: {cb.ResultCode}");
                    }
                });
            }
        }

        /// <summary>
        /// Maps the profile's preferred language code to the Steam language code that the locale
        /// tables hold as STEAM_ID; unknown codes, or no user info yet, give an empty string.
        /// </summary>
        public string LocaleId
        {
            get
            {
                var localeMap = new Dictionary<string, string>
                {
                    { "en", "english" },
                    { "ru", "russian" },
                    { "de", "german" },
                    { "fr", "french" },
                    { "it", "italian" },
                    { "pl", "polish" },
                    { "es", "spanish" },
                    { "cs", "czech" },
                    { "pt", "brazilian" },
                    { "ro", "romanian" },
                    { "zh", "schinese" },
                    { "ja", "japanese" },
                    { "tr", "turkish" },
                };

                if (_userInfo != null && _userInfo.PreferredLanguage != null && localeMap.TryGetValue(_userInfo.PreferredLanguage, out var v))
                {
                    return v;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// When there is no platform, no product user id or no storage interface, the callback runs
        /// synchronously with null. Otherwise it runs later from ReadFileCompleteCallback.
        /// </summary>
        public void DownloadFile(string fileName, Action<byte[]> callback)
        {
            if (_platform != null && _productUserId != null)
            {
                var playerDataStorage = _platform.GetPlayerDataStorageInterface();
                if (playerDataStorage != null)
                {
                    var readFileOptions = new ReadFileOptions()
                    {
                        Filename = fileName,
                        LocalUserId = _productUserId,
                        ReadChunkLengthBytes = 1024 * 1024 * 8,
                        ReadFileDataCallback = ReadFileDataChunk
                    };
                    playerDataStorage.ReadFile(readFileOptions, new ReadingFile()
                    {
                        Callback = callback
                    }, ReadFileCompleteCallback);
                    return;
                }
            }
            
            callback(null);
        }

        /// <summary>
        /// A per-download state object passed as ClientData. It carries the caller's callback and
        /// collects the bytes from every chunk.
        /// </summary>
        private class ReadingFile
        {
            public Action<byte[]> Callback;
            public readonly List<byte> Data = new List<byte>();
        }

        private ReadResult ReadFileDataChunk(ReadFileDataCallbackInfo cb)
        {
            ((ReadingFile) cb.ClientData).Data.AddRange(cb.DataChunk);
            // Always asks for more, so the whole file is assembled in memory before completion.
            return ReadResult.ContinueReading;
        }

        private void ReadFileCompleteCallback(ReadFileCallbackInfo cb)
        {
            Debug.Log("EOS Read file result = " + cb.ResultCode);
            var readingFile = ((ReadingFile) cb.ClientData);
            // Success hands over all collected bytes as one array; any other result gives the
            // caller null.
            if (cb.ResultCode == Result.Success)
            {
                readingFile.Callback(readingFile.Data.ToArray());
            }
            else
            {
                readingFile.Callback(null);
            }
        }

        public void UploadFile(string fileName, byte[] data)
        {
            Debug.Log("EOS UploadFile() - begin");
            // If not signed in, nothing is uploaded and the caller is not notified.
            if (_platform != null && _productUserId != null)
            {
                Debug.Log("EOS Preparing to upload file " + fileName + " " + data.Length + " bytes");
                var playerDataStorage = _platform.GetPlayerDataStorageInterface();
                if (playerDataStorage != null)
                {
                    Debug.Log("EOS UploadFile() - call write");
                    playerDataStorage.WriteFile(new WriteFileOptions()
                    {
                        Filename = fileName,
                        LocalUserId = _productUserId,
                        ChunkLengthBytes = 1024 * 1024 * 8,
                        WriteFileDataCallback = WriteFileData
                    }, new WritingFile()
                    {
                        Data  = data
                    }, WriteFileComplete);
                }
            } 
            Debug.Log("EOS UploadFile() - end"); 
        }

        /// <summary>
        /// Per-upload state passed as ClientData. Offset records how much of Data the SDK has
        /// already received.
        /// </summary>
        private class WritingFile
        {
            public byte[] Data;
            public int Offset;
        }

        private WriteResult WriteFileData(WriteFileDataCallbackInfo cb, out byte[] buf)
        {
            Debug.Log("EOS writing file data = " + cb.GetResultCode());
            var writingFile = (WritingFile) cb.ClientData;
            // Each call copies the smaller of the SDK buffer size and the remaining bytes. For 20
            // MiB with 8 MiB buffers that is 8, 8, then 4, and the third call returns
            // CompleteRequest. Empty data copies 0 bytes and completes on the first call.
            var len = Math.Min(cb.DataBufferLengthBytes, writingFile.Data.Length - writingFile.Offset);
            Debug.Log("EOS UploadFile() - len = " + len);
            buf = new byte[len];
            Array.Copy(writingFile.Data, writingFile.Offset, buf, 0, len);
            writingFile.Offset += (int)len;
            Debug.Log("EOS UploadFile() - end"); 
            if (writingFile.Offset >= writingFile.Data.Length)
            {
                return WriteResult.CompleteRequest;
            }
            return WriteResult.ContinueWriting;
        }

        private void WriteFileComplete(WriteFileCallbackInfo cb)
        {
            // The final write result is only logged; UploadFile's caller gets no completion
            // signal.
            Debug.Log("EOS Write file result = " + cb.ResultCode);
        }
    }
}
