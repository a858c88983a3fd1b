// Stand-in for the listings API server (stubs/ListingsApi): a small working replacement serving data/ (one JSON file a data set a
// development in data/{id}/, the asset files in data/files/) to the routes BraviLor's services call, with customers and favourites kept in memory.
// Start: dotnet run --project stubs/ListingsApi -- --port 5080 [--data <folder>]
using System.Collections.Concurrent;
using System.Net.Mail;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.StaticFiles;

var port = 5080;
var dataDir = Path.Combine(AppContext.BaseDirectory, "data");
for (var i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    if (args[i] == "--data") dataDir = Path.GetFullPath(args[i + 1]);
}
var baseUrl = $"http://127.0.0.1:{port}/";
var filesDir = Path.Combine(dataDir, "files");

// Each development's (or group's) data/{id}/startup.json names its registration key.
var keys = new Dictionary<int, string>();
foreach (var dir in Directory.GetDirectories(dataDir))
    if (int.TryParse(Path.GetFileName(dir), out var id) && Read(id, "startup") is { } startup)
        keys[id] = Str(startup["registrationKey"]);

// Data sets: route name -> file in data/{id}/, and how many path segments follow the id ({deviceType}, {ignoreLockState}).
var sets = new Dictionary<string, (string File, int Extra)>
{
    ["GetStartupInformation"] = ("startup", 0), ["GetDevelopmentSettings"] = ("developmentSettings", 1),
    ["GetStyle"] = ("theme", 1), ["GetMenuItems"] = ("menuItems", 2), ["GetPlots"] = ("plots", 1),
    ["GetPlotsContainer"] = ("plotContainers", 1), ["GetGalleries"] = ("galleries", 1),
    ["GetPlotListingSettings"] = ("plotListingSettings", 0), ["GetLocalArea"] = ("localArea", 1),
    ["GetThreeDSitePlan"] = ("siteplan3D", 1), ["GetGdprInformation"] = ("gdpr", 0),
};
var tokens = new ConcurrentDictionary<string, int>();            // asset token -> development id
var customers = new Dictionary<(int, string), Customer>();       // (development id, lower-case e-mail) -> customer
var contentTypes = new FileExtensionContentTypeProvider();

var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls(baseUrl);
var app = builder.Build();

// The data sets, as the files hold them; "{api}" in a file stands for this server's URL (asset and web URLs).
app.MapGet("/api/v1/{set}/{id:int}/{**rest}", (HttpContext ctx, string set, int id, string rest) =>
{
    var segments = (rest ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
    if (!sets.TryGetValue(set, out var data) || segments.Length != data.Extra) return Results.NotFound();
    if (data.Extra > 0 && !bool.TryParse(segments[^1], out _)) return Text(400, "ignoreLockState must be True or False.");
    if (data.Extra == 2 && segments[0] is not ("1" or "2" or "4")) return Text(400, "deviceType must be 1 (wall), 2 (tablet) or 4 (customer).");
    if (Refuse(ctx, id) is { } refusal) return refusal;
    var path = Path.Combine(dataDir, id.ToString(), data.File + ".json");
    return File.Exists(path) ? Results.Text(File.ReadAllText(path).Replace("{api}", baseUrl), "application/json")
        : Text(404, $"Development {id} has no {data.File} data.");
});

app.MapPost("/AssetsApi/authenticate", async (HttpContext ctx) =>
{
    if (await Body(ctx) is not JsonObject body) return Text(400, "Expected a JSON object.");
    var id = Int(body["DevelopmentId"]) ?? 0;
    if (Refuse(ctx, id) is { } refusal) return refusal;
    if (Str(body["DevelopmentRegistrationKey"]) != keys[id]) return Text(401, "DevelopmentRegistrationKey does not match the development.");
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = id;
    ctx.Response.Cookies.Append("AssetsToken", token, new CookieOptions { Path = "/AssetsApi", HttpOnly = true });
    return Results.Json(new { token, developmentId = id });
});

app.MapPost("/AssetsApi/get-sizes/{id:int}", async (HttpContext ctx, int id) =>
{
    if (AssetDevelopment(ctx) != id) return Text(401, $"Not authenticated for the assets of development {id}.");
    if (await Body(ctx) is not JsonArray names) return Text(400, "Expected a JSON array of file names.");
    var sizes = new Dictionary<string, long>();
    foreach (var name in names.Select(Str))
        if (FilePath(name) is { } path) sizes[name] = new FileInfo(path).Length;
    return Results.Json(sizes);
});

app.MapGet("/AssetsApi/{file}", (HttpContext ctx, string file) =>
{
    if (AssetDevelopment(ctx) is null) return Text(401, "Not authenticated for assets.");
    if (FilePath(file) is not { } path) return Text(404, $"No asset named {file}.");
    return Results.File(path, contentTypes.TryGetContentType(file, out var type) ? type : "application/octet-stream");
});

app.MapPost("/v2/CreateCustomer", async (HttpContext ctx) =>
{
    if (KeyDevelopment(ctx) is not int dev) return Text(401, "Invalid Registration-Key.");
    var body = await Body(ctx);
    string name = Str(body?["name"]), surname = Str(body?["surname"]), email = Str(body?["email"]);
    if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(surname) || string.IsNullOrWhiteSpace(email))
        return Text(400, "Name, surname and e-mail are required.");
    if (!MailAddress.TryCreate(email, out _)) return Text(400, $"'{email}' is not a valid e-mail address.");
    lock (customers)
    {
        if (!customers.TryAdd((dev, email.ToLowerInvariant()), new Customer(name, surname, email)))
            return Text(400, $"A customer with the e-mail {email} already exists.");
    }
    return Results.Json(new { name, surname, email });
});

