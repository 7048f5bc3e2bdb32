// Stand-in for the game's own HTTP server (the one NetworkController talks to); not the real server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// Answers NetworkController on http://127.0.0.1:PORT/:
    ///   GET  /ping                      connection check
    ///   GET  /time                      {"time":"2024-05-01T12:00:00.000Z"} (UTC)
    ///   POST /score   id,name,score     keeps each player's best score and latest name
    ///   GET  /leaderboard?id=ID         {"scores":[{"name","score"}...],"index":N}: top rows high to
    ///                                   low, index = the asking player's row or -1
    ///   POST /statistics/KIND           KIND: planet, ship, advertising, payment, event,
    ///                                   daily-bonus, return-bonus; each kept and printed on one line
    /// Scores live in DATA/scores.json, statistics are appended to DATA/statistics.log.
    /// </summary>
    public sealed class Server : IDisposable
    {
        public const int DefaultPort = 5080;
        public const int TopRows = 100;

        private static readonly string[] StatisticKinds =
            { "planet", "ship", "advertising", "payment", "event", "daily-bonus", "return-bonus" };

        private readonly object _lock = new object();
        private readonly string _dataFolder;
        private readonly TextWriter _output;
        private readonly Dictionary<string, ScoreEntry> _scores;
        private readonly List<string> _statistics = new List<string>();
        private HttpListener _listener;
        private Task _loop;

        /// <summary>Server clock; tests may move it (for instance a day ahead).</summary>
        public Func<DateTime> Clock { get; set; } = () => DateTime.UtcNow;

        public int Port { get; private set; }
        public string Url => "http://127.0.0.1:" + Port;

        public Server(string dataFolder = null, TextWriter output = null)
        {
            _dataFolder = Path.GetFullPath(dataFolder ?? "server-data");
            _output = output ?? Console.Out;
            Directory.CreateDirectory(_dataFolder);
            _scores = LoadScores();
        }

        private string ScoresFile => Path.Combine(_dataFolder, "scores.json");
        private string StatisticsFile => Path.Combine(_dataFolder, "statistics.log");

        /// <summary>Statistics lines received since the start, oldest first.</summary>
        public IReadOnlyList<string> Statistics
        {
            get { lock (_lock) return _statistics.ToList(); }
        }

        /// <summary>Port 0 picks a free port (see Port).</summary>
        public void Start(int port = DefaultPort)
        {
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            _loop = Task.Run(Loop);
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener == null) return;
            listener.Close();
            try { _loop?.Wait(2000); } catch (AggregateException) { }
        }

        public void Dispose() => Stop();

        private async Task Loop()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                (status, body) = Route(context.Request);
            }
            catch (Exception e)
            {
                status = 500;
                body = Json(new { error = e.Message });
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException) { }
        }

        private (int, string) Route(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            bool get = request.HttpMethod == "GET", post = request.HttpMethod == "POST";
            var fields = ReadFields(request);

            if (path == "/ping")
                return get ? (200, Json(new { ok = true })) : NotAllowed();
            if (path == "/time")
                return get ? (200, Json(new { time = Clock().ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ") })) : NotAllowed();
            if (path == "/score")
                return post ? SubmitScore(fields) : NotAllowed();
            if (path == "/leaderboard")
                return get ? Leaderboard(fields) : NotAllowed();
            if (path.StartsWith("/statistics/") && StatisticKinds.Contains(path.Substring("/statistics/".Length)))
                return post ? Statistic(path.Substring("/statistics/".Length), fields) : NotAllowed();
            return (404, Json(new { error = "not found" }));
        }

        private static (int, string) NotAllowed() => (405, Json(new { error = "method not allowed" }));
        private static (int, string) BadRequest(string why) => (400, Json(new { error = why }));

        private (int, string) SubmitScore(Dictionary<string, string> fields)
        {
            if (!fields.TryGetValue("id", out var id) || id.Length == 0) return BadRequest("id missing");
            if (!fields.TryGetValue("name", out var name) || name.Trim().Length == 0) return BadRequest("name missing");
            if (!fields.TryGetValue("score", out var text) || !int.TryParse(text, out int score) || score < 0)
                return BadRequest("score must be a whole number >= 0");
            name = name.Trim();
            int best;
            lock (_lock)
            {
                if (!_scores.TryGetValue(id, out var entry))
                    _scores[id] = entry = new ScoreEntry { Score = -1 };
                entry.Name = name;
                if (score > entry.Score)
                {
                    entry.Score = score;
                    entry.Time = Clock().ToUniversalTime();
                }
                best = entry.Score;
                SaveScores();
            }
            Print($"score id={id} name={Quote(name)} score={score} best={best}");
            return (200, Json(new { ok = true, best }));
        }

        private (int, string) Leaderboard(Dictionary<string, string> fields)
        {
            fields.TryGetValue("id", out var id);
            List<KeyValuePair<string, ScoreEntry>> rows;
            lock (_lock)
            {
                // High to low; of equal scores the one reached first ranks higher.
                rows = _scores.OrderByDescending(p => p.Value.Score).ThenBy(p => p.Value.Time).ThenBy(p => p.Key, StringComparer.Ordinal)
                    .Take(TopRows).ToList();
            }
            int index = rows.FindIndex(p => p.Key == id);
            var scores = rows.Select(p => new { name = p.Value.Name, score = p.Value.Score }).ToArray();
            Print($"leaderboard id={id} rows={scores.Length} index={index}");
            return (200, Json(new { scores, index }));
        }

        private (int, string) Statistic(string kind, Dictionary<string, string> fields)
        {
            string line = $"stat {kind} " + string.Join(" ", fields.Select(f => f.Key + "=" + Quote(f.Value)));
            lock (_lock)
            {
                _statistics.Add(line);
                File.AppendAllText(StatisticsFile, Clock().ToUniversalTime().ToString("o") + " " + line + "\n");
            }
            Print(line);
            return (200, Json(new { ok = true }));
        }

        private static string Quote(string value) =>
            value.Length > 0 && !value.Any(c => char.IsWhiteSpace(c) || c == '"') ? value : JsonSerializer.Serialize(value);

        private void Print(string line)
        {
            lock (_output) { _output.WriteLine(line); _output.Flush(); }
        }

        /// <summary>Query string plus an url-encoded form body (what Unity's WWWForm posts).</summary>
        private static Dictionary<string, string> ReadFields(HttpListenerRequest request)
        {
            var fields = new Dictionary<string, string>();
            Parse(request.Url.Query.TrimStart('?'), fields);
            if (request.HasEntityBody)
            {
                using var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8);
                string body = reader.ReadToEnd();
                if (body.TrimStart().StartsWith("{"))
                {
                    foreach (var p in JsonDocument.Parse(body).RootElement.EnumerateObject())
                        fields[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                }
                else
                {
                    Parse(body, fields);
                }
            }
            return fields;
        }

        private static void Parse(string text, Dictionary<string, string> fields)
        {
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Decode(eq < 0 ? pair : pair.Substring(0, eq));
                fields[key] = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
            }
        }

        private static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        private static string Json(object value) => JsonSerializer.Serialize(value);

        private Dictionary<string, ScoreEntry> LoadScores()
        {
            if (!File.Exists(ScoresFile)) return new Dictionary<string, ScoreEntry>();
            return JsonSerializer.Deserialize<Dictionary<string, ScoreEntry>>(File.ReadAllText(ScoresFile))
                ?? new Dictionary<string, ScoreEntry>();
        }

        /// <summary>Written to a temporary file first, so a crash never leaves half a file.</summary>
        private void SaveScores()
        {
            string temp = ScoresFile + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_scores, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, ScoresFile, true);
        }

        public sealed class ScoreEntry
        {
            public string Name { get; set; }
            public int Score { get; set; }
            public DateTime Time { get; set; }
        }
    }
}
