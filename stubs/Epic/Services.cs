// Stand-in for the UserInfo, Stats, Achievements and PlayerDataStorage interfaces of the Epic
// Online Services C# SDK, answering for the local account (see Eos.cs). There is no developer
// portal here to say how each stat aggregates, so every stat keeps both the sum and the largest
// of the amounts ingested.
using System;
using System.IO;

namespace Epic.OnlineServices.UserInfo
{
    public class QueryUserInfoOptions
    {
        public EpicAccountId LocalUserId;
        public EpicAccountId TargetUserId;
    }

    public class CopyUserInfoOptions
    {
        public EpicAccountId LocalUserId;
        public EpicAccountId TargetUserId;
    }

    public class QueryUserInfoCallbackInfo { public Result ResultCode; }
    public class QueryUserInfoByDisplayNameCallbackInfo { }
    public class QueryUserInfoByExternalAccountCallbackInfo { }

    public class UserInfoData { public string PreferredLanguage; }

    /// <summary>Only the signed-in account is known; its info can be copied once it was queried.</summary>
    public sealed class UserInfoInterface
    {
        private bool _queried;

        public void QueryUserInfo(QueryUserInfoOptions options, object clientData, OnQueryUserInfoCallback completionDelegate)
        {
            var ok = options.LocalUserId != null && options.LocalUserId == Eos.SignedIn && options.TargetUserId == options.LocalUserId;
            _queried |= ok;
            Eos.Queue(() => completionDelegate(new QueryUserInfoCallbackInfo { ResultCode = ok ? Result.Success : Result.InvalidUser }));
        }

        public Result CopyUserInfo(CopyUserInfoOptions options, out UserInfoData outUserInfo)
        {
            outUserInfo = null;
            if (!_queried || options.TargetUserId == null || options.TargetUserId != Eos.SignedIn) return Result.NotFound;
            outUserInfo = new UserInfoData { PreferredLanguage = Eos.Account.PreferredLanguage };
            return Result.Success;
        }
    }
}

namespace Epic.OnlineServices.Stats
{
    public class QueryStatsOptions
    {
        public ProductUserId LocalUserId;
        public ProductUserId TargetUserId;
    }

    public class IngestData
    {
        public string StatName;
        public int IngestAmount;
    }

    public class IngestStatOptions
    {
        public ProductUserId LocalUserId;
        public ProductUserId TargetUserId;
        public IngestData[] Stats;
    }

    public class OnQueryStatsCompleteCallbackInfo { public Result ResultCode; }
    public class IngestStatCompleteCallbackInfo { public Result ResultCode; }

    public sealed class StatsInterface
    {
        public void QueryStats(QueryStatsOptions options, object clientData, OnQueryStatsCompleteCallback completionDelegate)
        {
            var ok = Eos.IsConnectUser(options.LocalUserId) && options.TargetUserId == options.LocalUserId;
            Eos.Queue(() => completionDelegate(new OnQueryStatsCompleteCallbackInfo { ResultCode = ok ? Result.Success : Result.InvalidUser }));
        }

        public void IngestStat(IngestStatOptions options, object clientData, OnIngestStatCompleteCallback completionDelegate)
        {
            var ok = Eos.IsConnectUser(options.LocalUserId) && options.TargetUserId == options.LocalUserId;
            if (ok)
            {
                var file = Path.Combine(options.LocalUserId.ToString(), "progress.json");
                var progress = Eos.Load<ProgressFile>(file);
                foreach (var s in options.Stats)
                {
                    progress.StatSums.TryGetValue(s.StatName, out var sum);
                    progress.StatSums[s.StatName] = sum + s.IngestAmount;
                    progress.StatMaxima[s.StatName] = progress.StatMaxima.TryGetValue(s.StatName, out var max) ? Math.Max(max, s.IngestAmount) : s.IngestAmount;
                }
                Eos.Save(file, progress);
            }
            Eos.Queue(() => completionDelegate(new IngestStatCompleteCallbackInfo { ResultCode = ok ? Result.Success : Result.InvalidUser }));
        }
    }
}

namespace Epic.OnlineServices.Achievements
{
    public class UnlockAchievementsOptions
    {
        public ProductUserId UserId;
        public string[] AchievementIds;
    }

    public class OnUnlockAchievementsCompleteCallbackInfo { public Result ResultCode; }

    public delegate void OnUnlockAchievementsCompleteCallback(OnUnlockAchievementsCompleteCallbackInfo data);

