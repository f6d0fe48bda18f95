// Stand-in for the game's score server, the backend Client.HighScores talks to (its URL constant),
// on loopback:
//   POST hs       a score as JSON {ID, Level, Value, Funds, Realtime, Hash, SteamID, StarMask};
//                 kept as the player's best for the level (least time, most funds, least real
//                 time) when its Hash checks out; answers {status, registration_required}, the
//                 latter true while a Steam user has no Discord account linked
//   POST discord  {steam_id, discord_id}: links the two; answers {status}
//   GET  histo    {Levels: [...]}: per level, ten-bucket histograms of the players' bests between
//                 the least and the largest of them, for time, funds and real time
// The game's requests reach it through the engine stand-in's host mapping, e.g.
// GAME_HOST_MAP=scores.backend.example:8080=127.0.0.1:<Port>. With a file given, what was posted
// is kept in it across runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace ScoreServer
{
    public sealed class ScoreBackend : IDisposable
    {
        private const int Buckets = 10;
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

        private class Score
        {
            public string ID, Level, SteamID;
            public long Value, Funds, Realtime, Hash;
            public int StarMask;
        }

        private class Registration
        {
            public string steam_id, discord_id;
        }

        private class State
        {
            /// <summary>Level, then player id: the player's best result.</summary>
            public Dictionary<string, Dictionary<string, Score>> Best = new Dictionary<string, Dictionary<string, Score>>();
            /// <summary>Steam id to Discord id.</summary>
            public Dictionary<string, string> Discord = new Dictionary<string, string>();
        }

        private readonly object _lock = new object();
        private readonly string _file;
        private readonly State _state;
        private HttpListener _listener;

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <param name="port">0 picks a free port.</param>
        /// <param name="file">Where to keep what was posted; null keeps it in memory only.</param>
        public ScoreBackend(int port = 0, string file = null)
        {
            Port = port;
            _file = file;
            _state = file != null && File.Exists(file) ? JsonSerializer.Deserialize<State>(File.ReadAllText(file), Json) : new State();
        }

        public void Start()
        {
            if (Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        public void Dispose() { Stop(); }

        private async Task Serve()
        {
            var listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                try
                {
                    string body;
                    using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                    var answer = Answer(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath.Trim('/'), body);
                    ctx.Response.StatusCode = answer == null ? 404 : 200;
                    var bytes = Encoding.UTF8.GetBytes(answer ?? "");
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                    ctx.Response.StatusCode = 400;
                }
                ctx.Response.Close();
            }
        }

        /// <summary>The answer to one request, or null for an unknown path.</summary>
        private string Answer(string method, string path, string body)
        {
            lock (_lock)
            {
                if (method == "GET" && path == "histo") return JsonSerializer.Serialize(new { Levels = _state.Best.Select(l => Histogram(l.Key, l.Value.Values)).ToArray() });
                if (method == "POST" && path == "hs") return Post(JsonSerializer.Deserialize<Score>(body, Json));
                if (method == "POST" && path == "discord")
                {
                    var reg = JsonSerializer.Deserialize<Registration>(body, Json);
                    var ok = !string.IsNullOrEmpty(reg.steam_id) && reg.steam_id != "0" && !string.IsNullOrEmpty(reg.discord_id) && reg.discord_id != "0";
                    if (ok)
                    {
                        _state.Discord[reg.steam_id] = reg.discord_id;
                        Save();
                    }
                    return JsonSerializer.Serialize(new { status = ok ? "ok" : "rejected" });
                }
                return null;
            }
        }

        private string Post(Score s)
        {
            var ok = !string.IsNullOrEmpty(s.ID) && !string.IsNullOrEmpty(s.Level) && s.Hash == Hash(s);
            if (ok)
            {
                if (!_state.Best.TryGetValue(s.Level, out var players)) _state.Best[s.Level] = players = new Dictionary<string, Score>();
                if (players.TryGetValue(s.ID, out var best))
                {
                    best.Value = Math.Min(best.Value, s.Value);
                    best.Funds = Math.Max(best.Funds, s.Funds);
                    best.Realtime = Math.Min(best.Realtime, s.Realtime);
                    best.StarMask |= s.StarMask;
                    best.SteamID = s.SteamID;
                }
                else players[s.ID] = s;
                Save();
            }
            var registration = ok && !string.IsNullOrEmpty(s.SteamID) && s.SteamID != "0" && !_state.Discord.ContainsKey(s.SteamID);
            return JsonSerializer.Serialize(new { status = ok ? "ok" : "rejected", registration_required = registration });
        }

        /// <summary>The check value the game's client puts in each score, from the score's other fields.</summary>
        private static long Hash(Score s)
        {
            long h = 54821 + s.StarMask;
            for (var i = 0; i < 16; i++)
            {
                long p = s.ID[i % s.ID.Length];
                long l = s.Level[i % s.Level.Length];
                h = h ^ (((p ^ l) << 8) ^ (s.Value >> (i % 7)) ^ (s.Funds >> (i % 6)) ^ (s.Realtime >> (i % 5)));
            }
            return h;
        }

        private static object Histogram(string level, IEnumerable<Score> bests)
        {
            var scores = bests.ToList();
            var time = Buckets10(scores.Select(s => s.Value).ToList());
            var funds = Buckets10(scores.Select(s => s.Funds).ToList());
            var real = Buckets10(scores.Select(s => s.Realtime).ToList());
            return new
            {
                Level = level,
                TimeHisto = time.Item1, FundsHisto = funds.Item1, RealtimeHisto = real.Item1,
                Mintime = time.Item2, Maxtime = time.Item3,
                Minfunds = funds.Item2, Maxfunds = funds.Item3,
                Minrealtime = real.Item2, Maxrealtime = real.Item3,
            };
        }

        /// <summary>Counts per bucket of equal width between min and max (max falls in the last one).</summary>
        private static Tuple<long[], long, long> Buckets10(List<long> values)
        {
            var counts = new long[Buckets];
            long min = values.Min(), max = values.Max();
            foreach (var v in values)
                counts[max == min ? 0 : (int)Math.Min(Buckets - 1, (v - min) * Buckets / (max - min))]++;
            return Tuple.Create(counts, min, max);
        }

        private void Save()
        {
            if (_file == null) return;
            File.WriteAllText(_file + ".tmp", JsonSerializer.Serialize(_state, Json));
            File.Move(_file + ".tmp", _file, true);
        }
    }
}
