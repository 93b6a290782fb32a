// Stand-in for the BRIRENEX web service: identity, tasks, eproc, VDB calendar and push registration, served from data.json in memory.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

// An in-memory web service for the app. Store loads users, tasks, earnings and calendar events
// from a JSON file and turns their day offsets into dates relative to load time; every handler
// that changes this shared data locks the store. Sign-in puts a 36-byte Base64 token in the
// Authorization header: the user id, the issue ticks and 8 random bytes, followed by 16 bytes of
// an HMAC over those 20. Store.As checks that token, refusing one issued before ValidAfter or
// older than the optional lifetime, and then runs the handler as its user. Task lists apply the
// handler's filter and then $orderby, $skip and $top, while calendar calls must also pass
// Store.Vdb's user and access check. Push registration needs no token, and the /_stub routes
// expire tokens, reload the data and clear registrations, or list registrations.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Services.ConfigureHttpJsonOptions(o => Store.Configure(o.SerializerOptions));
var cfg = builder.Configuration;
var store = new Store(cfg["data"] ?? Environment.GetEnvironmentVariable("BRIRENEX_SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data.json"),
    int.TryParse(cfg["token-lifetime"] ?? Environment.GetEnvironmentVariable("BRIRENEX_TOKEN_LIFETIME"), out var life) ? life : 0);
bool log = (cfg["log"] ?? Environment.GetEnvironmentVariable("BRIRENEX_SERVER_LOG")) is "1" or "true";
var app = builder.Build();
if (log) app.Use(async (ctx, next) => { await next(); Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}"); });
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"BRIRENEX stand-in listening on {string.Join(", ", app.Urls)} ({store.Summary})"));