app.MapGet("/v2/GetCustomerFavourites/{email}", (HttpContext ctx, string email) =>
{
    if (KeyDevelopment(ctx) is not int dev) return Text(401, "Invalid Registration-Key.");
    lock (customers)
    {
        if (!customers.TryGetValue((dev, email.ToLowerInvariant()), out var c)) return Text(404, $"No customer with the e-mail {email}.");
        return Results.Json(new { name = c.Name, surname = c.Surname, email = c.Email, customerFavoritePlotIds = c.Favourites.ToArray() });
    }
});

app.MapPost("/v2/AddPlotsCustomerFavourites", (HttpRequest req) => Favourites(req.HttpContext, true, (c, ids) =>
    c.Favourites.AddRange(ids.Where(id => !c.Favourites.Contains(id)).Distinct())));

// With plotIds: removes those plots; without: clears the customer's favourites.
app.MapDelete("/v2/ClearPlotsFromCustomerFavourites", (HttpRequest req) => Favourites(req.HttpContext, false, (c, ids) =>
{
    if (ids == null) c.Favourites.Clear();
    else c.Favourites.RemoveAll(ids.Contains);
}));

app.MapPost("/api/v1/SendEMail", async (HttpContext ctx) =>
{
    if (await Body(ctx) is not JsonObject body) return Text(400, "Expected a JSON object.");
    var id = Int(body["developmentId"]) ?? 0;
    if (Refuse(ctx, id) is { } refusal) return refusal;
    var to = Strings(body["to"]);
    var copies = (Strings(body["cc"]) ?? []).Concat(Strings(body["bcc"]) ?? []);
    if (to is not { Length: > 0 } || to.Concat(copies).Any(a => !MailAddress.TryCreate(a, out _)))
        return Text(400, "At least one recipient is required, and every address must be a valid e-mail address.");
    int[] plotIds = Ints(body["plotIds"]) ?? [], sitePlanIds = Ints(body["sitePlanIds"]) ?? [];
    if (plotIds.Length + sitePlanIds.Length == 0) return Text(400, "There are no plots or site plans to send.");
    var unknown = plotIds.Except(PlotIds(id)).Select(p => $"plot {p}")
        .Concat(sitePlanIds.Except(ContainerIds(Read(id, "plotContainers"))).Select(s => $"site plan {s}")).ToList();
    if (unknown.Count > 0) return Text(400, $"Development {id} has no {string.Join(", ", unknown)}.");
    Console.WriteLine($"SendEMail: development {id}, mail type {Int(body["mailType"])}, to {string.Join(", ", to)}" +
        $" ({Str(body["name"])} {Str(body["surname"])}): plots [{string.Join(", ", plotIds)}], site plans [{string.Join(", ", sitePlanIds)}]");
    return Results.Json(new { sent = true, to, plotIds, sitePlanIds });
});

