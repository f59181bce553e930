// The stand-in of the game's HTTP server: the endpoints ServerManager calls, under /api/, for
// gameId 2. Every answer is HTTP 200 with a JSON object: "success": true and the keys the
// client reads, or "success": false and a "message".
//   dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080
// In-process (tests): var app = GameServer.Program.Start("http://127.0.0.1:0"); app.Urls then
// holds the bound address (the client's base is it + "/api/"); end with app.StopAsync().
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class Program
    {
        public const string GameId = "2";

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>Builds and starts a quiet server with fresh state on the given address.</summary>
        public static WebApplication Start(string url)
        {
            WebApplication app = Build(new[] { "--urls", url, "--Logging:LogLevel:Default", "Warning" });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            WebApplication app = builder.Build();
            var store = new Store();

            Map(app, "POST", "/api/register", (a, r) => store.Register(Arg(a, "Username"), Arg(a, "Email"), Arg(a, "Password")));
            Map(app, "POST", "/api/login", (a, r) => store.Login(Arg(a, "email"), Arg(a, "password")));
            // POST from LoginSteam, GET with the same fields from SimpleLoginSteam.
            Map(app, "GET,POST", "/api/login_steamId", (a, r) => store.LoginSteam(Arg(a, "SteamID"), Arg(a, "Username")));
            Map(app, "GET", "/api/request_notifications/{game}", (a, r) => store.RequestNotifications(Arg(a, "user_id")));
            Map(app, "GET", "/api/list_open/{game}", (a, r) => store.ListOpen());
            Map(app, "GET", "/api/list_my_active/{game}", (a, r) => store.ListMyActive(Arg(a, "user_id")));
            Map(app, "GET", "/api/create_match/{game}", (a, r) => store.CreateMatch(Arg(a, "user_id"), false));
            Map(app, "GET", "/api/create_match_private/{game}", (a, r) => store.CreateMatch(Arg(a, "user_id"), true));
            // Called as join_match/2/?match_id=... or join_match/2/?password=... (trailing slash).
            Map(app, "GET", "/api/join_match/{game}", (a, r) =>
                store.Join(Arg(a, "user_id"), Arg(a, "match_id"), a.ContainsKey("password") ? Arg(a, "password") : null));
            Map(app, "GET", "/api/get/{game}/{match}", (a, r) => store.Get(r["match"] as string, Arg(a, "steam_session_id")));
            Map(app, "POST", "/api/submit", (a, r) =>
            {
                if (Arg(a, "GameID") != GameId) throw new Fail("Unknown game.");
                return store.Submit(Arg(a, "UserID"), Arg(a, "MatchID"), Arg(a, "Data"), Arg(a, "NextTurn"),
                    a.ContainsKey("WinnerID") ? Arg(a, "WinnerID") : null);
            });
            app.MapFallback((HttpContext c) => Answer(null, "Unknown endpoint: " + c.Request.Method + " " + c.Request.Path));
            return app;
        }

        // Maps one endpoint: the query string and form fields become one set of arguments; a
        // {game} other than 2 and any Fail give "success": false.
        private static void Map(WebApplication app, string methods, string pattern,
            Func<Dictionary<string, string>, RouteValueDictionary, JsonObject> handler)
        {
            app.MapMethods(pattern, methods.Split(','), async (HttpContext context) =>
            {
                var args = new Dictionary<string, string>();
                foreach (var pair in context.Request.Query) args[pair.Key] = pair.Value.ToString();
                if (context.Request.HasFormContentType)
                {
                    foreach (var pair in await context.Request.ReadFormAsync()) args[pair.Key] = pair.Value.ToString();
                }
                RouteValueDictionary route = context.Request.RouteValues;
                try
                {
                    if (route.ContainsKey("game") && (route["game"] as string) != GameId) throw new Fail("Unknown game.");
                    return Answer(handler(args, route), null);
                }
                catch (Fail fail)
                {
                    return Answer(null, fail.Message);
                }
            });
        }

        private static string Arg(Dictionary<string, string> args, string key)
        {
            return args.TryGetValue(key, out string value) ? value : "";
        }

        private static IResult Answer(JsonObject body, string failure)
        {
            JsonObject json = body ?? new JsonObject();
            json["success"] = failure == null;
            if (failure != null) json["message"] = failure;
            return Results.Text(json.ToJsonString(), "application/json");
        }
    }
}
