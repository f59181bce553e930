// The rules online play rests on: match summaries, the lobby's tabs, the poll's moved-match check
// and the game's JSON as the server stores and hands it back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BestHTTP;
using PlayerStandIn;
using UnityEngine;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>
    /// Tests share the static DoomstarUser.me; those that need a server start one with
    /// Scene.StartServer and stop it in a finally block.
    /// </summary>
    public class OnlineRulesTests
    {
        /// <summary>
        /// Builds a user from the JSON the client reads, with an empty email and session hash;
        /// unlike UserWith in the campaign tests it leaves DoomstarUser.me alone, so callers assign
        /// it where the current user matters.
        /// </summary>
        static DoomstarUser User(int id, string name)
        {
            var user = new DoomstarUser();
            // The name is placed into the JSON text as is, so it must not contain a quote or a
            // backslash.
            user.PopulateFromJSON(new JSONWrapper("{\"id\":" + id + ",\"name\":\"" + name + "\",\"email\":\"\",\"sessionHash\":\"\"}"));
            return user;
        }

        static MultiplayerGameInfo Info(string json)
        {
            var info = new MultiplayerGameInfo();
            info.PopulateFromJSON(new JSONWrapper(json));
            return info;
        }

        /// <summary>
        /// A summary between player ids 1 and 2 with the given id, status text, turn id and last
        /// edit time; every other field takes its default.
        /// </summary>
        static MultiplayerGameInfo Match(int id, string status, int turn, string edited)
        {
            return Info("{\"ID\":" + id + ",\"Status\":\"" + status + "\",\"TurnID\":" + turn + ",\"LastEdited\":\"" + edited + "\",\"PlayerAID\":1,\"PlayerBID\":2}");
        }

        /// <summary>A request of the client's, sent and answered.</summary>
        static ServerResponse Call(Func<Action<ServerResponse>, HTTPRequest> make)
        {
            // Call gives make a callback that stores the response, sends the request that make
            // returns, and relies on Program.Settle to let it complete; answer stays null if the
            // callback never runs.
            ServerResponse answer = null;
            make(r => answer = r).Send();
            Program.Settle();
            return answer;
        }

        [Fact]
        public void MatchSummaryParsing()
        {
            // The current user is id 2, so a TurnID of 2 is this user's turn and player A is the
            // opponent.
            DoomstarUser.me = User(2, "bob");
            var info = Info("{\"ID\":7,\"LastEdited\":\"2026-03-01 12:30:00\",\"Status\":\"Ended\",\"TurnID\":2,\"PlayerAID\":1," +
                "\"PlayerBID\":2,\"PlayerAName\":\"alice\",\"PlayerBName\":\"bob\",\"PlayerASteamID\":\"\",\"PlayerBSteamID\":\"\"," +
                "\"PlayerAStatus\":\"online\",\"PlayerBStatus\":\"away\",\"Password\":\"K6GN5A\",\"WinnerID\":1}");
            Assert.Equal(7, info.id);
            Assert.Equal(new DateTime(2026, 3, 1, 12, 30, 0), info.lastEdited);
            Assert.Equal(MultiplayerGameInfo.Status.Ended, info.status);
            // TurnID 2 matches the current user, so IsMyTurn is true even though the match has
            // ended.
            Assert.True(info.IsMyTurn());
            Assert.Equal("alice", info.GetOpponentName());
            // A player status of online reads as true, and away reads as false.
            Assert.True(info.player1Online);
            Assert.False(info.player2Online);
            Assert.Equal("K6GN5A", info.password);
            Assert.Equal(1, info.winnerId);

            // Missing keys take their defaults; a summary without LastEdited cannot be read.
            var bare = Info("{\"LastEdited\":\"2026-03-01 12:30:00\"}");
            // The defaults are id and winner -1, status New, offline and an empty password.
            Assert.Equal(-1, bare.id);
            Assert.Equal(MultiplayerGameInfo.Status.New, bare.status);
            Assert.Equal(-1, bare.winnerId);
            Assert.False(bare.player1Online);
            Assert.Equal("", bare.password);
            // With LastEdited missing, parsing throws FormatException instead of falling back to a
            // default.
            Assert.Throws<FormatException>(() => Info("{\"ID\":7}"));
        }

        [Fact]
        public void GamesTabFilters()
        {
            // The current user is id 1, and the seven matches cover every status with the turn on
            // either side.
            DoomstarUser.me = User(1, "alice");
            DoomstarUser.me.multiplayerGames = new List<MultiplayerGameInfo>
            {
                Match(1, "Active", 1, "2026-03-01 10:00:00"),
                Match(2, "Active", 2, "2026-03-01 11:00:00"),
                Match(3, "Open", 1, "2026-03-01 12:00:00"),   // an open match is theirs to join, even on my turn id
                Match(4, "Open", -1, "2026-03-01 09:00:00"),
                Match(5, "Ended", 1, "2026-03-01 08:00:00"),
                Match(6, "Ended", 2, "2026-03-01 13:00:00"),
                Match(7, "Active", 1, "2026-03-01 14:00:00"),
            };
            // Lists a tab's match ids in the order GetGames returns them.
            Func<MultiplayerGameInfo.ExistingGameMode, string> ids = mode =>
                string.Join(",", DoomstarUser.me.GetGames(mode).Select(g => g.id));
            // My turn holds the active matches with TurnID 1, latest edit first, so 7 comes before
            // 1.
            Assert.Equal("7,1", ids(MultiplayerGameInfo.ExistingGameMode.MyTurn));
            // Their turn holds active match 2 plus both open matches, including 3 whose TurnID is
            // mine; they are ordered 3, 2, 4 by latest edit.
            Assert.Equal("3,2,4", ids(MultiplayerGameInfo.ExistingGameMode.TheirTurn));
            // Completed holds the ended matches whatever their turn id, with 6 before 5 by latest
            // edit.
            Assert.Equal("6,5", ids(MultiplayerGameInfo.ExistingGameMode.Completed));
            Assert.Equal(new[] { 3, 4 }, DoomstarUser.me.GetOpenGames().Select(g => g.id));
        }

        [Fact]
        public async System.Threading.Tasks.Task RefreshFindsTheMatchesMovedToMe()
        {
            Scene.Start();
            Scene.Run("wait 5");
            var server = Scene.StartServer();
            try
            {
                // Register answers with the new user's id under user_id.
                int alice = Call(f => ServerManager.Register("a@example.com", "alice", "pw", f)).json.GetInt("user_id");
                int bob = Call(f => ServerManager.Register("b@example.com", "bob", "pw", f)).json.GetInt("user_id");
                // The password goes in the body of a POST, not in the address.
                HTTPRequest login = null;
                Assert.True(Call(f => login = ServerManager.Login("alice", "pw", f)).isSuccess);
                Assert.DoesNotContain("pw", login.Uri.ToString());
                var matches = new List<int>();
                for (int i = 0; i < 3; i++)
                {
                    // Each of the three matches is created by the first user, who then submits an
                    // empty move that keeps the turn id on herself.
                    int match = Call(f => ServerManager.CreateGame(alice, f)).json.GetInt("matchID");
                    Assert.True(Call(f => ServerManager.SubmitGameMove(alice, match, "{}", alice, -2, f)).isSuccess);
                    matches.Add(match);
                }
                // One of bob's that alice has joined: her turn, but new to her list.
                int bobs = Call(f => ServerManager.CreateGame(bob, f)).json.GetInt("matchID");
                Call(f => ServerManager.SubmitGameMove(bob, bobs, "{}", bob, -2, f));
                Assert.True(Call(f => ServerManager.JoinGame(alice, bobs, f)).isSuccess);
                DoomstarUser.me = User(alice, "alice");
                var moved = new List<int>();
                int listed = 0;
                // Gathered over every refresh: the client's own poll may come first.
                Action<List<MultiplayerGameInfo>, List<MultiplayerGameInfo>> listen = (all, updated) => { moved.AddRange(updated.Select(m => m.id)); listed = all.Count; };
                DoomstarUser.onMultiplayerMatchesUpdated += listen;
                try
                {
                    // The first refresh only fills the list: matches seen for the first time are
                    // not reported as moved, even those on my turn.
                    DoomstarUser.me.RefreshAllGames(); Program.Settle();
                    Assert.Empty(moved); // new to the list: not counted as moved

                    // Bob joins two: one he has moved in (back to alice), one he has only placed in.
                    Call(f => ServerManager.JoinGame(bob, matches[0], f));
                    // This move names the first user as next, so matches[0] comes back on her
                    // turn, whereas in matches[1] the joiner keeps the turn himself.
                    Call(f => ServerManager.SubmitGameMove(bob, matches[0], "{}", alice, -2, f));
                    Call(f => ServerManager.JoinGame(bob, matches[1], f));
                    Call(f => ServerManager.SubmitGameMove(bob, matches[1], "{}", bob, -2, f));
                    DoomstarUser.me.RefreshAllGames(); Program.Settle();
                    // Only matches[0] turned to the current user since the previous refresh.
                    Assert.Equal(new[] { matches[0] }, moved);
                    moved.Clear();
                    // A successful refresh leaves the user marked online.
                    Assert.True(DoomstarUser.me.isOnline);

                    DoomstarUser.me.RefreshAllGames(); Program.Settle();
                    Assert.Empty(moved); // still my turn: no news

                    // Many matches on my turn: the list is still handed on, sorted open, my turn, their turn.
                    for (int i = 0; i < 17; i++)
                    {
                        int more = Call(f => ServerManager.CreateGame(bob, f)).json.GetInt("matchID");
                        Call(f => ServerManager.SubmitGameMove(bob, more, "{}", bob, -2, f));
                        Call(f => ServerManager.JoinGame(alice, more, f));
                    }
                    DoomstarUser.me.RefreshAllGames(); Program.Settle();
                    // Each match's rank is its status value times two, plus one for an active
                    // match on the opponent's turn, so an ascending list means it is grouped by
                    // status with my active turns before theirs.
                    var ranks = DoomstarUser.me.multiplayerGames.Select(g => (int)g.status * 2 + (g.status == MultiplayerGameInfo.Status.Active && !g.IsMyTurn() ? 1 : 0)).ToList();
                    // 21 = the three matches created first, the one joined earlier and the
                    // seventeen joined here.
                    Assert.Equal(21, listed);
                    Assert.Equal(ranks.OrderBy(r => r), ranks);

                    // An unknown user (the server was restarted): "302" logs the client out.
                    DoomstarUser.me.id = 99;
                    DoomstarUser.me.RefreshAllGames(); Program.Settle();
                    Assert.False(DoomstarUser.me.isOnline);
                    Assert.False(DoomstarUser.me.IsLoggedIn());
                }
                finally { DoomstarUser.onMultiplayerMatchesUpdated -= listen; }
            }
            finally { await server.StopAsync(); }
        }

        /// <summary>A match in progress: both fleets placed and the first player's move made.</summary>
        static Game GameInProgress(DoomstarUser alice, DoomstarUser bob)
        {
            // The first user becomes the current user, so that side is the local player.
            DoomstarUser.me = alice;
            var game = new Game();
            var players = new List<Player> { new Player(), new Player() };
            players[0].Init(alice, Player.Type.Human, 0, "alice");
            players[1].Init(bob, Player.Type.Human, 1, "bob");
            // Init, OnCreate, PostInit and the render's Init run in this order before any ship is
            // placed.
            game.Init(new GameSettings { type = Game.Type.MULTIPLAYER, mode = Game.Mode.INTRO }, players);
            game.OnCreate();
            game.PostInit();
            SceneManager.instance.gameRender.Init(game);
            // Both fleets are placed at random, so a test can only rely on what round-trips, not
            // on particular squares.
            game.board.RandomlyPlaceBoardEntities(players[0]);
            game.board.RandomlyPlaceBoardEntities(players[1]);
            game.StartGame();
            // Takes the first actable entity that has any possible move and queues its first move.
            var mover = game.GetValidBoardEntitiesToAct(Player.me).Select(a => a.boardEntity).First(e => e.GetPossibleActionMoves().Count > 0);
            game.ClearCurrentTurnAction();
            game.AddTurnActionMove(mover, mover.GetPossibleActionMoves()[0]);
            // The submit runs as a coroutine on the render, and Engine.Run advances one second so
            // that it finishes and the turn passes to player 1.
            GameRender.instance.StartCoroutine(game.ProcessSubmitTurnAction(false));
            Engine.Run(1f);
            return game;
        }

        [Fact]
        public void GameJsonRoundTripInProgress()
        {
            Scene.Start();
            Scene.Run("wait 5");
            var game = GameInProgress(User(1, "alice"), User(2, "bob"));
            Assert.Equal(Game.State.IN_PROGRESS, game.state);
            Assert.Equal(1, game.currentTurnPlayerId);
            Assert.NotNull(game.previousTurn);
            // The JSON is taken before Destroy, and the copy is built from that JSON alone.
            string json = game.ConvertToJSON();
            game.Destroy();

            var copy = new Game();
            copy.PopulateFromJSON(new JSONWrapper(json));
            // Writing the copy out again gives the same JSON tree, key for key.
            Assert.True(JsonNode.DeepEquals(JsonNode.Parse(json), JsonNode.Parse(copy.ConvertToJSON())));
            // The tile at 2,3 reports its own position, so the board's tiles are rebuilt with
            // their coordinates.
            Assert.Equal("(2,3)", copy.board.GetBoardTile(new BoardPosition(2, 3)).position.ToString());
            copy.Destroy();
        }

        [Fact]
        public async System.Threading.Tasks.Task ARefusedTurnIsTakenBackAndADrawEndsTheMatch()
        {
            Scene.Start();
            Scene.Run("wait 5");
            var server = Scene.StartServer();
            try
            {
                int aliceId = Call(f => ServerManager.Register("a@example.com", "alice", "pw", f)).json.GetInt("user_id");
                int bobId = Call(f => ServerManager.Register("b@example.com", "bob", "pw", f)).json.GetInt("user_id");
                // A match that exists on the server, created by one user and joined by the other.
                int match = Call(f => ServerManager.CreateGame(aliceId, f)).json.GetInt("matchID");
                Call(f => ServerManager.JoinGame(bobId, match, f));
                DoomstarUser.me = User(aliceId, "alice");
                var game = new Game();
                var players = new List<Player> { new Player(), new Player() };
                players[0].Init(DoomstarUser.me, Player.Type.Human, 0, "alice");
                players[1].Init(User(bobId, "bob"), Player.Type.Human, 1, "bob");
                // A 2 by 2 board: each side has a command ship and a light fighter, player one on
                // row 1 and player two on row 0.
                var settings = new GameSettings
                {
                    type = Game.Type.MULTIPLAYER, mode = Game.Mode.CUSTOM, boardWidth = 2, boardLength = 2,
                    p1StartingEntities = { new BoardEntity(BoardEntity.Type.COMMAND_SHIP, new BoardPosition(0, 1)), new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, new BoardPosition(1, 1)) },
                    p2StartingEntities = { new BoardEntity(BoardEntity.Type.COMMAND_SHIP, new BoardPosition(0, 0)), new BoardEntity(BoardEntity.Type.LIGHT_FIGHTER, new BoardPosition(1, 0)) },
                };
                game.Init(settings, players);
                game.OnCreate();
                game.PostInit();
                SceneManager.instance.gameRender.Init(game);
                game.StartGame();
                // The entity found here is player one's command ship at 0,1, as the checks below
                // confirm.
                var commandShip = game.board.GetEntityById(0, 0);
                // Moves the command ship onto 0,0, where the enemy command ship stands, submits
                // the turn and settles the server call.
                Action attack = () =>
                {
                    game.ClearCurrentTurnAction(); // as a selection does
                    game.AddTurnActionMove(commandShip, new TurnActionMove { endPosition = new BoardPosition(0, 0) });
                    game.SubmitTurnAction();
                    Program.Settle();
                };

                // Not the server's match: the move is refused and taken back.
                game.multiplayerMatchId = match + 1;
                attack();
                Assert.Equal("(0,1)", commandShip.position.ToString());
                Assert.True(commandShip.IsAlive());
                Assert.Equal(0, game.currentTurnPlayerId);
                Assert.Equal(Game.State.IN_PROGRESS, game.state);
                Assert.False(game.isProcessingTurnAction);
                // After the refusal the ship is back at 0,1 and alive, the turn is still player
                // 0's, no action is being processed and the history is empty.
                Assert.Empty(game.turnHistory);

                // The command ships destroy each other: a draw, and the match is over.
                game.multiplayerMatchId = match;
                attack();
                Assert.Equal(Game.FinishState.DRAWN, game.finishState);
                // The server has ended the match as well, so any later move is refused with this
                // message.
                Assert.Equal("That match is over.", Call(f => ServerManager.SubmitGameMove(aliceId, match, "{}", aliceId, -2, f)).message);
                game.Destroy();
            }
            finally { await server.StopAsync(); }
        }

        /// <summary>Each ship's square and state (what a board import takes over, Board.ImportBoard).</summary>
        static string Fleets(JsonNode board)
        {
            // For each of the three entity lists, joins the list name, the entity id, the position
            // JSON (or - when p is null) and s, separated by semicolons and in array order.
            return string.Join(";", new[] { "p1Entities", "p2Entities", "neutralEntities" }.SelectMany(list =>
                board[list].AsArray().Select(e => list + e["id"] + (e["p"] == null ? "-" : e["p"].ToJsonString()) + e["s"])));
        }

        [Fact]
        public void UpdateFromJsonTakesInTheJoinerAndTheMove()
        {
            Scene.Start();
            Scene.Run("wait 5");
            DoomstarUser alice = User(1, "alice"), bob = User(2, "bob");
            // A game one move in gives the JSON the creator receives once the second user has
            // joined and moved.
            var played = GameInProgress(alice, bob);
            string json = played.ConvertToJSON();
            played.Destroy();

            // The creator's game, waiting for an opponent.
            var game = new Game();
            var players = new List<Player> { new Player(), new Player() };
            players[0].Init(alice, Player.Type.Human, 0, "alice");
            // The second seat is empty: no user, id -1 and no name.
            players[1].Init(null, Player.Type.Human, -1, string.Empty);
            game.Init(new GameSettings { type = Game.Type.MULTIPLAYER, mode = Game.Mode.INTRO }, players);
            game.OnCreate();
            game.PostInit();
            var seen = new List<string>();
            // Records each state change together with how many of the second player's entities
            // have a position at that moment.
            game.onStateChanged += s => seen.Add(s + " " + game.board.GetBoardEntitiesByPlayer(game.players[1]).Count(e => e.position != null));

            // UpdateFromJSON fills the empty seat with the joiner and takes over the board and the
            // turn.
            game.UpdateFromJSON(new JSONWrapper(json));
            Assert.Equal("bob", game.players[1].name);
            Assert.Equal(2, game.players[1].doomstarUser.id);
            // The local player stays the creator's player, because DoomstarUser.me is still the
            // first user.
            Assert.Same(game.players[0], Player.me);
            Assert.Equal(1, game.currentTurnPlayerId);
            // The state comes last, once the joiner's fleet is on the board.
            Assert.Equal(new[] { "IN_PROGRESS " + game.board.p2BoardEntities.Count }, seen);
            var expected = JsonNode.Parse(json).AsObject();
            var actual = JsonNode.Parse(game.ConvertToJSON()).AsObject();
            // Boards are compared through Fleets, so only each entity's id, position and s have to
            // match.
            Assert.Equal(Fleets(expected["board"]), Fleets(actual["board"]));
            // These other keys must match exactly, and the failing key's name is reported.
            foreach (var key in new[] { "players", "previousTurn", "turnHistory", "settings" })
                Assert.True(JsonNode.DeepEquals(expected[key], actual[key]), key);
            game.Destroy();
        }
    }
}