    public sealed class AchievementsInterface
    {
        /// <summary>An achievement keeps the time it was first unlocked.</summary>
        public void UnlockAchievements(UnlockAchievementsOptions options, object clientData, OnUnlockAchievementsCompleteCallback completionDelegate)
        {
            var ok = Eos.IsConnectUser(options.UserId);
            if (ok)
            {
                var file = Path.Combine(options.UserId.ToString(), "progress.json");
                var progress = Eos.Load<ProgressFile>(file);
                foreach (var id in options.AchievementIds) progress.Achievements.TryAdd(id, DateTime.UtcNow);
                Eos.Save(file, progress);
            }
            Eos.Queue(() => completionDelegate(new OnUnlockAchievementsCompleteCallbackInfo { ResultCode = ok ? Result.Success : Result.InvalidUser }));
        }
    }
}

namespace Epic.OnlineServices.PlayerDataStorage
{
    public enum ReadResult { ContinueReading = 1 }

    public enum WriteResult { ContinueWriting = 1, CompleteRequest }

    public class ReadFileDataCallbackInfo
    {
        public object ClientData;
        public byte[] DataChunk;
    }

    public class ReadFileCallbackInfo
    {
        public Result ResultCode;
        public object ClientData;
    }

    public class WriteFileDataCallbackInfo
    {
        public object ClientData;
        public uint DataBufferLengthBytes;
        /// <summary>A data request is not a completion, so it carries no result code.</summary>
        public Result? GetResultCode() { return null; }
    }

    public class WriteFileCallbackInfo { public Result ResultCode; }

    public delegate ReadResult OnReadFileDataCallback(ReadFileDataCallbackInfo data);
    public delegate void OnReadFileCompleteCallback(ReadFileCallbackInfo data);
    public delegate WriteResult OnWriteFileDataCallback(WriteFileDataCallbackInfo data, out byte[] outDataBuffer);
    public delegate void OnWriteFileCompleteCallback(WriteFileCallbackInfo data);

    public class ReadFileOptions
    {
        public ProductUserId LocalUserId;
        public string Filename;
        public uint ReadChunkLengthBytes;
        public OnReadFileDataCallback ReadFileDataCallback;
    }

    public class WriteFileOptions
    {
        public ProductUserId LocalUserId;
        public string Filename;
        public uint ChunkLengthBytes;
        public OnWriteFileDataCallback WriteFileDataCallback;
    }

    /// <summary>
    /// Files of the signed-in product user, in the folder storage/ of its data. A transfer runs on
    /// the next Tick: its chunks, then its completion; a read whose data callback does not ask to
    /// go on is cancelled.
    /// </summary>
    public sealed class PlayerDataStorageInterface
    {
        private static string PathOf(ProductUserId user, string name)
        {
            return Path.Combine(Eos.Folder(Path.Combine(user.ToString(), "storage")), name);
        }

        public void ReadFile(ReadFileOptions options, object clientData, OnReadFileCompleteCallback completionDelegate)
        {
            Eos.Queue(() =>
            {
                var info = new ReadFileCallbackInfo { ClientData = clientData, ResultCode = Result.InvalidUser };
                if (Eos.IsConnectUser(options.LocalUserId))
                {
                    var path = PathOf(options.LocalUserId, options.Filename);
                    info.ResultCode = File.Exists(path) ? Result.Success : Result.NotFound;
                    var data = info.ResultCode == Result.Success ? File.ReadAllBytes(path) : new byte[0];
                    var chunk = (int)Math.Max(1, options.ReadChunkLengthBytes);
                    for (var at = 0; at < data.Length && info.ResultCode == Result.Success; at += chunk)
                    {
                        var part = data.AsSpan(at, Math.Min(chunk, data.Length - at)).ToArray();
                        if (options.ReadFileDataCallback(new ReadFileDataCallbackInfo { ClientData = clientData, DataChunk = part }) != ReadResult.ContinueReading)
                            info.ResultCode = Result.Canceled;
                    }
                }
                completionDelegate(info);
            });
        }

        public void WriteFile(WriteFileOptions options, object clientData, OnWriteFileCompleteCallback completionDelegate)
        {
            Eos.Queue(() =>
            {
                var info = new WriteFileCallbackInfo { ResultCode = Result.InvalidUser };
                if (Eos.IsConnectUser(options.LocalUserId))
                {
                    var data = new MemoryStream();
                    WriteResult step;
                    do
                    {
                        step = options.WriteFileDataCallback(new WriteFileDataCallbackInfo { ClientData = clientData, DataBufferLengthBytes = options.ChunkLengthBytes }, out var buffer);
                        if (buffer != null) data.Write(buffer, 0, (int)Math.Min(buffer.Length, options.ChunkLengthBytes));
                    } while (step == WriteResult.ContinueWriting);
                    var path = PathOf(options.LocalUserId, options.Filename);
                    File.WriteAllBytes(path + ".tmp", data.ToArray());
                    File.Move(path + ".tmp", path, true);
                    info.ResultCode = Result.Success;
                }
                completionDelegate(info);
            });
        }
    }
}
