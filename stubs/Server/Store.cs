// Stand-in of the game's web server: the seed file (accounts, profiles, homework, cards, olympiad
// rows) and what the game writes (results, olympiad scores, auto-homework answers, mails), kept in
// memory. Seed names are snake_case; homework and auto-homework sets are the answer objects
// themselves, plus "day" (date offset from today) and "sets" (how many sets of game_count games).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

internal sealed class Store
{
    private static readonly JsonSerializerOptions SeedOptions = new()
    {
        IncludeFields = true,
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
    };

    public readonly Seed Seed;
    /// <summary>Session tokens (old and new API) of the profiles signed in.</summary>
    public readonly Dictionary<string, Profile> Tokens = new();
    /// <summary>New-API transaction keys handed out by panel/auth/login.</summary>
    public readonly Dictionary<string, Account> Keys = new();
    public readonly List<Mail> Mails = new();

    public Store(string seedPath)
    {
        Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), SeedOptions);
        foreach (var p in Seed.Accounts.SelectMany(a => a.Profiles))
        {
            if (p.Auto != null) p.Auto.Left = p.Auto.GameDuration;
            foreach (var row in p.Stats) row.Ms = Ago(row.DaysAgo);
        }
        foreach (var row in Seed.Olympiad) row.Ms = Ago(row.DaysAgo);
    }

    public static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    private static long Ago(int days) => Now - days * 86_400_000L;

    public string Issue(Profile p)
    {
        string token = Guid.NewGuid().ToString("N");
        Tokens[token] = p;
        return token;
    }
}

internal sealed class Seed
{
    public List<Account> Accounts = new();
    public List<CardInfo> Cards = new();
    /// <summary>Auto-homework sets: set_id → briefs (AutoHomeworkResponse objects) by brief_index.</summary>
    public Dictionary<string, JsonObject[]> AutoSets = new();
    /// <summary>Olympiad ladder rows; seeded rows have no level and show on every level's ladder.</summary>
    public List<LadderRow> Olympiad = new();
}

internal sealed class Account
{
    public string Email = "", Password = "";
    public bool NewApi;
    public List<Profile> Profiles = new();
}

internal sealed class Profile
{
    public int Id, RoleId = 5, Status, Notification, Topic, Digits = 1;
    public string FirstName = "", LastName = "", Role = "student", HwType = "", FranchEmail = "", Message = "";
    public World World = new();
    /// <summary>Old-API manual homework: game_type ("0", "1", "2", "4") → ManualHomeworkResponse objects.</summary>
    public Dictionary<string, List<JsonObject>> Manual = new();
    public AutoPlan Auto;
    /// <summary>New-API homework list (Api.Types.Homework objects).</summary>
    public List<JsonObject> Homework = new();
    public List<CardState> Cards = new();
    public List<StatRow> Stats = new();
    /// <summary>Results written per manual homework id (task_id).</summary>
    [JsonIgnore] public Dictionary<string, int> Done = new();
    /// <summary>New-API homework ids whose results were written.</summary>
    [JsonIgnore] public HashSet<int> Completed = new();
    /// <summary>New-API statistic rows (Api.Types.Statistic objects).</summary>
    [JsonIgnore] public List<JsonObject> Statistic = new();

    public string Name => $"{FirstName} {LastName}";

    public void AddStat(int type, int theme, float speed, int digits, int actions, int result, int calculate) =>
        Stats.Add(new StatRow
        {
            Type = type, Theme = theme, Speed = speed, Digits = digits, Actions = actions, Result = result,
            Calculate = calculate, Ms = Store.Now,
        });

}

/// <summary>The world game's daily access (api/access-cynotia); no minutes = no access.</summary>
internal sealed class World
{
    public int Minutes;
    public string GameTopic = "";
}

internal sealed class AutoPlan
{
    public float GameDuration;
    public int Cycles, CyclesDone;
    /// <summary>AutoHomeworkMap.map entries: min, max (seconds left), set_id, brief_index.</summary>
    public JsonArray Map = new();
    [JsonIgnore] public float Left;

    public string CyclesText => $"{CyclesDone}/{Cycles}";
}

internal sealed class CardInfo
{
    public string Id = "", Title = "", Slug = "";
    public int ArCode, Version = 1, Parts = 4;
}

/// <summary>A profile's card: puzzle parts collected; issued once a teacher issued it.</summary>
internal sealed class CardState
{
    public string Card = "", IssuedTeacher = "";
    public int[] Puzzles = [];

    public bool Issued => IssuedTeacher != "";
}

/// <summary>One game result; Type is the GameType number (4 = multiplication, Theme then = factor, Speed = time).</summary>
internal sealed class StatRow
{
    public int Type, DaysAgo, Theme, Digits, Actions, Result, Calculate;
    public float Speed;
    [JsonIgnore] public long Ms;

    /// <summary>The row as the game reads it; multiplication rows order digits, factor and time differently.</summary>
    public string[] Fields(int index)
    {
        string[] f = [index.ToString(), Ms.ToString(), Theme.ToString(), Speed.ToString("0.00", CultureInfo.InvariantCulture),
            Digits.ToString(), Actions.ToString(), Result.ToString(), Calculate.ToString()];
        if (Type == 4) (f[2], f[3], f[4]) = (f[4], f[2], f[3]);
        return f;
    }
}

internal sealed class LadderRow
{
    public int? Level;
    public string Name = "";
    public int Correct, DaysAgo;
    public float Time;
    [JsonIgnore] public long Ms;
    [JsonIgnore] public Profile Owner;
}

internal sealed record Mail(string from, string to, string subject, string body);