var v0 = app.MapGroup("/api/v0");
// ---- identity ----
v0.MapPost("/identity", async (HttpContext ctx) =>
{
    var c = await Store.Body<Dictionary<string, string>>(ctx.Request);
    string Get(string k) => c?.FirstOrDefault(p => p.Key.Equals(k, StringComparison.OrdinalIgnoreCase)).Value;
    if (string.IsNullOrEmpty(Get("username")) || string.IsNullOrEmpty(Get("password")))
        return Results.Json(new { Message = "Username and password are required." }, statusCode: 400);
    var (user, token) = store.SignIn(Get("username"), Get("password"), Get("tenant"));
    if (user == null) return Results.Json(new { Message = "Invalid username, password or tenant." }, statusCode: 401);
    ctx.Response.Headers["Authorization"] = $"{Store.Prefix} {token}";
    return Results.Json(Store.Profile(user));
});
v0.MapGet("/identity", (HttpContext ctx) => store.As(ctx, u => Results.Json(Store.Profile(u))));
v0.MapPost("/identity/profile", async (HttpContext ctx) =>
{
    var body = await Store.Body<Dictionary<string, JsonElement>>(ctx.Request);
    return store.As(ctx, u =>
    {
        var flag = body?.FirstOrDefault(p => p.Key.Equals("MobilePushNotification", StringComparison.OrdinalIgnoreCase)).Value;
        if (flag is not { ValueKind: JsonValueKind.True or JsonValueKind.False })
            return Results.Json(new { Message = "MobilePushNotification (true or false) is required." }, statusCode: 400);
        lock (store) u.MobilePushNotification = flag.Value.GetBoolean();
        return Results.Json(Store.Profile(u));
    });
});
// ---- tasks ----
v0.MapGet("/tasks", (HttpContext ctx) => store.As(ctx, u => store.List(ctx, t => t.AcceptedBy == null && t.Offer.Contains(u.UserId))));
v0.MapGet("/tasks/current", (HttpContext ctx) => store.As(ctx, u => store.List(ctx, t => t.AcceptedBy == u.UserId)));
v0.MapGet("/tasks/{id:long}", (HttpContext ctx, long id) => store.As(ctx, u =>
{
    lock (store)
    {
        var t = store.Visible(id, u);
        return t == null ? Results.Json(new { Message = $"Task {id} was not found." }, statusCode: 404) : Results.Json(store.Dto(t, ctx));
    }
}));
v0.MapPost("/tasks/{id:long}/accept", (HttpContext ctx, long id) => store.As(ctx, u =>
{
    lock (store)
    {
        var t = store.Visible(id, u, true);
        if (t == null) return Results.Json(new { Message = $"Task {id} was not found." }, statusCode: 404);
        if (t.AcceptedBy != null) return Results.Json($"Task {id} has already been accepted.", statusCode: 409);
        t.AcceptedBy = u.UserId; t.AcceptedDate = Store.Now(); t.StatusId = store.Data.AcceptedStatusId;
        return Results.Json($"Task {id} accepted.");
    }
}));
v0.MapPost("/tasks/{id:long}/reject", (HttpContext ctx, long id) => store.As(ctx, u =>
{
    lock (store)
    {
        var t = store.Visible(id, u, true);
        if (t == null) return Results.Json(new { Message = $"Task {id} was not found." }, statusCode: 404);
        if (t.AcceptedBy != null && t.AcceptedBy != u.UserId) return Results.Json($"Task {id} is not available for rejection.", statusCode: 409);
        if (t.AcceptedBy == u.UserId) { t.AcceptedBy = null; t.AcceptedDate = DateTime.MinValue; t.StatusId = store.Data.OfferedStatusId; }
        t.Offer.Remove(u.UserId);
        return Results.Json($"Task {id} rejected.");
    }
}));
// ---- eproc and VDB calendar ----
app.MapPost("/api/GetEprocData", async (HttpContext ctx) =>
{
    var b = await Store.Body<Dictionary<string, JsonElement>>(ctx.Request);
    return store.As(ctx, u =>
    {
        var name = b?.FirstOrDefault(p => p.Key.Equals("Username", StringComparison.OrdinalIgnoreCase)).Value;
        bool other = name is { ValueKind: JsonValueKind.String } n && !n.GetString().Equals(Store.Short(u.Username), StringComparison.OrdinalIgnoreCase);
        if (!u.Eproc || other) return Results.Json(new { result = "Failed", ErrorMsg = "Eproc access denied" }, statusCode: 403);
        var rows = store.Data.Earnings.GetValueOrDefault(u.UserId.ToString()) ?? new List<Earning>();
        return Results.Json(new { UserID = u.UserId, Email = u.Email, RefreshDate = Store.Now(), EarningList = rows, result = rows.Count > 0 ? "Success" : "No matching records", ErrorMsg = rows.Count > 0 ? "" : "No matching records" });
    });
});
app.MapGet("/api/CheckVdbAccess/{user}/access", (HttpContext ctx, string user) => store.As(ctx, u =>
{
    var target = store.ByShort(user);
    if (target == null) return Results.Json(false, statusCode: 404);
    return target != u ? Results.Json(false, statusCode: 403) : Results.Json(u.Vdb);
}));
app.MapPost("/api/GetCalendarData", async (HttpContext ctx) =>
{
    var b = await Store.Body<VendorAvailability>(ctx.Request);
    return store.As(ctx, u => store.Vdb(u, b?.UserName, () =>
        Results.Json(new { Items = store.Data.Events.Where(e => e.UserId == u.UserId || e.GlobalEvent).OrderBy(e => e.EventStart).ThenBy(e => e.AvailabilityId).Select(e => e.Dto(store.Data.Users)).ToList() })));
});
app.MapPost("/api/InsertCalendarData", async (HttpContext ctx) =>
{
    var b = await Store.Body<VendorAvailability>(ctx.Request);
    return store.As(ctx, u => store.Vdb(u, b?.UserName, () =>
    {
        if (Store.Invalid(b) is string bad) return Results.Json(bad, statusCode: 400);
        var e = new VendorAvailability { AvailabilityId = store.Data.Events.Select(x => x.AvailabilityId).DefaultIfEmpty(500).Max() + 1, UserId = u.UserId };
        e.CopyFrom(b); store.Data.Events.Add(e);
        return Results.Json("Availability is added.");
    }));
});
app.MapPut("/api/UpdateCalendarData", async (HttpContext ctx) =>
{
    var b = await Store.Body<VendorAvailability>(ctx.Request);
    return store.As(ctx, u => store.Vdb(u, b?.UserName, () =>
    {
        var e = store.Data.Events.FirstOrDefault(x => x.AvailabilityId == b?.AvailabilityId);
        if (e == null) return Results.Json($"Availability {b?.AvailabilityId} was not found.", statusCode: 400);
        if (e.UserId != u.UserId) return Results.Json("You cannot change this availability.", statusCode: 403);
        if (Store.Invalid(b) is string bad) return Results.Json(bad, statusCode: 400);
        e.CopyFrom(b);
        return Results.Json("Availability is updated.");
    }));
});
app.MapDelete("/api/DeleteCalendarData/{user}/availability/{id:int}", (HttpContext ctx, string user, int id) => store.As(ctx, u => store.Vdb(u, user, () =>
{
    var e = store.Data.Events.FirstOrDefault(x => x.AvailabilityId == id);
    if (e == null) return Results.Json($"Availability {id} was not found.", statusCode: 400);
    if (e.UserId != u.UserId) return Results.Json("You cannot delete this availability.", statusCode: 403);
    store.Data.Events.Remove(e);
    return Results.Json("Availability is deleted.");
})));
// ---- push registration (Azure Mobile Services custom API; the client sends no BRIRENEX token) ----
app.MapPost("/api/register_notifications", async (HttpContext ctx) =>
{
    var r = await Store.Body<Dictionary<string, JsonElement>>(ctx.Request);
    string Get(string k) => r?.FirstOrDefault(p => p.Key.Equals(k, StringComparison.OrdinalIgnoreCase)).Value is { ValueKind: JsonValueKind.String } v ? v.GetString() : null;
    if (string.IsNullOrEmpty(Get("UserName")) || string.IsNullOrEmpty(Get("Platform")))
        return Results.Json(new { error = "UserName and Platform are required." }, statusCode: 400);
    lock (store)
    {
        var key = $"{Get("Platform")}|{Get("PushIdentifier") ?? Get("UserName")}";
        var id = store.Registrations.TryGetValue(key, out var old) ? (string)old["RegistrationId"] : $"{RandomNumberGenerator.GetInt32(100000000, 999999999)}{RandomNumberGenerator.GetInt32(100000000, 999999999)}-{store.Registrations.Count + 1}";
        store.Registrations[key] = new Dictionary<string, object> { ["RegistrationId"] = id, ["UserName"] = Get("UserName"), ["UserId"] = Get("UserId"), ["Platform"] = Get("Platform"), ["PushIdentifier"] = Get("PushIdentifier"), ["Tag"] = Get("Tag"), ["Version"] = Get("Version") };
        return Results.Json(new { RegistrationId = id, ExpirationTime = DateTime.UtcNow.AddDays(90).ToString("yyyy-MM-ddTHH:mm:ssZ") });
    }
});
// ---- the CTE editor link of CteHuman tasks, and controls for tests ----
app.MapGet("/cte/editor/{id:long}", (long id) => Results.Content($"<html><body><h1>CTE editor</h1><p>Task {id}</p></body></html>", "text/html"));
app.MapPost("/_stub/expire-tokens", () => { lock (store) store.ValidAfter = DateTime.UtcNow; return Results.Ok(); });
app.MapPost("/_stub/reset", () => { store.Load(); lock (store) store.ValidAfter = DateTime.UtcNow; return Results.Ok(); });
app.MapGet("/_stub/registrations", () => { lock (store) return Results.Json(store.Registrations.Values.ToList()); });
app.Run();