await app.StartAsync();
Console.WriteLine($"Listening on {baseUrl}");
await app.WaitForShutdownAsync();

// 401 unless the Registration-Key header is the development's key (404 for a development data/ doesn't hold).
IResult Refuse(HttpContext ctx, int id) =>
    !keys.TryGetValue(id, out var key) ? Text(404, $"No development {id}.")
    : ctx.Request.Headers["Registration-Key"] == key ? null : Text(401, $"Invalid Registration-Key for development {id}.");

int? KeyDevelopment(HttpContext ctx) =>
    keys.Where(k => k.Value == ctx.Request.Headers["Registration-Key"]).Select(k => (int?)k.Key).FirstOrDefault();

// The development an asset call is for: from its Registration-Key and from its token (the AssetsToken cookie that
// authenticate set), each checked when sent; both must name the same development.
int? AssetDevelopment(HttpContext ctx)
{
    var byKey = KeyDevelopment(ctx);
    if (!ctx.Request.Cookies.TryGetValue("AssetsToken", out var token)) return byKey;
    if (!tokens.TryGetValue(token, out var byToken)) return null;
    return byKey is null || byKey == byToken ? byToken : null;
}

async Task<IResult> Favourites(HttpContext ctx, bool idsRequired, Action<Customer, int[]> change)
{
    if (KeyDevelopment(ctx) is not int dev) return Text(401, "Invalid Registration-Key.");
    var body = await Body(ctx);
    var email = Str(body?["customerEMail"]);
    var ids = Ints(body?["plotIds"]);
    if (string.IsNullOrWhiteSpace(email)) return Text(400, "customerEMail is required.");
    if (idsRequired && ids is not { Length: > 0 }) return Text(400, "plotIds is required.");
    if (ids != null && ids.Except(PlotIds(dev)).ToList() is { Count: > 0 } unknown)
        return Text(400, $"Development {dev} has no plot {string.Join(", ", unknown)}.");
    lock (customers)
    {
        if (!customers.TryGetValue((dev, email.ToLowerInvariant()), out var c)) return Text(404, $"No customer with the e-mail {email}.");
        change(c, ids);
        return Results.Json(new { email = c.Email, customerFavoritePlotIds = c.Favourites.ToArray() });
    }
}

JsonNode Read(int id, string file)
{
    var path = Path.Combine(dataDir, id.ToString(), file + ".json");
    return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
}

IEnumerable<int> PlotIds(int id) => (Read(id, "plots") as JsonArray ?? []).Select(p => Int(p["Id"]) ?? 0);

IEnumerable<int> ContainerIds(JsonNode containers) => (containers as JsonArray ?? [])
    .SelectMany(c => ContainerIds(c["PlotContainers"]).Prepend(Int(c["Id"]) ?? 0));

string FilePath(string name) =>
    !string.IsNullOrEmpty(name) && Path.GetFileName(name) == name && File.Exists(Path.Combine(filesDir, name)) ? Path.Combine(filesDir, name) : null;

static IResult Text(int status, string message) => Results.Text(message, "text/plain", statusCode: status);

static async Task<JsonNode> Body(HttpContext ctx)
{
    try { return await JsonNode.ParseAsync(ctx.Request.Body); }
    catch (JsonException) { return null; }
}

static string Str(JsonNode n) => n is JsonValue v && v.TryGetValue(out string s) ? s : null;
static int? Int(JsonNode n) => n is JsonValue v && v.TryGetValue(out int i) ? i : null;
static string[] Strings(JsonNode n) => n is JsonArray a && a.All(x => Str(x) != null) ? a.Select(Str).ToArray() : null;
static int[] Ints(JsonNode n) => n is JsonArray a && a.All(x => Int(x) != null) ? a.Select(x => Int(x).Value).ToArray() : null;

record Customer(string Name, string Surname, string Email)
{
    public List<int> Favourites { get; } = new();
}
