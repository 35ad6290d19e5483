// Stand-in for the app's sync API (and the core API's user preferences, and the core and service APIs' feedback and
// exercise ratings): what a signed-in user (Bearer token) pushes is kept per user, in memory or in
// dataFolder/userdata.json, and returned on pull; feedback and ratings are kept there too; licences are refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

class UserData
{
    public class Row
    {
        public string User { get; set; }
        public string Type { get; set; }
        public string Key { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
        public JsonObject Item { get; set; }
    }

    public List<Row> Rows { get; set; } = new();
    public Dictionary<string, JsonObject> Scores { get; set; } = new();
    public Dictionary<string, JsonObject> Preferences { get; set; } = new();
    public List<JsonObject> Feedback { get; set; } = new();
    public List<JsonObject> Ratings { get; set; } = new();
    public int LastId { get; set; }

    public static void Map(WebApplication app, string dataFolder)
    {
        var file = dataFolder == null ? null : Path.Combine(Directory.CreateDirectory(dataFolder).FullName, "userdata.json");
        var data = file != null && File.Exists(file) ? JsonSerializer.Deserialize<UserData>(File.ReadAllText(file)) : new UserData();
        IResult Read(Func<IResult> read) { lock (data) return read(); }
        IResult Write(Action change)
        {
            lock (data)
            {
                change();
                if (file != null)
                {
                    Directory.CreateDirectory(dataFolder);
                    File.WriteAllText(file, JsonSerializer.Serialize(data));
                }
            }
            return Results.Ok();
        }

        var sync = app.MapGroup("/sync/api");
        var preferences = app.MapGroup("/core/api/UserPreferences");
        foreach (var group in new[] { sync, preferences })
            group.AddEndpointFilter(async (f, next) => User(f.HttpContext) == null ? Results.Unauthorized() : await next(f));

        // POST {Type}s/Push: [SyncObj], one row per LogKey.
        sync.MapPost("{type}/Push/{**rest}", (string type, List<JsonObject> items, HttpContext c) => Write(() =>
        {
            foreach (var item in items)
            {
                var key = (string)item["LogKey"];
                data.Rows.RemoveAll(r => r.User == User(c) && r.Type == type && r.Key == key);
                item["id"] = ++data.LastId;
                data.Rows.Add(new Row { User = User(c), Type = type, Key = key, UpdatedAt = DateTimeOffset.UtcNow, Item = item });
            }
        }));
        // GET WorkoutLogs/Pull or User{Type}s/Pull ?page&count[&since=FILETIME]: the user's rows changed after since.
        sync.MapGet("{type}/Pull/{**rest}", (string type, HttpContext c) => Read(() => Page(data.Rows.Where(r =>
            r.User == User(c) && r.Type == (type.StartsWith("User") ? type[4..] : type) && r.UpdatedAt.ToFileTime() > Number(c.Request.Query["since"], 0)), c)));
        sync.MapGet("{type}/count/{**rest}", (string type, HttpContext c) => Read(() => Results.Json(data.Rows.Count(r => r.User == User(c) && r.Type == type))));
        sync.MapDelete("{type}/{key}/{**rest}", (string type, string key, HttpContext c) => Write(() => data.Rows.RemoveAll(r => r.User == User(c) && r.Type == type && r.Key == key)));
        // GET UserWorkouts?page&count: the workouts other users share.
        sync.MapGet("UserWorkouts", (HttpContext c) => Read(() => Page(data.Rows.Where(r => r.Type == "Workouts" && r.User != User(c) && (bool?)r.Item["IsShared"] == true), c)));
        sync.MapGet("UserScores/{**rest}", (HttpContext c) => Read(() => data.Scores.TryGetValue(User(c), out var score) ? Results.Json(score) : Results.NotFound()));
        sync.MapPost("UserScores/{**rest}", (JsonObject score, HttpContext c) => Write(() => data.Scores[User(c)] = score));
        // No licence is ever granted: the client reads a non-2xx answer as "no licence".
        sync.Map("UserLicenses/{**rest}", () => Results.StatusCode(StatusCodes.Status403Forbidden));
        preferences.MapGet("get/{**rest}", (HttpContext c) => Read(() => data.Preferences.TryGetValue(User(c), out var user) ? Results.Json(user) : Results.NotFound()));
        preferences.MapPost("new/{**rest}", (JsonObject user, HttpContext c) => Write(() => data.Preferences[User(c)] = user));
        // A signed-in user's feedback comes on the core API (Bearer), a guest's and every rating on the service API (Basic).
        foreach (var api in new[] { "core", "service" })
            app.MapPost($"/{api}/api/NewFeedback/{{**rest}}", (JsonObject feedback) => Write(() => data.Feedback.Add(feedback)));
        app.MapPost("/service/api/NewRating/{**rest}", (JsonObject rating) => Write(() => data.Ratings.Add(rating)));
    }

    static string User(HttpContext c)
    {
        var header = c.Request.Headers.Authorization.ToString();
        // The sign-in stand-in's id token is "<account id>.<random>": the account id is the user.
        return header.StartsWith("Bearer ") && header.Length > 7 ? header[7..].Split('.')[0] : null;
    }

    // The client may append its last catalogue parameter ("/1/en") to the query, so only the leading digits count.
    static long Number(string value, long otherwise) => long.TryParse(new string((value ?? "").TakeWhile(char.IsDigit).ToArray()), out var n) ? n : otherwise;

    static IResult Page(IEnumerable<Row> rows, HttpContext c)
    {
        var count = (int)Number(c.Request.Query["count"], 10);
        return Results.Json(rows.Skip(((int)Number(c.Request.Query["page"], 1) - 1) * count).Take(count).Select(r => r.Item).ToList());
    }
}
