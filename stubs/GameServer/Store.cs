// The stand-in of the game's HTTP server: its users and matches, kept in memory. Every public
// method takes the one lock, answers with the keys ServerManager's callers read, and throws
// Fail with the message the client shows when the request cannot be served.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Fail : Exception
    {
        public Fail(string message) : base(message) { }
    }

    public class User
    {
        public int Id;
        public string Name = "", Email = "", Password = "", SteamId = "", SessionHash = "";
        public DateTime LastSeen;
    }

    public class Match
    {
        public int Id;
        public string Status = "Open"; // Open, Active, Ended
        public int PlayerAId, PlayerBId = -1, TurnId, WinnerId = -1;
        public string Password = "";
        public string Data; // the last Data submitted, as JSON text
        public DateTime LastEdited;
    }

    public class Store
    {
        public const int PollMilliseconds = 5000;
        private static readonly TimeSpan OnlineWindow = TimeSpan.FromMinutes(5);
        private const string PasswordChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private readonly object gate = new object();
        private readonly List<User> users = new List<User>();
        private readonly List<Match> matches = new List<Match>();
        private readonly Random random = new Random();

        public JsonObject Register(string username, string email, string password)
        {
            if (username == "" || email == "" || password == "")
                throw new Fail("Please fill in the username, email and password.");
            lock (gate)
            {
                if (users.Any(u => Same(u.Name, username))) throw new Fail("That username is taken.");
                if (users.Any(u => Same(u.Email, email))) throw new Fail("That email is already registered.");
                User user = AddUser(username, email, password, "");
                return new JsonObject { ["user_id"] = user.Id, ["sessionHash"] = user.SessionHash };
            }
        }

        // The client sends what was typed in its username box as "email": either one is accepted.
        public JsonObject Login(string email, string password)
        {
            if (email == "" || password == "") throw new Fail("Please enter your username and password.");
            lock (gate)
            {
                User user = users.FirstOrDefault(u => u.SteamId == "" && (Same(u.Email, email) || Same(u.Name, email)));
                if (user == null) throw new Fail("Unknown user.");
                if (user.Password != password) throw new Fail("Wrong password.");
                return LoggedIn(user);
            }
        }

        public JsonObject LoginSteam(string steamId, string username)
        {
            if (steamId == "") throw new Fail("No SteamID given.");
            lock (gate)
            {
                User user = users.FirstOrDefault(u => u.SteamId == steamId);
                if (user == null) user = AddUser(username != "" ? username : "Steam " + steamId, "", "", steamId);
                else if (username != "") user.Name = username;
                return LoggedIn(user);
            }
        }

        public JsonObject RequestNotifications(string userId)
        {
            lock (gate)
            {
                FindUser(userId);
                return new JsonObject();
            }
        }

        public JsonObject ListOpen()
        {
            lock (gate)
            {
                return Summaries(matches.Where(m => m.Status == "Open" && m.Password == "" && m.PlayerBId < 0));
            }
        }

        // A message starting with "302" logs the client out: sent when the user id is unknown,
        // as after this server restarts.
        public JsonObject ListMyActive(string userId)
        {
            lock (gate)
            {
                User user = users.FirstOrDefault(u => u.Id.ToString() == userId);
                if (user == null) throw new Fail("302 Unknown user: please log in again.");
                user.LastSeen = DateTime.Now;
                return Summaries(matches.Where(m => m.PlayerAId == user.Id || m.PlayerBId == user.Id));
            }
        }

        public JsonObject CreateMatch(string userId, bool isPrivate)
        {
            lock (gate)
            {
                User user = FindUser(userId);
                var match = new Match { Id = matches.Count + 1, PlayerAId = user.Id, TurnId = -1, LastEdited = Clock() };
                while (isPrivate && (match.Password == "" || matches.Any(m => m.Password == match.Password)))
                    match.Password = new string(Enumerable.Range(0, 6).Select(i => PasswordChars[random.Next(PasswordChars.Length)]).ToArray());
                matches.Add(match);
                var answer = new JsonObject { ["matchID"] = match.Id };
                if (isPrivate) answer["Password"] = match.Password;
                return answer;
            }
        }

        // By match id for a listed match, by password for a private one. The joiner becomes B and
        // moves first; joining again a match one is already B of just gives its data.
        public JsonObject Join(string userId, string matchId, string password)
        {
            lock (gate)
            {
                User user = FindUser(userId);
                Match match = password != null
                    ? matches.FirstOrDefault(m => m.Password != "" && string.Equals(m.Password, password.Trim(), StringComparison.OrdinalIgnoreCase))
                    : FindMatch(matchId);
                if (match == null) throw new Fail(password != null ? "No match has that password." : "Unknown match.");
                if (match.PlayerBId != user.Id)
                {
                    if (match.PlayerAId == user.Id) throw new Fail("You cannot join your own match.");
                    if (match.Status == "Ended") throw new Fail("That match is over.");
                    if (match.PlayerBId >= 0) throw new Fail("That match is full.");
                    if (match.Data == null) throw new Fail("That match is not ready yet: try again shortly.");
                    match.PlayerBId = user.Id;
                    match.TurnId = user.Id;
                    match.Status = "Active";
                    match.LastEdited = Clock();
                }
                return new JsonObject { ["data"] = ParseData(match) };
            }
        }

        // matchId -1 with a Steam launch session id: the session id is taken as the match id (guess).
        public JsonObject Get(string matchId, string steamSessionId)
        {
            lock (gate)
            {
                Match match = FindMatch(matchId == "-1" && steamSessionId != "" ? steamSessionId : matchId);
                if (match == null) throw new Fail("Unknown match.");
                return new JsonObject { ["data"] = ParseData(match) };
            }
        }

        public JsonObject Submit(string userId, string matchId, string data, string nextTurn, string winnerId)
        {
            JsonNode parsed = null;
            try { parsed = JsonNode.Parse(data, null, new JsonDocumentOptions { MaxDepth = 512 }); }
            catch (JsonException) { }
            if (!(parsed is JsonObject)) throw new Fail("The game data is not a JSON object.");
            if (!int.TryParse(nextTurn, out int next)) throw new Fail("NextTurn is not a user id.");
            int winner = -1;
            if (winnerId != null && !int.TryParse(winnerId, out winner)) throw new Fail("WinnerID is not a user id.");
            lock (gate)
            {
                User user = FindUser(userId);
                Match match = FindMatch(matchId);
                if (match == null) throw new Fail("Unknown match.");
                if (match.PlayerAId != user.Id && match.PlayerBId != user.Id) throw new Fail("You are not a player of that match.");
                if (match.Status == "Ended") throw new Fail("That match is over.");
                match.Data = data;
                // Nobody's turn until an opponent joins: the creator's client then sees the turn
                // come to it (its moved-match check) however late it polls.
                if (match.PlayerBId >= 0) match.TurnId = next;
                match.LastEdited = Clock();
                if (winnerId != null)
                {
                    match.Status = "Ended";
                    match.WinnerId = winner;
                }
                return new JsonObject();
            }
        }

        private User AddUser(string name, string email, string password, string steamId)
        {
            var user = new User { Id = users.Count + 1, Name = name, Email = email, Password = password, SteamId = steamId };
            user.SessionHash = Guid.NewGuid().ToString("N");
            users.Add(user);
            return user;
        }

        private JsonObject LoggedIn(User user)
        {
            user.LastSeen = DateTime.Now;
            return new JsonObject
            {
                ["poll_game"] = PollMilliseconds, ["user_id"] = user.Id,
                ["username"] = user.Name, ["sessionHash"] = user.SessionHash
            };
        }

        private User FindUser(string userId)
        {
            User user = users.FirstOrDefault(u => u.Id.ToString() == userId);
            if (user == null) throw new Fail("Unknown user.");
            user.LastSeen = DateTime.Now;
            return user;
        }

        private Match FindMatch(string matchId)
        {
            return matches.FirstOrDefault(m => m.Id.ToString() == matchId);
        }

        private static JsonNode ParseData(Match match)
        {
            if (match.Data == null) throw new Fail("That match has no game data yet.");
            return JsonNode.Parse(match.Data, null, new JsonDocumentOptions { MaxDepth = 512 });
        }

        private JsonObject Summaries(IEnumerable<Match> list)
        {
            var array = new JsonArray();
            foreach (Match m in list.OrderByDescending(m => m.LastEdited))
            {
                User a = users.First(u => u.Id == m.PlayerAId);
                User b = users.FirstOrDefault(u => u.Id == m.PlayerBId);
                array.Add(new JsonObject
                {
                    ["ID"] = m.Id, ["LastEdited"] = m.LastEdited.ToString("yyyy-MM-dd HH:mm:ss"),
                    ["Status"] = m.Status, ["TurnID"] = m.TurnId,
                    ["PlayerAID"] = a.Id, ["PlayerAName"] = a.Name, ["PlayerASteamID"] = a.SteamId,
                    ["PlayerAStatus"] = Presence(a),
                    ["PlayerBID"] = m.PlayerBId, ["PlayerBName"] = b?.Name ?? "", ["PlayerBSteamID"] = b?.SteamId ?? "",
                    ["PlayerBStatus"] = b == null ? "offline" : Presence(b),
                    ["Password"] = m.Password, ["WinnerID"] = m.WinnerId
                });
            }
            return new JsonObject { ["matches"] = array };
        }

        // LastEdited is in UTC: ExistingGameRow compares it with the player's UTC time.
        private static DateTime Clock()
        {
            return DateTime.UtcNow;
        }

        private static string Presence(User user)
        {
            return DateTime.Now - user.LastSeen < OnlineWindow ? "online" : "offline";
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
