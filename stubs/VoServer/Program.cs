// Stand-in for the VO server (the LorsaVex web application's server), which cannot be had here.
// It offers what PelriDor.exe uses of it:
//  - the SignalR hub /shellhub (?hardwareId=<guid>): "messageReceived"(string) to the shell, "Say"(string) from it;
//  - POST /send/{hardwareId} (raw text body): a message to that shell; GET /said/{hardwareId}: what it said;
//    GET /calls: the API calls received ({path, body, token});
//  - the API calls under /vo/ answered from members, cards and fingers in memory, seeded from seed.json;
//  - GET /update/<file>: the update folder (folder update/ beside seed.json, or STANDIN_UPDATE_DIR).
// Listens on http://127.0.0.1:5080 unless --urls (or ASPNETCORE_URLS) says otherwise.
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.AddSignalR();
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
string root = builder.Environment.ContentRootPath;
var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(builder.Configuration["seed"] ?? Path.Combine(root, "seed.json")),
    new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
builder.Services.AddSingleton(store);
var app = builder.Build();

string updateDir = Path.GetFullPath(Environment.GetEnvironmentVariable("STANDIN_UPDATE_DIR") ?? Path.Combine(root, "update"));
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(updateDir), RequestPath = "/update" });
app.MapHub<ShellHub>("/shellhub");

app.MapPost("/send/{hardwareId}", async (string hardwareId, HttpRequest request, IHubContext<ShellHub> hub) =>
{
    string message = await new StreamReader(request.Body).ReadToEndAsync();
    Console.WriteLine($"To {hardwareId}: {message}");
    await hub.Clients.Group(hardwareId).SendAsync("messageReceived", message);
    return Results.Text("ok");
});
app.MapGet("/said/{hardwareId}", (string hardwareId) => { lock (store) return Results.Json(store.Said.GetValueOrDefault(hardwareId)?.ToList() ?? new List<string>()); });
app.MapGet("/calls", () => { lock (store) return Results.Json(store.Calls.ToList()); });

app.MapPost("/vo/{**api}", async (string api, HttpRequest request) =>
{
    string body = await new StreamReader(request.Body).ReadToEndAsync();
    lock (store)
    {
        store.Calls.Add(new Call(request.Path, body, request.Headers["token"].ToString()));
        var d = JsonNode.Parse(string.IsNullOrWhiteSpace(body) ? "{}" : body) as JsonObject ?? new JsonObject();
        return Results.Json(store.Answer(api.Trim('/').ToLowerInvariant(), d));
    }
});

app.Run();

class ShellHub(Store store) : Hub
{
    string HardwareId => Context.GetHttpContext()?.Request.Query["hardwareId"].ToString() ?? "";

    public override async Task OnConnectedAsync()
    {
        Console.WriteLine($"Shell {HardwareId} connected");
        await Groups.AddToGroupAsync(Context.ConnectionId, HardwareId);
        await base.OnConnectedAsync();
    }

    public void Say(string message)
    {
        Console.WriteLine($"From {HardwareId}: {message}");
        lock (store)
        {
            if (!store.Said.TryGetValue(HardwareId, out var said)) store.Said[HardwareId] = said = new List<string>();
            said.Add(message);
        }
    }
}

record Call(string path, string body, string token);

class Member
{
    public int MemberId { get; set; }
    public string Guid { get; set; }
    public string GivenName { get; set; }
    public string Prefix { get; set; }
    public string Surname { get; set; }
    public string Partner55Id { get; set; }
    public string Cardnr { get; set; }
    public string Address { get; set; }
    public string Pccity { get; set; }
    public string Birthday { get; set; }
    public string Code { get; set; }
    public string Picture { get; set; }
}

class Finger
{
    public int MemberId { get; set; }
    public string Template { get; set; }
}

class Store
{
    public List<Member> Members { get; set; } = new();
    public List<Finger> Fingers { get; set; } = new();
    public Dictionary<string, List<string>> Said { get; } = new();
    public List<Call> Calls { get; } = new();
    readonly HashSet<string> handedOut = new();

    static int Int(JsonNode n) => int.TryParse(n?.ToString(), out int i) ? i : 0;
    static string Str(JsonNode n) => n?.ToString() ?? "";
    static string Join(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));
    Member ById(JsonNode n) => Members.FirstOrDefault(m => m.MemberId == Int(n));
    object FingerData() => new { result = "ok", fingerData = Fingers.Select(f => new { f.MemberId, f.Template }).ToList() };

    public object Answer(string api, JsonObject d)
    {
        Member member;
        switch (api)
        {
            case "fingers2":
                return FingerData();
            case "fingers/add":
                if ((member = ById(d["memberId"])) == null) return new { result = "Lid niet gevonden" };
                Fingers.Add(new Finger { MemberId = member.MemberId, Template = Str(d["template"]) });
                return new { result = "ok" };
            case "fingers/remove":
                Fingers.RemoveAll(f => f.MemberId == Int(d["d"]));
                return FingerData();
            case "members/get/bycard":
                string cardnr = Str(d["cardnr"]);
                member = Members.FirstOrDefault(m => cardnr != "" && m.Cardnr == cardnr);
                if (member == null) return new { result = "ok", pageData = new { status = "not found" } };
                return new { result = "ok", pageData = new { status = "found", personData = new {
                    givenName = member.GivenName, prefix = member.Prefix, surname = member.Surname,
                    partner55Id = member.Partner55Id, memberId = member.MemberId } } };
            case "members/update":
                if ((member = ById(d["memberId"])) == null) return new { result = "Lid niet gevonden" };
                member.Cardnr = Str(d["cardnr"]);
                return new { result = "ok" };
            case "cardentered":
                string cardLink = Str(d["cardLink"]);
                if (cardLink == "" || !Members.Any(m => m.Cardnr == cardLink))
                    return new { result = "ok", messageType = "error", message = "Kaart onbekend" };
                return new { result = "ok", messageType = "success", portName = "" };
            case "fingerentered":
                if (ById(d["memberId"]) == null) return new { result = "Vinger onbekend" };
                return new { result = "ok", messageType = "success" };
            case "member/gettempguid":
                string guid = Str(d["memberGuid"]);
                member = Members.FirstOrDefault(m => string.Equals(m.Guid, guid, StringComparison.OrdinalIgnoreCase));
                if (member == null) return new { result = "Lid niet gevonden" };
                if (!handedOut.Add(guid)) { handedOut.Remove(guid); return new { result = "empty" }; }
                string initial = string.IsNullOrEmpty(member.GivenName) ? "" : member.GivenName[0] + ".";
                return new {
                    result = "ok",
                    nameIL = Join(initial, member.Prefix, member.Surname),
                    nameILF = Join(initial, member.Prefix, member.Surname) + ", " + member.GivenName,
                    nameFL = Join(member.GivenName, member.Prefix, member.Surname),
                    address = member.Address, pccity = member.Pccity,
                    barcode = member.Cardnr, qrcode = System.Guid.NewGuid().ToString(),
                    picture = member.Picture, lastname = member.Surname, birthday = member.Birthday,
                    code = member.Code, prefix = member.Prefix, firstname = member.GivenName };
            default:
                return new { result = "Onbekende aanroep " + api };
        }
    }
}