class Store
{
    public const string Prefix = "BrirenexAuthToken";
    static readonly JsonSerializerOptions Json = Configure(new JsonSerializerOptions());
    readonly string path; readonly int lifetime;
    public Data Data;
    /// <summary>Tokens are signed rather than stored, so a token stays good when the service is started again.</summary>
    static readonly byte[] TokenKey = SHA256.HashData(Encoding.UTF8.GetBytes("BRIRENEX service stand-in"));
    public DateTime ValidAfter;
    public readonly Dictionary<string, Dictionary<string, object>> Registrations = new();
    public Store(string path, int lifetimeSeconds) { this.path = path; lifetime = lifetimeSeconds; Load(); }
    public string Summary => $"{Data.Users.Count} users, {Data.Tasks.Count} tasks, {Data.Events.Count} events from {Path.GetFullPath(path)}";

    public static JsonSerializerOptions Configure(JsonSerializerOptions o)
    {
        o.PropertyNamingPolicy = null; o.PropertyNameCaseInsensitive = true; o.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        return o;
    }
    public static DateTime Now() { var n = DateTime.Now; return new DateTime(n.Year, n.Month, n.Day, n.Hour, n.Minute, n.Second); }
    public static string Short(string username) => username.Split('\\') is { Length: >= 2 } p ? p[1] : username;
    public static object Profile(User u) => new { u.UserId, u.Email, u.AccountGuid, u.MobilePushNotification };
    public static async Task<T> Body<T>(HttpRequest r) where T : class
    {
        try { return await JsonSerializer.DeserializeAsync<T>(r.Body, Json); } catch (JsonException) { return null; }
    }

