// Stand-in for the app's own backend (core, sync, IAP and service APIs), one server for the four base addresses:
// IXVATEC_API_URL + /core/api/, /sync/api/, /iap/api/ and /service/api/.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class ApiServer
{
    public static void Main(string[] args) => Build(args, null).Run();

    // Tests: Start("http://127.0.0.1:0") picks a free port, read back from app.Urls; dataFolder keeps the users' data on disk.
    public static WebApplication Start(string url, string dataFolder = null)
    {
        var app = Build(new[] { "--urls", url }, dataFolder);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    static WebApplication Build(string[] args, string dataFolder)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        var seed = Path.Combine(AppContext.BaseDirectory, "seed");
        app.MapGet("/core/api/{function}/{**rest}", (string function, string rest, HttpContext c) => Catalogue(seed, function.ToLowerInvariant(), rest, c));
        // Every purchase verification is refused: the client reads a non-2xx answer as "not verified".
        app.Map("/iap/api/{**rest}", () => Results.StatusCode(403));
        UserData.Map(app, dataFolder);
        return app;
    }

    // GET {function}[/{param}]: seed/{function}.json (or .txt, served as plain text), the same in every language;
    // Workout/{id}/{lang} is one of seed/workouts.json. Last-Modified is the seed file's time.
    static IResult Catalogue(string seed, string function, string rest, HttpContext c)
    {
        var file = Directory.GetFiles(seed, (function == "workout" ? "workouts" : function) + ".*").FirstOrDefault();
        if (file == null)
            return Results.NotFound();
        var time = File.GetLastWriteTimeUtc(file);
        var modified = new DateTimeOffset(time.AddTicks(-(time.Ticks % TimeSpan.TicksPerSecond)), TimeSpan.Zero);
        c.Response.GetTypedHeaders().LastModified = modified;
        if (c.Request.GetTypedHeaders().IfModifiedSince >= modified)
            return Results.StatusCode(StatusCodes.Status304NotModified);
        var text = File.ReadAllText(file).Trim();
        if (function == "workout")
        {
            var workout = JsonNode.Parse(text).AsArray().FirstOrDefault(w => w["id"].ToString() == rest?.Split('/')[0]);
            return workout == null ? Results.NotFound() : Results.Text(workout.ToJsonString(), "application/json");
        }
        return Results.Text(text, file.EndsWith(".json") ? "application/json" : "text/plain");
    }
}
