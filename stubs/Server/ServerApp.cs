// Stand-in of the game's web server: every path the game calls, routed by path only (the engine's
// web stand-in sends every host's URL here), answered from the seed file and from what the game
// wrote before. Requests are POST forms (urlencoded or multipart) or GETs with a query. Expected
// failures answer HTTP 200 with the body the game expects ({}), since the game's HTTP helper
// retries forever on HTTP errors. New-API requests name their profile by `Authorization: Bearer`.
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class ServerApp
{
    private static readonly JsonSerializerOptions Out = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private static readonly object Empty = new { };
    private static readonly object Ok = new { status = 1 };
    private static readonly string[] Headers = ["id", "date", "theme", "speed", "digits", "actions", "result", "calculate"];
    private static readonly string[] MultHeaders = ["id", "date", "digits", "factor", "time", "count", "result", "calculate"];

    /// <summary>
    /// Builds the server on <paramref name="url"/> (the caller starts and stops it). seedPath null =
    /// seed.json beside this assembly; GET paths not matched serve files/&lt;path&gt; beside the seed.
    /// smtpPort &gt; 0 also starts the SMTP receiver on 127.0.0.1.
    /// </summary>
    public static WebApplication Build(string url, string seedPath = null, int smtpPort = 0)
    {
        seedPath = Path.GetFullPath(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        var s = new Store(seedPath);
        var builder = WebApplication.CreateSlimBuilder(["--hostBuilder:reloadConfigOnChange=false"]);
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        if (smtpPort > 0) builder.Services.AddHostedService(_ => new SmtpReceiver(smtpPort, s));
        var app = builder.Build();
        MapOldApi(app, s);
        MapNewApi(app, s);
        Map(app, s, "ip", r => r.Ctx.Connection.RemoteIpAddress?.ToString() ?? "");
        Map(app, s, "mail", r => s.Mails);
        foreach (string name in (string[])["Ded", "Static"])
        {
            Map(app, s, $"unity/get{name}Asset", r => new
            {
                results = new { url = $"{r.Ctx.Request.Scheme}://{r.Ctx.Request.Host}/bundles/{name}", version = 1 },
            });
        }

        string files = Path.Combine(Path.GetDirectoryName(seedPath), "files") + Path.DirectorySeparatorChar;
        app.MapFallback("{*path}", (HttpContext ctx) =>
        {
            string path = Path.GetFullPath(Path.Combine(files, ctx.Request.Path.Value.TrimStart('/')));
            return HttpMethods.IsGet(ctx.Request.Method) && path.StartsWith(files) && File.Exists(path)
                ? Results.File(path)
                : Results.NotFound();
        });
        return app;
    }

    private static void MapOldApi(WebApplication app, Store s)
    {
        Map(app, s, "api/authorization", r =>
        {
            var a = s.Seed.Accounts.Find(x => x.Email.Equals(r["log"].Trim(), StringComparison.OrdinalIgnoreCase));
            if (a == null || a.Password != FromBase64(r["pwd"])) return Empty;
            if (a.NewApi) return new { info = "Redirect to new api", data = Array.Empty<object>() };
            return new
            {
                info = "",
                data = a.Profiles.Select(p => new
                {
                    token = s.Issue(p), name = p.Name, role = p.Role, hw_type = p.HwType, franch_email = p.FranchEmail,
                    id = p.Id, role_id = p.RoleId, status = p.Status, notification = p.Notification,
                }).ToList(),
            };
        });
        Map(app, s, "api/profile-select", r => r.P is { } p ? new { token = s.Issue(p) } : Empty);
        Map(app, s, "api/getMessage", r => r.P is { Message.Length: > 0 } p ? new { text = p.Message } : Empty);
        Map(app, s, "api/getDedSeq", Sequence);
        Map(app, s, "api/getFlashSeq", Sequence);
        Map(app, s, "api/getMultSeq", r =>
        {
            int[] factors = Ints(r["factors"]);
            return new
            {
                abacus = Numbers(1, r.Int("digits"), 1)[0],
                factor = factors.Length > 0 ? factors[Random.Shared.Next(factors.Length)] : Random.Shared.Next(2, 10),
            };
        });
        Map(app, s, "api/accessOlympiad", r => new { status = r.P is { Role: "student", Topic: >= 8 } ? 1 : 0 });
        Map(app, s, "api/getTopicDigits", r => r.P is { } p ? new { topic = p.Topic.ToString(), digits = p.Digits.ToString() } : Empty);
        Map(app, s, "api/loadHW", r => ManualHomework(r.P, r["game_type"]));
        Map(app, s, "api/loadMultHW", r => ManualHomework(r.P, "4"));
        Map(app, s, "api/getAutoHWMap", r => r.P?.Auto is not { } a
            ? "\"no_settings\""
            : a.CyclesDone >= a.Cycles
                ? new { error = "no_settings", response = "cycles_done_this_day", cycles_done = a.CyclesText }
                : new { game_duration = a.GameDuration, time_remainder = a.Left, map = a.Map, cycles_done = a.CyclesText, blocked = 0 });
        Map(app, s, "api/getAutoHWSet", r => (object)Brief(s, r["set_id"], r.Int("brief_index")) ?? Empty);
        Map(app, s, "api/writeAutoHWStat", r =>
        {
            if (r.P is not { Auto: { } a } p) return Empty;
            a.Left = r.Int("brief_timer");
            if (r["end_point"] == "1")
            {
                a.CyclesDone++;
                a.Left = a.GameDuration;
            }
            if (Brief(s, r["set_id"], r.Int("brief_index")) is { } b)
            {
                int type = (int)b["game_type"];
                if (type == 4) p.AddStat(4, r.Int("factor"), r.Num("time"), (int)b["digits"], 1, r.Int("result"), 0);
                else p.AddStat(type, Theme(Ints(b["topic"].ToJsonString())), (float)b["speed"], (int)b["digits"], (int)b["actions"], r.Int("result"), (int)b["calculate"]);
            }
            return Ok;
        });
        Map(app, s, "api/writeStat", r =>
        {
            if (r.P is not { } p) return Empty;
            p.AddStat(r.Int("type"), Theme(Ints(r["theme"])), r.Num("speed"), r.Int("digits"), r.Int("actions"), r.Int("result"), r.Int("calculate"));
            CountResult(p, r["task_id"]);
            return Ok;
        });
        Map(app, s, "api/writeMultStat", r =>
        {
            if (r.P is not { } p) return Empty;
            p.AddStat(4, r.Int("factor"), r.Num("time"), r.Int("digits"), 1, 1, 0);
            CountResult(p, r["task_id"]);
            return Ok;
        });
        Map(app, s, "api/getStatNew", r => Stats(r.P, r.Int("type")));
        Map(app, s, "api/getMultStat", r => Stats(r.P, 4));
        Map(app, s, "api/saveOlympiadInfo", r =>
        {
            if (r.P is not { } p) return Empty;
            var row = new LadderRow { Level = r.Int("levelId"), Name = p.Name, Correct = r.Int("correct_answer"), Time = r.Num("play_time"), Ms = Store.Now, Owner = p };
            var old = s.Seed.Olympiad.Find(x => x.Owner == p && x.Level == row.Level && DaysAgo(x.Ms) == 0);
            if (old == null || row.Correct > old.Correct || row.Correct == old.Correct && row.Time < old.Time)
            {
                s.Seed.Olympiad.Remove(old);
                s.Seed.Olympiad.Add(row);
            }
            return Ok;
        });
        Map(app, s, "api/getOlympiadInfo", r =>
        {
            int level = r.Int("levelId");
            var rows = s.Seed.Olympiad.Where(x => x.Level == null || x.Level == level)
                .OrderByDescending(x => x.Correct).ThenBy(x => x.Time).ToList();
            var leader = rows.Find(x => DaysAgo(x.Ms) == 1) ?? new LadderRow();
            return new
            {
                leader_last_day = LadderItem(leader, 1, r.P),
                students = rows.Where(x => DaysAgo(x.Ms) == 0).Select((x, i) => LadderItem(x, i + 1, r.P)).ToList(),
            };
        });
        Map(app, s, "api/accessAr", r => new { status = r.P?.Cards.Count > 0 });
        Map(app, s, "api/access-cynotia", r => r.P is { } p ? Access(p) : Empty);
        Map(app, s, "api/current-card", r => r.P?.Cards.Find(c => !c.Issued) is { } c ? Card(s, c, false, r) : Empty);
        Map(app, s, "api/card-info", r => r.P?.Cards.Find(c => c.Card == r["id"]) is { } c ? Card(s, c, false, r) : Empty);
        Map(app, s, "api/all-cards-student", r => (r.P?.Cards ?? []).Select(c => Card(s, c, false, r)).ToList());
        Map(app, s, "api/all-cards", r => r.P == null ? [] : s.Seed.Cards
            .Select(i => Card(s, r.P.Cards.Find(c => c.Card == i.Id) ?? new CardState { Card = i.Id, Puzzles = new int[i.Parts] }, false, r))
            .ToList());
    }

    private static void MapNewApi(WebApplication app, Store s)
    {
        Map(app, s, "panel/auth/login", r =>
        {
            var a = s.Seed.Accounts.Find(x => x.Email.Equals(r["email"].Trim(), StringComparison.OrdinalIgnoreCase) && x.Password == r["password"]);
            if (a == null) return new { results = Array.Empty<object>() };
            string key = Guid.NewGuid().ToString("N");
            s.Keys[key] = a;
            return new { results = a.Profiles.Select(p => NewProfile(p, "", key)).ToList(), transactionKey = key };
        });
        Map(app, s, "panel/auth/profile-selection", r =>
            s.Keys.GetValueOrDefault(r["transactionKey"])?.Profiles.Find(x => x.Id == r.Int("id")) is { } p
                ? new { results = NewProfile(p, s.Issue(p), r["transactionKey"]) }
                : Empty);
        Map(app, s, "panel/homework/student", r =>
        {
            if (r.P is not { } p) return Empty;
            if (HttpMethods.IsGet(r.Ctx.Request.Method))
            {
                return new
                {
                    results = p.Homework.Where(h => !p.Completed.Contains((int)h["id"])).Select(h =>
                    {
                        var o = h.DeepClone().AsObject();
                        o.Remove("day");
                        o["date"] = Day((int)h["day"]);
                        o["user_id"] = p.Id;
                        return o;
                    }).ToList(),
                };
            }
            if (p.Homework.Find(x => (int)x["id"] == r.Int("homework_id")) is { } homework)
            {
                foreach (var x in JsonNode.Parse(r["results"]).AsArray())
                    p.Statistic.Add(Statistic(homework, (bool)x["result"], (int)x["time"], x["seq"].DeepClone().AsArray()));
                p.Completed.Add(r.Int("homework_id"));
            }
            return new { results = new { transactionKey = r["transactionKey"], token = r.Token, error = (string)null } };
        });
        Map(app, s, "panel/homework/getSequance", r =>
        {
            if (r["game_type"].Equals("Mult", StringComparison.OrdinalIgnoreCase))
            {
                int[] factors = Ints(r["allowed_multipliers"]);
                return new { results = $"{Numbers(1, r.Int("width"), 1)[0]}x{(factors.Length > 0 ? factors[0] : 2)}" };
            }
            int type = r["game_type"].ToLowerInvariant() switch { "flash" => 1, "flashminus" => 2, _ => 0 };
            int? start = int.TryParse(r["start_number"], out int n) ? n : null;
            return new
            {
                results = new
                {
                    operations = Numbers(type, r.Int("width"), 5, start)
                        .Select(x => new { operation = x > 0 ? "+" + x : x.ToString(), time = 1000 }).ToList(),
                },
            };
        });
        Map(app, s, "panel/homework/commit-seq", r =>
        {
            if (r.P is not { } p) return Empty;
            var form = new JsonObject
            {
                ["game_type"] = r["game_type"], ["game_topic"] = r["topic"], ["width"] = r.Int("width"),
                ["inline"] = Bool(r["inline"]), ["eabacus"] = Bool(r["eabacus"]), ["symmetric"] = Bool(r["symmetric"]),
                ["rounding"] = Bool(r["rounding"]), ["base"] = r.Int("base"),
            };
            var seq = new JsonArray();
            int ms = 0;
            if (r["operations"] is { Length: > 0 } ops)
            {
                foreach (var o in JsonNode.Parse(ops).AsArray())
                {
                    int time = (int)(double)o["time"];
                    seq.Add($"{o["operation"]};{time}");
                    ms += time;
                }
            }
            else
            {
                seq.Add(JsonNode.Parse(r["operation"]).DeepClone());
            }
            p.Statistic.Add(Statistic(form, Bool(r["success"]), ms / 1000, seq));
            return new { results = "ok" };
        });
        Map(app, s, "panel/user/stat", r => r.P is { } p ? new { statistic = p.Statistic } : Empty);
        Map(app, s, "panel/user/arcard", r => r.P is { } p ? new { cardResponse = p.Cards.Select(c => Card(s, c, true, r)).ToList() } : Empty);
        Map(app, s, "panel/students/cynotia", r => r.P is { } p ? Access(p) : Empty);
    }

    /// <summary>Answers GET and POST on the path; a string answer is sent as it is, anything else as JSON.</summary>
    private static void Map(WebApplication app, Store s, string path, Func<Req, object> answer) =>
        app.MapMethods(path, ["GET", "POST"], async (HttpContext ctx) =>
        {
            var r = new Req(ctx, ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null, s);
            lock (s)
            {
                object o = answer(r);
                return o is string text ? Results.Text(text) : Results.Text(JsonSerializer.Serialize(o, Out), "application/json");
            }
        });

    private static object Sequence(Req r) => new
    {
        sequence = Numbers(r.Int("type"), r.Int("digits"), r.Int("count")).Select(n => n.ToString()).ToList(),
        start_time = Store.Now.ToString(),
    };

    /// <summary>
    /// count numbers of digits digits, the first positive; type 1 (Plus) adds only, type 2 (Minus)
    /// subtracts whenever the running sum allows, any other type mixes; the sum never drops below 0.
    /// </summary>
    private static List<int> Numbers(int type, int digits, int count, int? start = null)
    {
        digits = Math.Clamp(digits, 1, 9);
        int lo = digits == 1 ? 1 : (int)Math.Pow(10, digits - 1), hi = (int)Math.Pow(10, digits) - 1;
        var list = new List<int> { start ?? Random.Shared.Next(lo, hi + 1) };
        for (int sum = list[0]; list.Count < count;)
        {
            bool minus = type != 1 && sum >= lo && (type == 2 || Random.Shared.Next(2) == 0);
            int n = Random.Shared.Next(lo, (minus ? Math.Min(hi, sum) : hi) + 1) * (minus ? -1 : 1);
            list.Add(n);
            sum += n;
        }
        return list;
    }

    /// <summary>The first manual homework of that type with sets left; am = sets left.</summary>
    private static object ManualHomework(Profile p, string type)
    {
        if (p == null || !p.Manual.TryGetValue(type, out var list)) return Empty;
        foreach (var h in list)
        {
            int left = (int)h["sets"] - p.Done.GetValueOrDefault((string)h["id"]) / Math.Max(1, (int)h["game_count"]);
            if (left <= 0) continue;
            var o = h.DeepClone().AsObject();
            o.Remove("sets");
            o.Remove("day");
            o["date"] = Day((int)h["day"]);
            o["am"] = left;
            return o;
        }
        return Empty;
    }

    private static void CountResult(Profile p, string taskId)
    {
        if (taskId != "") p.Done[taskId] = p.Done.GetValueOrDefault(taskId) + 1;
    }

    private static JsonObject Brief(Store s, string setId, int index) =>
        s.Seed.AutoSets.GetValueOrDefault(setId) is { } briefs && index >= 0 && index < briefs.Length ? briefs[index] : null;

    /// <summary>The last week's rows of one game type.</summary>
    private static object Stats(Profile p, int type) => p == null ? Empty : new
    {
        headers = type == 4 ? MultHeaders : Headers,
        data = p.Stats.Where(x => x.Type == type && x.Ms >= Store.Now - 7 * 86_400_000L).Select((x, i) => x.Fields(i + 1)).ToList(),
    };

    private static JsonObject Statistic(JsonObject source, bool result, int time, JsonArray seq)
    {
        var o = new JsonObject { ["date"] = DateTime.UtcNow.ToString("s"), ["result"] = result, ["time"] = time, ["seq"] = seq };
        foreach (string key in (string[])["game_type", "game_topic", "width", "inline", "eabacus", "symmetric", "rounding", "base"])
            o[key] = source[key]?.DeepClone();
        return o;
    }

    private static object LadderItem(LadderRow x, int position, Profile p) => new
    {
        user = new { name = x.Name, current_user = p != null && x.Owner == p },
        position,
        correct_answer = x.Correct.ToString(),
        play_time = Math.Round(x.Time, 2),
    };

    private static object Access(Profile p) => new { status = p.World.Minutes > 0, time = p.World.Minutes, game_topic = p.World.GameTopic, digits = p.Digits };

    private static object NewProfile(Profile p, string token, string key) => new
    {
        id = p.Id, first_name = p.FirstName, last_name = p.LastName, role = p.Role, role_id = p.RoleId,
        status = p.Status, hw_type = p.HwType, token, transactionKey = key,
    };

    /// <summary>A card in the old-API shape (url = bundle path, icons, puzzles, data) or the new one (url = card folder, puzzle).</summary>
    private static object Card(Store s, CardState c, bool newApi, Req r)
    {
        var i = s.Seed.Cards.Find(x => x.Id == c.Card);
        string platform = r["type"] == "1" ? "iOS" : "Android";
        if (newApi)
        {
            return new
            {
                _id = i.Id, ar_code = i.ArCode, title = i.Title, url = i.Slug, puzzle = c.Puzzles, version = i.Version,
                issued = c.Issued, processing = !c.Issued, issued_teacher = c.IssuedTeacher,
            };
        }
        return new
        {
            _id = i.Id, ar_code = i.ArCode, ar_card = i.ArCode, name = i.Title,
            url = $"ar-card/{i.Slug}/{platform}/{i.Slug}", icons = $"ar-card/{i.Slug}/{platform}/icon.png",
            puzzles = c.Puzzles, version = i.Version, issued = c.Issued, processing = !c.Issued, data = c.Issued ? Store.Now : 0,
        };
    }

    /// <summary>The highest topic flag set in a {"data":[0/1…]} topic, 0 if none.</summary>
    private static int Theme(int[] flags) => Math.Max(0, Array.LastIndexOf(flags, 1));

    /// <summary>Numbers of a JSON array or of a {"data":[…]} object; none if it does not parse.</summary>
    private static int[] Ints(string json)
    {
        try
        {
            var node = JsonNode.Parse(json);
            return ((node as JsonObject)?["data"] ?? node).AsArray().Select(x => (int)x).ToArray();
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException or FormatException)
        {
            return [];
        }
    }

    private static string FromBase64(string text)
    {
        try
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
        catch (FormatException)
        {
            return null;
        }
    }

    private static bool Bool(string text) => text == "1" || bool.TryParse(text, out bool b) && b;

    private static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

    private static int DaysAgo(long ms) => (DateTime.Today - DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime.Date).Days;
}

/// <summary>One request: its form or query values and the profile its token names.</summary>
internal sealed class Req(HttpContext ctx, IFormCollection form, Store s)
{
    public HttpContext Ctx => ctx;

    public string this[string key] => form != null && form.TryGetValue(key, out var v) ? v.ToString() : ctx.Request.Query[key].ToString();

    /// <summary>The form's or query's token, else the Authorization Bearer token.</summary>
    public string Token => this["token"] is { Length: > 0 } t ? t : ctx.Request.Headers.Authorization.ToString().Replace("Bearer ", "");

    public Profile P => s.Tokens.GetValueOrDefault(Token);

    public int Int(string key) => int.TryParse(this[key], out int n) ? n : 0;

    /// <summary>A number written with a point or a comma (the game formats with its own culture).</summary>
    public float Num(string key) =>
        float.TryParse(this[key].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0;
}