    /// <summary>Reads data.json; task dates are offsets in days from this hour, event dates from today.</summary>
    public void Load()
    {
        lock (this)
        {
            Data = JsonSerializer.Deserialize<Data>(File.ReadAllText(path), Json);
            var hour = Now().Date.AddHours(DateTime.Now.Hour);
            foreach (var t in Data.Tasks)
            {
                t.PlannedStartDate = hour.AddDays(t.StartIn); t.PlannedEndDate = hour.AddDays(t.DueIn);
                t.StepThresholdStartDate = t.PlannedStartDate.AddHours(-12);
                t.AcceptedDate = t.AcceptedBy != null ? hour.AddDays(-(t.AcceptedAgo ?? 0)) : DateTime.MinValue;
                t.StatusId = t.AcceptedBy != null ? Data.AcceptedStatusId : Data.OfferedStatusId;
            }
            foreach (var e in Data.Events) { e.EventStart = DateTime.Today.AddDays(e.StartIn); e.EventEnd = DateTime.Today.AddDays(e.EndIn); }
            Registrations.Clear();
        }
    }

    public (User, string) SignIn(string username, string password, string tenant)
    {
        lock (this)
        {
            var u = Data.Users.FirstOrDefault(x => (username.Contains('\\') ? x.Username : Short(x.Username)).Equals(username, StringComparison.OrdinalIgnoreCase)
                && x.Password == password && x.Tenant.Equals(tenant ?? "", StringComparison.OrdinalIgnoreCase));
            if (u == null) return (null, null);
            var body = new byte[20];
            BitConverter.TryWriteBytes(body.AsSpan(0, 4), u.UserId);
            BitConverter.TryWriteBytes(body.AsSpan(4, 8), DateTime.UtcNow.Ticks);
            RandomNumberGenerator.Fill(body.AsSpan(12));
            return (u, Convert.ToBase64String(body.Concat(HMACSHA256.HashData(TokenKey, body).Take(16)).ToArray()));
        }
    }

    /// <summary>Runs the handler as the user of the "Authorization: BrirenexAuthToken token" header (the token may be URL-escaped), else 401.</summary>
    public IResult As(HttpContext ctx, Func<User, IResult> handler)
    {
        string h = ctx.Request.Headers.Authorization;
        User u = null;
        if (h != null && h.StartsWith(Prefix + " ", StringComparison.OrdinalIgnoreCase))
            lock (this)
                if (TokenUser(Uri.UnescapeDataString(h.Substring(Prefix.Length + 1).Trim())) is int id)
                    u = Data.Users.FirstOrDefault(x => x.UserId == id);
        if (u == null)
        {
            ctx.Response.Headers.WWWAuthenticate = Prefix;
            return Results.Json(new { Message = "Authorization has been denied for this request." }, statusCode: 401);
        }
        return handler(u);
    }

    /// <summary>The user of a token this service signed, issued after the last reset and within its lifetime.</summary>
    int? TokenUser(string token)
    {
        var bytes = new byte[36];
        if (!Convert.TryFromBase64String(token, bytes, out var n) || n != 36) return null;
        if (!HMACSHA256.HashData(TokenKey, bytes.AsSpan(0, 20)).AsSpan(0, 16).SequenceEqual(bytes.AsSpan(20, 16))) return null;
        var issued = new DateTime(BitConverter.ToInt64(bytes, 4), DateTimeKind.Utc);
        if (issued < ValidAfter || (lifetime > 0 && issued.AddSeconds(lifetime) < DateTime.UtcNow)) return null;
        return BitConverter.ToInt32(bytes, 0);
    }

    public User ByShort(string name) => Data.Users.FirstOrDefault(x => Short(x.Username).Equals(Short(name ?? ""), StringComparison.OrdinalIgnoreCase));

    /// <summary>Calendar calls: 404 for an unknown user, 403 for another user or one without VDB access.</summary>
    public IResult Vdb(User u, string name, Func<IResult> handler)
    {
        lock (this)
        {
            var target = name == null ? u : ByShort(name);
            if (target == null) return Results.Json("User does not exist.", statusCode: 404);
            if (target != u || !u.Vdb) return Results.Json("Access denied.", statusCode: 403);
            return handler();
        }
    }

    public static string Invalid(VendorAvailability b) =>
        b == null ? "The request body is not a valid availability." :
        string.IsNullOrWhiteSpace(b.EventTitle) ? "Title is required" :
        b.EventTitle.Length > 500 ? "Title must be less than 500 characters" :
        b.EventEnd < b.EventStart ? "End Date cannot be before Start Date" : null;

    /// <summary>A task the user may see: offered to them and still open, or accepted by them (any holder with anyAcceptor).</summary>
    public TaskRec Visible(long id, User u, bool anyAcceptor = false) =>
        Data.Tasks.FirstOrDefault(t => t.Id == id && (t.AcceptedBy == u.UserId || t.Offer.Contains(u.UserId) && (anyAcceptor || t.AcceptedBy == null)));

    static readonly Dictionary<string, PropertyInfo> Fields = typeof(TaskDto).GetProperties().ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);

    /// <summary>OData-style page: $orderby "Field [asc|desc], ...", $skip, $top; Count is the count of all matches.</summary>
    public IResult List(HttpContext ctx, Func<TaskRec, bool> filter)
    {
        var q = ctx.Request.Query;
        int top = int.MaxValue, skip = 0;
        if (q.ContainsKey("$top") && !int.TryParse(q["$top"], out top) || q.ContainsKey("$skip") && !int.TryParse(q["$skip"], out skip) || top < 0 || skip < 0)
            return Results.Json(new { Message = "$top and $skip must be non-negative integers." }, statusCode: 400);
        List<TaskDto> all;
        lock (this) all = Data.Tasks.Where(filter).Select(t => Dto(t, ctx)).ToList();
        IOrderedEnumerable<TaskDto> sorted = null;
        foreach (var clause in ((string)q["$orderby"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var w = clause.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (!Fields.TryGetValue(w[0], out var p) || w.Length > 2 || w.Length == 2 && w[1].ToLowerInvariant() is not ("asc" or "desc"))
                return Results.Json(new { Message = $"Cannot order by '{clause}'." }, statusCode: 400);
            Func<TaskDto, object> key = x => p.GetValue(x);
            IComparer<object> cmp = Comparer<object>.Create((a, b) => a is string s ? StringComparer.OrdinalIgnoreCase.Compare(s, (string)b) : Comparer<object>.Default.Compare(a, b));
            bool desc = w.Length == 2 && w[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
            sorted = sorted == null ? (desc ? all.OrderByDescending(key, cmp) : all.OrderBy(key, cmp)) : (desc ? sorted.ThenByDescending(key, cmp) : sorted.ThenBy(key, cmp));
        }
        var items = (sorted?.ThenBy(x => x.Id) ?? all.OrderBy(x => x.Id)).Skip(skip).Take(top).ToList();
        return Results.Json(new { Items = items, Count = all.Count.ToString() });
    }

    public TaskDto Dto(TaskRec t, HttpContext ctx)
    {
        var left = t.PlannedEndDate - Now();
        bool cte = t.TaskType is "CteHuman" or "CteHumanReview";
        return new TaskDto
        {
            Id = t.Id, _remainingTime = left > TimeSpan.Zero ? left.ToString(@"hh\:mm") : "00:00", _remainingDay = left > TimeSpan.Zero ? left.Days.ToString() : "0",
            ProjectName = t.ProjectName, JobName = t.JobName, Name = t.Name, SourceLanguage = t.SourceLanguage, TargetLanguage = t.TargetLanguage, StatusId = t.StatusId,
            AssigneeFullName = Data.Users.FirstOrDefault(u => u.UserId == t.AcceptedBy)?.FullName ?? "", TotalWords = t.TotalWords, EffortWords = t.EffortWords,
            PlannedStartDate = t.PlannedStartDate, PlannedEndDate = t.PlannedEndDate, TaskType = t.TaskType,
            ExternalLink = cte ? $"{ctx.Request.Scheme}://{ctx.Request.Host}/cte/editor/{t.Id}" : "", StepThresholdStartDate = t.StepThresholdStartDate,
            JobInstructions = t.JobInstructions, Instructions = t.Instructions, JobContactFullName = t.JobContactFullName, Flag = 0,
            AcceptedDate = t.AcceptedDate, RejectedDate = DateTime.MinValue, TaskRemainingTime = TimeSpan.FromSeconds(Math.Floor(left.TotalSeconds)),
            TotalItems = t.TotalItems, NoWorkItems = t.NoWorkItems, WorkedItems = t.WorkedItems, TaskProgress = t.TotalItems > 0 ? (float)(t.WorkedItems / t.TotalItems) : 0f,
        };
    }
}

class Data
{
    public int OfferedStatusId { get; set; } = 701;
    public int AcceptedStatusId { get; set; } = 704;
    public List<User> Users { get; set; } = new();
    public List<TaskRec> Tasks { get; set; } = new();
    public Dictionary<string, List<Earning>> Earnings { get; set; } = new();
    public List<VendorAvailability> Events { get; set; } = new();
}

class User
{
    public int UserId { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
    public string Tenant { get; set; }
    public string FullName { get; set; }
    public string Email { get; set; }
    public string AccountGuid { get; set; }
    public bool MobilePushNotification { get; set; }
    public bool Eproc { get; set; }
    public bool Vdb { get; set; }
}

class Earning
{
    public string Currency { get; set; }
    public double Unpaid { get; set; }
    public double CurrentMonth { get; set; }
    public double PreviousMonth { get; set; }
    public double CurrentYear { get; set; }
    public double PreviousYear { get; set; }
}

/// <summary>A task as stored: dates as day offsets from load time, Offer = ids of the users it is offered to.</summary>
class TaskRec : TaskDto
{
    public double StartIn { get; set; }
    public double DueIn { get; set; }
    public double? AcceptedAgo { get; set; }
    public int? AcceptedBy { get; set; }
    public List<int> Offer { get; set; } = new();
}

/// <summary>The app's Task model, field for field.</summary>
class TaskDto
{
    public long Id { get; set; }
    public string _remainingTime { get; set; }
    public string _remainingDay { get; set; }
    public string ProjectName { get; set; }
    public string JobName { get; set; }
    public string Name { get; set; }
    public string SourceLanguage { get; set; }
    public string TargetLanguage { get; set; }
    public int StatusId { get; set; }
    public string AssigneeFullName { get; set; }
    public int TotalWords { get; set; }
    public int EffortWords { get; set; }
    public DateTime PlannedStartDate { get; set; }
    public DateTime PlannedEndDate { get; set; }
    public string TaskType { get; set; }
    public string ExternalLink { get; set; }
    public DateTime StepThresholdStartDate { get; set; }
    public string JobInstructions { get; set; }
    public string Instructions { get; set; }
    public string JobContactFullName { get; set; }
    public int Flag { get; set; }
    public DateTime AcceptedDate { get; set; }
    public DateTime RejectedDate { get; set; }
    public TimeSpan TaskRemainingTime { get; set; }
    public double TotalItems { get; set; }
    public double NoWorkItems { get; set; }
    public double WorkedItems { get; set; }
    public float TaskProgress { get; set; }
}

/// <summary>An availability event; UserId 0 with GlobalEvent marks one shown to everybody. GetCalendarData posts {Username}, read here as UserName.</summary>
class VendorAvailability
{
    public int AvailabilityId { get; set; }
    public string EventTitle { get; set; }
    public string EventDescription { get; set; }
    public DateTime EventStart { get; set; }
    public DateTime EventEnd { get; set; }
    public bool GlobalEvent { get; set; }
    public string UserName { get; set; }
    public int UserId { get; set; }
    public double StartIn { get; set; }
    public double EndIn { get; set; }

    static DateTime Plain(DateTime d) => DateTime.SpecifyKind(d.Kind == DateTimeKind.Unspecified ? d : d.ToLocalTime(), DateTimeKind.Unspecified);
    public void CopyFrom(VendorAvailability b)
    {
        EventTitle = b.EventTitle; EventDescription = b.EventDescription; EventStart = Plain(b.EventStart); EventEnd = Plain(b.EventEnd); GlobalEvent = b.GlobalEvent;
    }
    public object Dto(List<User> users) => new { AvailabilityId, EventTitle, EventDescription, EventStart, EventEnd, GlobalEvent,
        UserName = users.FirstOrDefault(u => u.UserId == UserId) is User u ? Store.Short(u.Username) : "" };
}
