/*
 * Keeps the whole state of one two-player match (settings, board, players, current and past turns,
 * winner) and drives it either against the local AI or through the game server. The player builds
 * currentTurnAction with AddTurnActionMove, ActivateBoardEntity or the reveal and retreat calls,
 * then SubmitTurnAction hands it to ProcessSubmitTurnAction. That applies it through
 * ProcessTurnAction and ProcessConflict, resolves leftover conflicts, and calls CompleteTurn once
 * the player has nothing left to do; CompleteTurn switches the turn and runs the end-of-turn
 * game-over check. Which entities may act is worked out lazily by CalculateValidBoardEntitiesToAct
 * and cached per player; every processed action clears that cache. A match is set up with Init,
 * then OnCreate for a new game, and PostInit picks the local player; ConvertToJSON,
 * PopulateFromJSON and UpdateFromJSON move the same state to and from saves and the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using BestHTTP;
using MiroRix.UI;

/// <summary>
/// Serialisable in both directions through ConvertToJSON and PopulateFromJSON; the constructor also
/// publishes itself as the static instance and starts an AI polling coroutine, so each Game must be
/// ended with Destroy.
/// </summary>
public class Game : IJSONEncodable, IJSONEntity
{
    //=========================================================================
	//STATICS
	//=========================================================================
	public enum State { PLACEMENT, WAITING_FOR_OPPONENT_TO_JOIN, IN_PROGRESS, FINISHED }
	public enum Type {  AI, MULTIPLAYER }
	public enum Mode { TUTORIAL, INTRO, FULL, CUSTOM }
	public enum SetupMode { INSET_2, FULL_3 }
    public enum FinishState { NONE, COMPLETE, DRAWN, ABANDONED, TIMED_OUT }
	/// <summary>
	/// Set by CalculateValidBoardEntitiesToAct to describe what the acting player may still do in
	/// the current turn: NONE when nothing or nothing special is allowed, ALL at the start of a
	/// turn, and the other values for the follow-up cases computed there.
	/// </summary>
	public enum MovePromptType { NONE, ALL, ANOTHER_FIGHTER_MOVE, LIGHT_FIGHTER_MINEFIELD_RESOLUTION, CHOOSE_FIGHTER_RETREAT, MOVE_SEARCHER, ACTIVATE_SEARCHER }
    public enum MultiplayerAccessType { PUBLIC, PRIVATE }

    /// <summary>
    /// Turn limits for the stalemate timeout: GetTieTurnLimit uses 12 for AI games with a
    /// scenarioId above -1 and 14 for every other game, and CheckAndProcessEndTurnGameOver ends the
    /// game once tieTurnCount reaches the limit minus one.
    /// </summary>
    private const int TIE_TURN_LIMIT_CAMPAIGN = 12;
    private const int TIE_TURN_LIMIT_AI      = 14 ;

	/// <summary>
	/// Assigned by each constructor call, so the most recently created Game is the one reachable
	/// here; Destroy does not reset it.
	/// </summary>
	public static Game instance { get; private set; }

	//=========================================================================
	//EVENTS
	//=========================================================================
    public event Action<State> onStateChanged;
    /// <summary>
    /// Raised by FinaliseSubmitTurnAction just before the animated pass over an action: right away
    /// in AI games, and in multiplayer only after the server has accepted the move.
    /// </summary>
    public event Action onSubmitTurnAction;
    /// <summary>
    /// Raised by CompleteTurn with previousTurn, which is null when the finished turn held no
    /// actions, before the end-of-turn game-over check runs.
    /// </summary>
    public event Action<Turn> onTurnProcessed;
	/// <summary>
	/// Raised by UpdateCurrentTurnAction, and only while it is the local player's turn.
	/// </summary>
	public event Action<TurnAction> onUpdateCurrentTurnAction;
	/// <summary>
	/// Arguments are the owner of the destroyed entity, that owner's entity list as the board
	/// returns it, and a one-element list holding the destroyed entity; raised only from
	/// DestroyEntity.
	/// </summary>
	public event Action<Player, List<BoardEntity>, List<BoardEntity>> onEntitiesDestroyed;

	//=========================================================================
	//MEMBERS
	//=========================================================================
	public GameSettings settings { get; private set; }
	public State state { get; private set; }
	public FinishState finishState { get; private set; }
	public Board board { get; private set; } 
	public List<Player> players { get; private set; }
	public FullTurn previousTurn { get; private set; }
	public FullTurn currentTurn { get; private set; }
	public List<Turn> turnHistory { get; private set; }
	public int currentTurnPlayerId { get; private set; }
    /// <summary>
    /// -1 means no winner, both for a game still in progress and for a draw; SubmitTurnAction sends
    /// -1 as the winner's user id in that case once the game is FINISHED.
    /// </summary>
    public int winningPlayerId { get; private set; }
    /// <summary>
    /// Server-side match id: taken from the "matchID" field of a create-game response, or read from
    /// saved JSON, with -1 as the default in both cases; Me_onMultiplayerMatchesUpdated compares it
    /// with the ids of updated matches.
    /// </summary>
    public int multiplayerMatchId ;
    public string multiplayerMatchPassword = string.Empty;
	/// <summary>
	/// Only changed in AI games: CompleteTurn adds one each time the turn returns to the local
	/// player, and DestroyEntity sets it to -1 so that the next increment lands on 0. For example,
	/// with a limit of 14 and no captures, the game times out once it reaches 13 and the local
	/// player has just handed the turn over.
	/// </summary>
	private int tieTurnCount = 0;
	/// <summary>
	/// Id of the opponent of the owner of the most recently destroyed entity; written by
	/// DestroyEntity and carried through ConvertToJSON and PopulateFromJSON.
	/// </summary>
	private int lastAttackCapturePlayerId = 0;
	/// <summary>
	/// Raised at the start of each ProcessTurnAction and cleared at its end; a multiplayer submit
	/// keeps it raised until the server answers, and CheckAIPlay will not start a move while it is
	/// set.
	/// </summary>
	public bool isProcessingTurnAction { get; private set; }
    /// <summary>
    /// The action being built for the current turn. It becomes null after ClearCurrentTurnAction,
    /// and ProcessSubmitTurnAction treats a null action as the player passing.
    /// </summary>
    internal TurnAction currentTurnAction = new TurnAction();
    public MovePromptType currentMovePromptType { get; private set; }

    /// <summary>
    /// Per-player list of permitted actions. A null value means stale: GetValidBoardEntitiesToAct
    /// then recomputes it on the next read. Keys are Player objects, so a Player instance that
    /// replaces another needs its own entry.
    /// </summary>
    private Dictionary<Player, List<TurnAction>> cachedValidBoardEntityActions = new Dictionary<Player, List<TurnAction>>();
    /// <summary>
    /// True while ReplayMove is animating a stored turn; it queues later replays and stops the
    /// light-fighter auto-move in ProcessTurnAction from adding a move during playback.
    /// </summary>
    private bool isReplayingMove = false;

    /// <summary>
    /// Handle for the CheckAIPlay loop, kept so that Destroy can stop it.
    /// </summary>
    private Coroutine aiPlayCoroutine ;

	//=========================================================================
	//CONSTRUCTION
	//=========================================================================
	public Game()
    {
		// Published before anything else so that code running from here on, including the
		// coroutine started below, sees this Game as the instance.
		instance = this;
        // The event is static, so this Game keeps receiving match updates until Destroy
        // unsubscribes it.
        DoomstarUser.onMultiplayerMatchesUpdated += Me_onMultiplayerMatchesUpdated ;

        // Run on SceneManager rather than GameRender, so the polling loop does not depend on the
        // board renderer existing yet.
        aiPlayCoroutine = SceneManager.instance.StartCoroutine( CheckAIPlay () );
    }

    /// <summary>
    /// Reverses the constructor: removes the static event handler and stops the AI polling loop.
    /// Without it, a discarded Game keeps reloading server state and polling for AI moves.
    /// </summary>
    public void Destroy () 
	{
        DoomstarUser.onMultiplayerMatchesUpdated -= Me_onMultiplayerMatchesUpdated ;
        SceneManager.instance.StopCoroutine(aiPlayCoroutine) ;
	}

    /// <summary>
    /// Polls every half second. When the developer AI-play flag is set, it is the local player's
    /// turn and no action is being processed, it runs the AI for the local side and waits for that
    /// coroutine to finish before the next half-second wait.
    /// </summary>
    IEnumerator CheckAIPlay()
    {
        while (true)
        {
            if (DevTools.isAIPlayMoves && IsMyTurn () && ! isProcessingTurnAction )
            {
                yield return SceneManager.instance.StartCoroutine(ProcessAI(Player.me));
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Must run before any turn logic. It fills in the settings, gives each player an empty (stale)
    /// slot in the valid-action cache, builds a Board from the settings and starts an empty turn
    /// history. Later methods index players[0] and players[1], so the list is expected to hold both
    /// sides.
    /// </summary>
    public void Init (GameSettings settings, List<Player> players)
	{
		this.settings = settings;
		this.settings.Populate();
		this.players = players;

		for (int i = 0; i < players.Count; i++) 
		{
			cachedValidBoardEntityActions.Add(players[i], null);
		}

        board = new Board ();
		board.Init (settings);
		turnHistory = new List<Turn> () ;
	}

    /// <summary>
    /// Starts a brand-new match: the board runs its own creation step, player id 0 holds the first
    /// turn, there is no winner, and the state moves to PLACEMENT. It then records a start
    /// analytics event carrying the scenario id for AI games or the mode for multiplayer games.
    /// </summary>
    public void OnCreate () 
    {
		board.OnCreate () ;
		currentTurnPlayerId = 0 ;
		winningPlayerId = -1 ;
        UpdateState(State.PLACEMENT);
        
        Dictionary<string, object> analyticsData = new Dictionary<string, object>();
        if (settings.type == Type.AI)
        {
            analyticsData.Add("id", settings.scenarioId);
            Analytics.CustomEvent("Game_Start_AI", analyticsData );
            DoomstarUser.me.RecordStartAIGame();
        }
        else
        {
            analyticsData.Add("mode", settings.mode);
            Analytics.CustomEvent("Game_Start_MP", analyticsData);
            DoomstarUser.me.RecordStartOnlineGame();
        }
    }

	/// <summary>
	/// Only re-initialises the board from the current settings; turn data, state and players are
	/// left as they are.
	/// </summary>
	public void OnLoad()
	{
		board.Init (settings) ;
	}

	/// <summary>
	/// Decides which Player is the local one. In AI games that is always players[0], and AILogic is
	/// initialised with the other player as its own side. In multiplayer it is the player whose
	/// user id matches the signed-in user, otherwise players[1]. UpdateFromJSON calls this again
	/// after every server reload.
	/// </summary>
	public void PostInit()
	{
        switch (settings.type) {
        case Type.AI :
			Player.me = players [0];
			AILogic.Init (this, Player.me.GetOpponent (), Player.me);
            break ;
        case Type.MULTIPLAYER :
            Player.me = players[0].doomstarUser.id == DoomstarUser.me.id ? players[0] : players[1] ;
            break ;
        }

        if (settings.type == Type.MULTIPLAYER)
        {
            // Copies the password from the locally known match with the same id, so that a private
            // game reloaded from the server still knows its password.
            var match = DoomstarUser.me.multiplayerGames.Find( _match => _match.id == multiplayerMatchId ) ;
            if (match != null)
            {
                multiplayerMatchPassword = match.password ;
            }
        }
	}

    /// <summary>
    /// Returns the state to PLACEMENT so the joining player can set up before play starts.
    /// </summary>
    public void OnPlayerJoin()
    {
        UpdateState (State.PLACEMENT);
    }

    /// <summary>
    /// Handler for the static match-list update event; the first block only writes debug logs.
    /// </summary>
    void Me_onMultiplayerMatchesUpdated(List<MultiplayerGameInfo> multiplayerMatches, List<MultiplayerGameInfo> updatedMatches)
    {
        if( updatedMatches.Count > 0 ) {
            Debug.Log("Me_onMultiplayerMatchesUpdated");
            Debug.Log("---multiplayerMatchId:" + multiplayerMatchId);
            foreach ( var updatedMatch in updatedMatches ){
                Debug.Log("-----updatedMatch:" + updatedMatch.id);
            }
        }

        // Only reacts when this Game's match is among the updated ones. In that case the whole
        // match is reloaded from the server; the request is built first and sent below.
        if( updatedMatches.Exists( _match => _match.id == multiplayerMatchId )) {
            var request = ServerManager.LoadGame ( multiplayerMatchId , string.Empty ,
                (serverResponse)=>{

                    if (serverResponse.isSuccess) {
                        // Captured before UpdateFromJSON overwrites state, so the transition into
                        // IN_PROGRESS can be detected.
                        var oldState = state ;
                        UpdateFromJSON(serverResponse.json.GetJson("data"));

                        Debug.Log("oldState:" + oldState + ", newState:" + state) ;
                        // The first load that finds the match running performs the full game-start
                        // render; any later load only refreshes the entity renders.
                        if (oldState != State.IN_PROGRESS && state == State.IN_PROGRESS){
                            GameRender.instance.OnGameStarted ();
                        }else{
                            GameRender.instance.UpdateAllEntities ();
                        }
                        // Animates the opponent's last turn over the freshly loaded board;
                        // ReplayLastMove does nothing while a turn is being built.
                        ReplayLastMove ();
                    }else{
                        WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams(){
                            title = "GET DATA ERROR" ,
                            message = serverResponse.message ,
                        });
                    }
                }
            );
            request.Send();
        }
    }

    /// <summary>
    /// Ends the placement phase, in one of three ways. In AI games the AI places its pieces and
    /// play starts at once. In multiplayer with no opponent yet (players[1].id below 0), a public
    /// or private match is created on the server. Otherwise this player is the one joining, and the
    /// match is started. In every case the local player's starting layout is saved afterwards.
    /// </summary>
    public void CompletePlacement()
	{
        //if this is a single player game, then start playing, otherwise wait for the second player to join the match
        if (settings.type == Type.AI)
        {
            AILogic.PlaceBoardEntities();
			StartGame();
		} else if (players[1].id < 0)
		{
            UpdateState(State.WAITING_FOR_OPPONENT_TO_JOIN);
            
            HTTPRequest request = null ;
            // Two-step server setup: create the match to obtain its id, then upload the full game
            // JSON as the first move so the joining player can load it.
            if (settings.multiplayerAccessType == MultiplayerAccessType.PUBLIC){
                request = ServerManager.CreateGame( Player.me.doomstarUser.id , ( serverResponse ) => {
                    if (serverResponse.isSuccess) {
                        Debug.Log("----serverResponse.json:" + serverResponse.json);
                        // When the response has no "matchID", the id becomes -1 and the upload
                        // below is sent with that id.
                        this.multiplayerMatchId = serverResponse.json.GetInt("matchID", -1);
                        
                        // Arguments are the sender, the match, the whole game JSON, the user id of
                        // the player to move next, and the winner's user id, which is -2 while the
                        // game is not FINISHED.
                        var request2 = ServerManager.SubmitGameMove(DoomstarUser.me.id, multiplayerMatchId, ConvertToJSON(),
                            GetCurrentTurnPlayer().doomstarUser.id
                            , state == State.FINISHED ? (GetPlayerById(winningPlayerId).doomstarUser.id) : -2
                            , (serverResponse2) => {
                                if (serverResponse2.isSuccess)
                                {
                                    Debug.Log("Game set up!");
                                    ResourceSingleton<SlackPoster>.Instance.PostToSlack ("doomstar_log", "has created a multiplayer game");
                                }else{
                                    WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams(){
                                        title = "GAME TURN ERROR" ,
                                        message = serverResponse2.message ,
                                    });
                                }
                            });
                        request2.Send();
                    }else{
                        WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams(){
                            title = "GAME CREATION ERROR" ,
                            message = serverResponse.message ,
                        });
                    }   
                }
                );
            }else if (settings.multiplayerAccessType == MultiplayerAccessType.PRIVATE){
                request = ServerManager.CreatePrivateGame( Player.me.doomstarUser.id , ( serverResponse ) => {
                    if (serverResponse.isSuccess) {
                        // A private match also returns a password; it is stored here and shown to
                        // the creator below so that it can be passed on to the opponent.
                        this.multiplayerMatchPassword = serverResponse.json.GetString("Password", string.Empty ) ;
                        this.multiplayerMatchId = serverResponse.json.GetInt("matchID", -1);

                        var request2 = ServerManager.SubmitGameMove(DoomstarUser.me.id, multiplayerMatchId, ConvertToJSON(),
                            GetCurrentTurnPlayer().doomstarUser.id
                            , state == State.FINISHED ? (GetPlayerById(winningPlayerId).doomstarUser.id) : -2
                            , (serverResponse2) => {
                                if (serverResponse2.isSuccess)
                                {
                                    Debug.Log("Game set up!");
                                    ResourceSingleton<SlackPoster>.Instance.PostToSlack ("doomstar_log", "has created a private multiplayer game");

                                    // Opened only after the upload succeeds, so the password is
                                    // never shown for a match that has no game data stored.
                                    WindowManager.instance.OpenWindowOverlay<PrivateGamePasswordWindow>(new PrivateGamePasswordWindowParams(){
                                        password = multiplayerMatchPassword
                                    });
                                }else{
                                    WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams(){
                                        title = "COULDN'T CREATE GAME" ,
                                        message = serverResponse2.message ,
                                    });
                                }
                            });
                        request2.Send();
                    }else{
                        WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams(){
                            title = "GAME CREATION ERROR" ,
                            message = serverResponse.message ,
                        });
                    }   
                }
                );
            }
            request.Send();
        }
        else
        {
            // The joining player is the second to place, so the turn is given to player id 1 and
            // the state is set to IN_PROGRESS before the upload, which means the uploaded JSON
            // already says the game is running.
            currentTurnPlayerId = 1;
            UpdateState(State.IN_PROGRESS);

            //hide all pieces
            //can't access GameRender, so flip the visibility of the BoardEntity, then have GameRender.UpdateBoardEntities fix itself
            var boardEntities = board.GetBoardEntitiesByPlayer(players[0]);
            boardEntities.AddRange(board.GetBoardEntitiesByPlayer(players[1]));
            for (int i = 0, icount = boardEntities.Count; i < icount; i++)
            {
                var boardEntity = boardEntities[i];

                boardEntity.Hide();
            }
            // The local game only starts once the server has stored the starting state; on failure
            // an alert is shown and the state stays as set above.
            var request = ServerManager.SubmitGameMove(DoomstarUser.me.id, multiplayerMatchId, ConvertToJSON(),
                GetCurrentTurnPlayer().doomstarUser.id
                , state == State.FINISHED ? (GetPlayerById(winningPlayerId).doomstarUser.id) : -2
                , (serverResponse2) => {
                    Debug.Log("---serverResponse2.isSuccess:" + serverResponse2.isSuccess ) ;
                    if (serverResponse2.isSuccess)
                        StartGame();
                    else{
                        WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams(){
                            title = "GAME INIT ERROR" ,
                            message = serverResponse2.message ,
                        });
                    }
                });
            request.Send();
        }

        // save this player's starting position data for quick reuse in future games
        var myPositionsJson = new JSONWrapper();
        myPositionsJson.Put("playerId", Player.me.id);
        myPositionsJson.Put("entities", board.GetBoardEntitiesByPlayer(Player.me));
        PlayerPrefs.SetString("myStartingEntities_" + settings.mode.ToString()+ "_" +instance.settings.boardWidth + "x"+ instance.settings.boardLength, myPositionsJson.ConvertToJSON());
    }

	/// <summary>
	/// Order matters: the state becomes IN_PROGRESS first so that listeners and the board see a
	/// running game, then the board and the renderer run their start steps, and finally the first
	/// turn's render begins.
	/// </summary>
	public void StartGame()
	{
		UpdateState (State.IN_PROGRESS) ;
		board.OnGameStarted() ;
		GameRender.instance.OnGameStarted();
		GameRender.instance.OnTurnStarted();
	}
    #region GAME STATE
    /// <summary>
    /// The one path that changes state and also notifies listeners; the JSON loaders that set state
    /// directly skip this event.
    /// </summary>
    private void UpdateState(State newState)
    {
        state = newState;
        if (onStateChanged != null)
            onStateChanged(newState);
    }
    #endregion

    #region CHECK / PROCESS GAME STATE
    /// <summary>
    /// Called from ProcessTurnAction
    /// </summary>
    private bool CheckMidTurnGameOver()
    {

        var command_ships_1 = board.GetBoardEntitiesByPlayer(players[0]).FindAll(ent => ent.IsCommandShip() && ent.state != BoardEntity.State.DESTROYED);
        var command_ships_2 = board.GetBoardEntitiesByPlayer(players[1]).FindAll(ent => ent.IsCommandShip() && ent.state != BoardEntity.State.DESTROYED);

        var attackers_1 = board.GetBoardEntitiesByPlayer(players[0]).FindAll(ent => !ent.IsCommandShip() && ent.state != BoardEntity.State.DESTROYED);
        var attackers_2 = board.GetBoardEntitiesByPlayer(players[1]).FindAll(ent => !ent.IsCommandShip() && ent.state != BoardEntity.State.DESTROYED);

        //check that if both command ships are destroyed at the same time, we have a draw
        if (command_ships_1.Count == 0 && command_ships_2.Count == 0)
        {
            return true;
        }

        //stop play as soon as opponent Command Ship is destroyed. No need to complete the rest of the turn
        if (command_ships_1.Count == 0 || attackers_1.Count == 0) return true;

        //stop play as soon as opponent Command Ship is destroyed. No need to complete the rest of the turn
        if (command_ships_2.Count == 0 || attackers_2.Count == 0) return true;

        return false;
    }

    /// <summary>
    /// Called from CompleteTurn
    /// </summary>
    private bool CheckAndProcessEndTurnGameOver()
    {
		var command_ships_1 = board.GetBoardEntitiesByPlayer(players[0]).FindAll(ent => ent.IsCommandShip());
		var command_ships_2 = board.GetBoardEntitiesByPlayer(players[1]).FindAll(ent => ent.IsCommandShip());

		var attackers_1 = board.GetBoardEntitiesByPlayer(players[0]).FindAll(ent => !ent.IsCommandShip());
		var attackers_2 = board.GetBoardEntitiesByPlayer(players[1]).FindAll(ent => !ent.IsCommandShip());

        var analyticsData = new Dictionary<string, object>();

		int tieTurnLimit = GetTieTurnLimit();
        // The timeout may only fire at the end of a full round. In AI games that is when
        // CompleteTurn has just passed the turn away from the local player. Multiplayer games set
        // this to false, so the turn-limit branch does not run there.
        var isAtLastTick = true ;
        if (settings.type == Type.AI)
        {
          isAtLastTick =   currentTurnPlayerId != Player.me.id ;
        }else if ( settings.type == Type.MULTIPLAYER )
        {
            isAtLastTick = false ;
        }

        // Example: an AI skirmish has a limit of 14, so with tieTurnCount at 13, and the local
        // player having just ended their turn, the AI opponent is declared the winner by
        // TIMED_OUT.
        if (tieTurnCount >= tieTurnLimit - 1 && isAtLastTick)
        {
            if (settings.type == Type.AI)
            {
                this.winningPlayerId = Player.me.GetOpponent().id;
                this.finishState = FinishState.TIMED_OUT;
                UpdateState(State.FINISHED);
                analyticsData.Add("id", settings.scenarioId);
                Analytics.CustomEvent("Game_TimedOut_AI", analyticsData);
            }
            else if (settings.type == Type.MULTIPLAYER)
            {
                Analytics.CustomEvent("Game_TimedOut_MP", analyticsData);
            }
            return true;
        }

		// When both command ships are gone, the result is a draw with no winner, and the draw is
		// recorded before either player's loss is considered.
		if (command_ships_1.Count == 0 && command_ships_2.Count == 0)
        {
			this.winningPlayerId = -1;
            this.finishState = FinishState.DRAWN;
            UpdateState(State.FINISHED);

            if (settings.type == Type.AI)
            {
                analyticsData.Add("id", settings.scenarioId);
                Analytics.CustomEvent("Game_Draw_AI", analyticsData);
                // A scenarioId of -1 is the non-scenario AI game that counts toward
                // COMPLETE_SKIRMISH and the user's drawn-game record.
                if (settings.scenarioId == -1)
                {
                    DoomstarAchievements.RecordAchievement(AchievementID.COMPLETE_SKIRMISH);
                    DoomstarUser.me.RecordDrawnAIGame();
                }
            }
            else if (settings.type == Type.MULTIPLAYER)
            {
                Analytics.CustomEvent("Game_Draw_MP", analyticsData);
                // A draw in a private match only counts toward the private-completion achievement;
                // a draw in a public match goes into the user's online draw record.
                if (settings.multiplayerAccessType == MultiplayerAccessType.PRIVATE)
                {
                    DoomstarAchievements.RecordAchievement(AchievementID.COMPLETE_PRIVATE);
                } else
                { DoomstarUser.me.RecordDrawnOnlineGame(); }
            }

            return true;
        }

		// players[0] has lost its command ship or every other entity, so players[1] wins.
		if (command_ships_1.Count == 0 || attackers_1.Count == 0)
		{
			this.winningPlayerId = players[1].id;
            this.finishState = FinishState.COMPLETE;
            UpdateState(State.FINISHED);

            if (settings.type == Type.AI)
            {
                analyticsData.Add("id", settings.scenarioId);
                Analytics.CustomEvent("Game_Lose_AI", analyticsData);
                // In AI games players[0] is always the local player (see PostInit), so the AI side
                // speaks its victory line here.
                AILogic.TriggerDialogue(Lexicon.CharacterTextType.Victory, false);

                if (settings.scenarioId == -1)
                {
                    DoomstarAchievements.RecordAchievement(AchievementID.COMPLETE_SKIRMISH);
                    if (winningPlayerId == Player.me.id)
                    {
                        CheckForWinAchievements();
                        DoomstarUser.me.RecordWinAIGame();
                    }
                }
            }
            else if (settings.type == Type.MULTIPLAYER)
            {
                Analytics.CustomEvent("Game_Complete_MP", analyticsData);
                if (settings.multiplayerAccessType == MultiplayerAccessType.PRIVATE)
                {
                    DoomstarAchievements.RecordAchievement(AchievementID.COMPLETE_PRIVATE);
                } else 
                if (winningPlayerId == Player.me.id)
                {
                    CheckForWinAchievements();
                    DoomstarUser.me.RecordWinOnlineGame();
                }
            }

			return true ;
		}

		// players[1] has lost its command ship or every other entity, so players[0] wins; in a
		// scenario game this also fires the scenario's WIN triggers and marks the scenario
		// completed.
		if (command_ships_2.Count == 0 || attackers_2.Count == 0)
		{
			this.winningPlayerId = players[0].id;
            this.finishState = FinishState.COMPLETE;
            UpdateState(State.FINISHED);

			if (settings.type == Type.AI)
            {
                AILogic.TriggerDialogue(Lexicon.CharacterTextType.Defeat, false);

                if (settings.scenarioId == -1)
                {
                    DoomstarAchievements.RecordAchievement(AchievementID.COMPLETE_SKIRMISH);
                    if (winningPlayerId == Player.me.id)
                    {
                        CheckForWinAchievements();
                        DoomstarUser.me.RecordWinAIGame();
                    }
                }
                else
                {
                    var scenario = Scenario.GetScenarioById(settings.scenarioId);
                    if (scenario != null)
                        scenario.ProcessTriggers(Trigger.Type.WIN);
                    DoomstarUser.me.CompleteScenario(settings.scenarioId); //scenario completed so arrange to increment user progress
                    analyticsData.Add("id", settings.scenarioId);
                }
                Analytics.CustomEvent("Game_Complete_AI", analyticsData);
			} else if (settings.type == Type.MULTIPLAYER )
            {
                Analytics.CustomEvent("Game_Complete_MP", analyticsData);
                if (settings.multiplayerAccessType == MultiplayerAccessType.PRIVATE)
                {
                    DoomstarAchievements.RecordAchievement(AchievementID.COMPLETE_PRIVATE);
                }
                else
                if (winningPlayerId == Player.me.id)
                {
                    CheckForWinAchievements();
                    DoomstarUser.me.RecordWinOnlineGame();
                }
            }
			
			return true;
		}
		return false;
    }


    /// <summary>
    /// Awards win achievements from the final board and history. WIN_FLAWLESS is given when none of
    /// the local player's entities is dead. The turn thresholds count entries in turnHistory, which
    /// gets one entry per player turn, so 2, 6 and 10 entries mean 1, 3 and 5 rounds. For example,
    /// 5 entries award WIN_3_TURNS and WIN_5_TURNS but not WIN_1_TURN.
    /// </summary>
    private void CheckForWinAchievements()
    {
        Debug.Log("CheckForWinAchievements");

        var myBoardEntities = board.GetAllEntities().FindAll(ent => ent.owner == Player.me );
        var deadEntities = myBoardEntities.FindAll(ent => !ent.IsAlive());
        if (deadEntities.Count == 0)
        {
            DoomstarAchievements.RecordAchievement(AchievementID.WIN_FLAWLESS);
        }

        Debug.Log("----turnHistory.Count:" + turnHistory.Count);

        if (turnHistory.Count <= 2)
        {
            DoomstarAchievements.RecordAchievement(AchievementID.WIN_1_TURN);
        }
        if (turnHistory.Count <= 6)
        {
            DoomstarAchievements.RecordAchievement(AchievementID.WIN_3_TURNS);
        }
        if (turnHistory.Count <= 10)
        {
            DoomstarAchievements.RecordAchievement(AchievementID.WIN_5_TURNS);
        }
    }

    #endregion

    /// <summary>
    /// Based on finishState rather than state, so it stays false for any path that sets FINISHED
    /// without a finish state.
    /// </summary>
    public bool IsGameOver()
    {
        return finishState != FinishState.NONE;
    }

    /// <summary>
    /// False after a draw, because winningPlayerId is then -1.
    /// </summary>
    public bool IsPlayerVictory()
    {
        return winningPlayerId == Player.me.id;
    }

	/// <summary>
	/// Returns null when no player has that id.
	/// </summary>
	public Player GetPlayerById(int id)
	{
		return players.Find(p => p.id == id);
	}
	
	public Player GetCurrentTurnPlayer()
	{
		return GetPlayerById(currentTurnPlayerId) ;
	}

	public bool IsMyTurn()
	{
		return Player.me.id == currentTurnPlayerId ;
	}

	/// <summary>
	/// Assumes exactly two players: any player that is not players[0] gets players[0] as its
	/// opponent.
	/// </summary>
	public Player GetOpponentOfPlayer(Player player)
	{
		return player == players[0] ? players[1] : players[0] ;
	}
    
		
    #region DURING TURN ACTIONS

	#region SETUP
	/// <summary>
	/// Builds the move sequence one step at a time: a step for the entity already in
	/// currentTurnAction is appended, while a step for a different entity starts a new MOVE action
	/// that records where that entity is now. Each call then refreshes the path display.
	/// </summary>
	public void AddTurnActionMove (BoardEntity movingEntity, TurnActionMove subMove)
	{
		//if continuing an existing turn sequence then add this submove to that sequence otherwise create a new one
		if (currentTurnAction != null && currentTurnAction.boardEntityId == movingEntity.id)
		{
			currentTurnAction.subMoves.Add(subMove);
		}
		else
		{
			currentTurnAction = new TurnAction() {
				type= TurnAction.Type.MOVE,
				boardEntityId = movingEntity.id,
				startPosition = movingEntity.position,
				subMoves = new List<TurnActionMove>(){
					subMove,
				}
			};
		}
		UpdateCurrentTurnAction () ;
	}

	/// <summary>
	/// Passes through UpdateCurrentTurnAction so the path highlight is cleared and listeners
	/// receive the null action.
	/// </summary>
	public void ClearCurrentTurnAction()
	{
		currentTurnAction = null;
		UpdateCurrentTurnAction () ;
	}

	/// <summary>
	/// Renders and notifies only on the local player's turn, so steps built by the AI or replayed
	/// for the opponent are not drawn as the player's path.
	/// </summary>
	public void UpdateCurrentTurnAction()
	{
		if (IsMyTurn ())
		{
			UpdateCurrentMoveRender ();

            if (onUpdateCurrentTurnAction != null)
                onUpdateCurrentTurnAction(currentTurnAction);
		}
	}

	/// <summary>
	/// Returns null when no action is being built or it has no steps; otherwise returns the end
	/// tile of the last step, which is where the next step has to start.
	/// </summary>
	public BoardPosition GetCurrentMoveLastSelectedPosition()
	{
		if (currentTurnAction == null || currentTurnAction.IsEmpty ())
			return null;

		return currentTurnAction.subMoves [currentTurnAction.subMoves.Count - 1].endPosition ;
	}
	#endregion


    #region CALCULATE VALID ENTITIES FOR MOVEMENT
	/// <summary>
	/// Soft-clears every tile state, then paints a path on each tile returned by
	/// GetPositionsInSequence and marks the first one, the start position, as selected.
	/// </summary>
	public void UpdateCurrentMoveRender()
	{
		GameRender.instance.SoftClearAllBoardTileRenderStates ();

		if (currentTurnAction != null)
		{
			var positions = GetPositionsInSequence (currentTurnAction);
			for (int i = 0; i < positions.Count; i++) 
			{
                var boardTileRender = GameRender.instance.GetBoardTileRenderByPosition (positions [i]);
				boardTileRender.SetPathState (BoardTileRender.GetMyPathState());
				if (i == 0)
					boardTileRender.SetSelectedState (BoardTileRender.SelectedState.Selected);
			}
    	}
	}

	/// <summary>
	/// Expands a move sequence into every tile it passes. Each step walks one tile at a time from
	/// the previous end towards the next end, using a direction clamped to -1..1 on each axis.
	/// Example: start (0,0) with one step ending at (3,0) gives direction (1,0) and the tiles
	/// (0,0),(1,0),(2,0),(3,0).
	/// </summary>
	private List<BoardPosition> GetPositionsInSequence (TurnAction seq)
	{
		var positions = new List<BoardPosition> () ;

        //start
		positions.Add (seq.startPosition);

		//multi moves
		for (int i = 0; i < seq.subMoves.Count; i++) 
		{
			var subMove = seq.subMoves[i];

            var prevPos = i > 0 ? seq.subMoves[i - 1].endPosition : seq.startPosition;

            var direction = subMove.endPosition - prevPos ;
            // Clamping turns a multi-tile offset into a unit step, so the walk reaches the end
            // exactly only when the offset runs straight or diagonally.
            if (direction.x > 1) direction.x = 1 ;
            if (direction.x < -1) direction.x = -1 ;
            if (direction.y > 1) direction.y = 1 ;
            if (direction.y < -1) direction.y = -1 ;
            
            var cyclePosition = prevPos.Clone() ;
            // The do-while adds at least one tile per step and stops at the end tile or after 50
            // tiles, whichever comes first.
            var safetyCount = 0 ;
            do {
                cyclePosition.x += direction.x ;
                cyclePosition.y += direction.y ;

                safetyCount++ ;
                positions.Add(cyclePosition.Clone()) ;
            }while (cyclePosition != subMove.endPosition && safetyCount < 50 );
		}

		return positions ;
	}

	/// <summary>
	/// Expects currentTurnAction to be non-null. It only returns true when the given entity is the
	/// one currently moving and one of its steps already went through this black hole, which lets
	/// the caller allow each black hole once per sequence.
	/// </summary>
	public bool HasCurrentTurnSequenceUsedBlackHole (BoardEntity movingEntity, BoardEntity blackHole)
	{
		if (currentTurnAction.boardEntityId == movingEntity.id)
		{
			return currentTurnAction.subMoves.Exists(obj => obj.blackHoleUId == blackHole.GetUId()) ;
		}

		return false;
	}

    /// <summary>
    /// An entity may move only when the cached action list for its owner holds a MOVE action for
    /// that very entity.
    /// </summary>
    public bool CanMoveBoardEntity(BoardEntity boardEntity)
    {
        var validEntities = GetValidBoardEntitiesToAct(boardEntity.owner);
        return validEntities.Exists(action => action.type == TurnAction.Type.MOVE && action.boardEntity == boardEntity) ;
    }

	/// <summary>
	/// Builds the list of actions the player may still take in the current turn from the actions
	/// already recorded in it, and sets currentMovePromptType to match. The list becomes empty when
	/// nothing more is allowed, which is what ends the turn in ProcessSubmitTurnAction.
	/// </summary>
	private void CalculateValidBoardEntitiesToAct(Player player)
	{
		//do this to avoid a stack overflow within the 2 recursive functions that this function will call, which will call this function
		cachedValidBoardEntityActions[player] = new List<TurnAction>();

		//CALCULATIONS for ESCAPES
		List<BoardEntity> entitiesAlreadyMoved = new List<BoardEntity>();
		{
			// Collects each distinct entity of this player that has a MOVE in the current turn.
			// Ids are resolved against this player's entities only, and entities that have since
			// disappeared are skipped.
			if (currentTurn != null)
			{
				var moveSequences = currentTurn.actions.FindAll(seq => seq.type == TurnAction.Type.MOVE);
				for (int i = 0, icount = moveSequences.Count; i < icount; i++)
				{
					var prevMoveSequence = moveSequences[i];
					var movedBoardEntity = board.GetEntityById(player.id, prevMoveSequence.boardEntityId);
					if (movedBoardEntity != null && !entitiesAlreadyMoved.Contains(movedBoardEntity))
					{
						entitiesAlreadyMoved.Add(movedBoardEntity);
					}
				}
			}
		}

        // Reset here so that any branch below that adds nothing leaves the prompt as NONE.
        currentMovePromptType = MovePromptType.NONE;

		// Nothing moved yet: if an entity was activated this turn, only it may move; otherwise
		// every entity of the player is offered.
		if (entitiesAlreadyMoved.Count == 0)
		{
			TurnAction activatedTurnSequence = null;
			if (currentTurn != null)
			{
				activatedTurnSequence = currentTurn.actions.Find(seq => seq.type == TurnAction.Type.ACTIVATE_ENTITY);
			}
			if (activatedTurnSequence != null)
			{
				// The activated entity's type is looked up under the player who owns the turn, and
				// a Searcher switches the prompt to MOVE_SEARCHER.
				var boardEntity = board.GetEntityById(currentTurn.playerId, activatedTurnSequence.boardEntityId);
				cachedValidBoardEntityActions[player].Add(new TurnAction(){ type = TurnAction.Type.MOVE, boardEntity = board.GetEntityById(player.id, activatedTurnSequence.boardEntityId)});
                if (boardEntity.type == BoardEntity.Type.SEARCHER)
                {
                    currentMovePromptType = MovePromptType.MOVE_SEARCHER;
                }
			}
            else if (currentTurn != null && currentTurn.actions.Exists(seq => seq.type == TurnAction.Type.ACTIVATE_ENTITY) )
            {
                // do nothing
            }
			else
			{
				// Start of a fresh turn: every one of the player's entities is offered a move. The
				// final CanMove filter removes the ones that can't.
				var playerBoardEntities = board.GetBoardEntitiesByPlayer(player);
				for (int i = 0; i < playerBoardEntities.Count; i++)
				{
					cachedValidBoardEntityActions[player].Add(new TurnAction() { type = TurnAction.Type.MOVE, boardEntity = playerBoardEntities[i]});
				}
                currentMovePromptType = MovePromptType.ALL;
            }
		}
		else if (entitiesAlreadyMoved.Count >= 1)
		{
            // Something moved but no fighter did: the only possible follow-up is activating a
            // Searcher that moved and has not been activated this turn; any other case leaves the
            // list empty.
            var movedFighters = entitiesAlreadyMoved.FindAll(ent => ent.IsFighter());
            if (movedFighters.Count == 0)
            {
                var movingBoardEntity = entitiesAlreadyMoved[0];

                if (movingBoardEntity.type == BoardEntity.Type.SEARCHER)
                {
                    var prevActivatedTurnSequence = currentTurn.actions.Find(seq => seq.type == TurnAction.Type.ACTIVATE_ENTITY && seq.boardEntityId == movingBoardEntity.id);
                    if (prevActivatedTurnSequence == null)
                    {
                        cachedValidBoardEntityActions[player].Add(new TurnAction() { type = TurnAction.Type.ACTIVATE_ENTITY, boardEntity = movingBoardEntity });
                        currentMovePromptType = MovePromptType.ACTIVATE_SEARCHER;
                    }
                }
            }
            else if (movedFighters.Count >= 1)
            {
                // The opponent entities on the first moved entity's tile are looked up once; they
                // decide the Command Ship rule here and the retreat choice further down.
                var opponentEntitiesAtFirstMove = board.GetBoardEntitiesByPositionAndPlayer(entitiesAlreadyMoved[0].position, GetOpponentOfPlayer(player));
                if (opponentEntitiesAtFirstMove.Count > 0 && opponentEntitiesAtFirstMove[0].type == BoardEntity.Type.COMMAND_SHIP)
                {///special Command Ship provision rule
                    //don't allow internal fighter move
                    currentMovePromptType = MovePromptType.NONE;
                }
                else
                {
                    // A light fighter that ended up on an opponent minefield must take exactly one
                    // more step, so it becomes the only option and is selected automatically.
                    for (int i = 0; i < movedFighters.Count; i++)
                    {
                        var movedFighter = movedFighters[i];
                        var prevMoveEntities = board.GetBoardEntitiesByPositionAndPlayer(movedFighter.position, GetOpponentOfPlayer(player));
                        if (prevMoveEntities.Count > 0 && movedFighter.type == BoardEntity.Type.LIGHT_FIGHTER && prevMoveEntities[0].IsMinefield() )
                        {
                            //if light fighter just moved to Minefield, then can't do anything other than move 1 more step
                            cachedValidBoardEntityActions[player].Add(new TurnAction() { type = TurnAction.Type.MOVE, boardEntity = movedFighter });
                            currentMovePromptType = MovePromptType.LIGHT_FIGHTER_MINEFIELD_RESOLUTION;

                            InputManager.instance.AutoSelectBoardEntity(movedFighter); //lighht fighter movement needs autoselect

                            break ;
                        }
                    }

                    // After a single fighter move, each other fighter of the player may also move,
                    // which is how two fighters can join an attack.
                    if (movedFighters.Count == 1 && currentMovePromptType != MovePromptType.LIGHT_FIGHTER_MINEFIELD_RESOLUTION)
                    {
                        var playerBoardEntities = board.GetBoardEntitiesByPlayer(player);
                        for (int i = 0; i < playerBoardEntities.Count; i++)
                        {
                            BoardEntity playerBoardEntity = playerBoardEntities[i];
                            if (playerBoardEntity.IsFighter() && playerBoardEntity.id != movedFighters[0].id)
                            {
                                cachedValidBoardEntityActions[player].Add(new TurnAction() { type = TurnAction.Type.MOVE, boardEntity = playerBoardEntity });
                                currentMovePromptType = MovePromptType.ANOTHER_FIGHTER_MOVE;
                            }
                        }
                    }
                    else if (movedFighters.Count == 2 && movedFighters[0].IsAlive() && movedFighters[1].IsAlive() && movedFighters[0].position == movedFighters[1].position)
                    {
                        //if both fighters attacked an enemy together, but the fleeing ship is different from the original attacking ship, show escape button
                        if (movedFighters[0].type != movedFighters[1].type || movedFighters[0].direction != movedFighters[1].direction)
                        {
                            //if the normal location doesn't have an opposition ship, then show escape button
                            if (opponentEntitiesAtFirstMove.Count == 0)
                            {
                                // Both fighters share a tile with different types or facings and
                                // no opponent remains at the first move's tile, so each one is
                                // offered as a PROCESS_CONFLICTS choice for the retreat.
                                cachedValidBoardEntityActions[player].Add(new TurnAction() { type = TurnAction.Type.PROCESS_CONFLICTS, boardEntity = movedFighters[0] });
                                cachedValidBoardEntityActions[player].Add(new TurnAction() { type = TurnAction.Type.PROCESS_CONFLICTS, boardEntity = movedFighters[1] });
                                currentMovePromptType = MovePromptType.CHOOSE_FIGHTER_RETREAT;
                            }
                            else
                            {
                                //if there was an interenal fighter move, then allow no other moves
                            }
                        }
                    }
                }
            }
		}

        //final safety check: drop any action whose entity can't move
        cachedValidBoardEntityActions[player].RemoveAll(action => !action.boardEntity.CanMove());
    }

	/// <summary>
	/// Lazily computes and caches the list. A player unknown to the cache gets an entry on first
	/// use, and a null entry is recomputed; the same list instance is returned until the cache is
	/// cleared.
	/// </summary>
	public List<TurnAction> GetValidBoardEntitiesToAct(Player player)
	{
		if (!cachedValidBoardEntityActions.ContainsKey(player))
		{
			cachedValidBoardEntityActions.Add(player, null);
		}

		if (cachedValidBoardEntityActions[player] == null)
		{
			CalculateValidBoardEntitiesToAct(player);
		}

		return cachedValidBoardEntityActions[player];
	}


	/// <summary>
	/// Call whenever BoardEntities are activated, fought or killed
	/// </summary>
	public void ClearValidBoardEntitiesToActCache()
	{
		// Every player's list is marked stale so the next read recomputes it; ProcessTurnAction
		// does this after each action, because moves, activations and destructions all change what
		// may act.
		for (int i = 0; i < players.Count; i++) 
		{
            cachedValidBoardEntityActions[players[i]] = null ;
		}
	}

    /// <summary>
    /// Marks only this player's list as stale.
    /// </summary>
    public void ClearValidBoardEntitiesToActCache(Player player)
    {
        cachedValidBoardEntityActions[player] = null;
    }
    #endregion 


    #region CONFLICT PROCESSING
    /// <summary>
    /// Get a list of conflicts and store in a queue so that they can be processed in order
    /// </summary>
    public List<BoardPosition> GetUnresolvedConflicts()
	{
        // Returns each board position that holds more than one entity, whoever owns them, in the
        // order GetAllBoardPositions gives; ProcessSubmitTurnAction turns each of them into a
        // PROCESS_CONFLICTS action.
        var conflictPositions = new List<BoardPosition>();
        var boardPositions = board.GetAllBoardPositions();
        for (int i = 0; i < boardPositions.Count; i++) 
        {
            var boardPosition = boardPositions[i];
            
            var boardEntities = board.GetBoardEntitiesByPosition(boardPosition);
            if (boardEntities.Count > 1)
            {
                conflictPositions.Add(boardPosition);
            }
        }

        return conflictPositions;
    }

	/// <summary>
	/// True only when exactly two of the local player's entities share this entity's tile.
	/// </summary>
	public bool CanBoardEntityRetreat(BoardEntity boardEntity)
	{
		var boardEntities = board.GetBoardEntitiesByPositionAndPlayer(boardEntity.position, Player.me);
		if (boardEntities.Count == 2)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Uses the first possible move as the escape and submits it straight away, so
	/// GetPossibleActionMoves is expected to return at least one move here.
	/// </summary>
	public void RetreatBoardEntity(BoardEntity boardEntity)
	{
        var possibleEscapeMoves = boardEntity.GetPossibleActionMoves(false);

        AddTurnActionMove(boardEntity, possibleEscapeMoves[0]);

        SubmitTurnAction();
	}

	/// <summary>
	/// Refuses when the entity itself can't activate, or when the current turn already holds an
	/// activation, which allows one activation per turn.
	/// </summary>
	public bool CanBoardEntityActivate (BoardEntity boardEntity)
	{
        if (!boardEntity.CanActivate())
            return false ;

        if (currentTurn != null)
        {
            if (currentTurn.actions.Exists(seq => seq.type == TurnAction.Type.ACTIVATE_ENTITY))
            {
                //can't do two things in a turn
                return false;
            }
        }
        return true;
	}

	/// <summary>
	/// Replaces whatever action was being built with an activation. Only a Searcher submits it at
	/// once; for any other type the activation waits for a later SubmitTurnAction.
	/// </summary>
	public void ActivateBoardEntity (BoardEntity boardEntity)
	{
		if (CanBoardEntityActivate (boardEntity))
		{
            currentTurnAction = new TurnAction (){
                type = TurnAction.Type.ACTIVATE_ENTITY,
                boardEntityId = boardEntity.id
            };

            if (boardEntity.type == BoardEntity.Type.SEARCHER)
            {
				SubmitTurnAction();
            }
		}
	}

    /// Reveals an enemy ship before the first turn
	public bool CanBeRevealedBySearcherPreMove (BoardEntity boardEntity)
	{
	    //if already visible, then no need to be revealed
        if (boardEntity.CanPlayerSee(Player.me))
        {
            return false;
        }
		
        // Only allowed before the current turn has any action, and only for an entity the local
        // player can't see yet.
        if (currentTurn != null && !currentTurn.IsEmpty())
        {
            return false;
        }

		BoardEntity activatedSearcherBoardEntity = null ;
		// Looks for a Searcher of any owner on one of the tiles around the target; the first one
		// found is enough.
		var searcherBoardPositions = board.GetSurroundingPositions(boardEntity.position) ;
		foreach ( var searcherBoardPosition in searcherBoardPositions )
		{
			var boardEntities = board.GetBoardEntitiesByPosition(searcherBoardPosition) ;
			activatedSearcherBoardEntity = boardEntities.Find(ent => ent.type == BoardEntity.Type.SEARCHER) ;
			if (activatedSearcherBoardEntity != null)
				break ;
		}

        if (activatedSearcherBoardEntity == null)
        {
            return false;
        }

        return true ;
	}

	public void RevealBoardEntityBySearcherPreMove (BoardEntity targetBoardEntity)
	{
        BoardEntity activatedSearcherBoardEntity = null ;
		var searcherBoardPositions = board.GetSurroundingPositions(targetBoardEntity.position) ;
		foreach ( var searcherBoardPosition in searcherBoardPositions )
		{
			var boardEntities = board.GetBoardEntitiesByPosition(searcherBoardPosition) ;
			activatedSearcherBoardEntity = boardEntities.Find(ent => ent.type == BoardEntity.Type.SEARCHER) ;
			if (activatedSearcherBoardEntity != null)
				break ;
		}

        if (activatedSearcherBoardEntity != null)
        {
            // The reveal stores the target's UId in targetBoardEntityUId; ProcessTurnAction looks it up
            // with GetEntityByUId.
            if (currentTurn == null || currentTurn.actions.Count == 0)
            {
                // The reveal is recorded as a normal turn action with the Searcher as the acting
                // entity, so it is replayed and synchronised like any move.
                currentTurnAction = new TurnAction()
                {
                    type = TurnAction.Type.REVEAL_ENTITY,
                    boardEntityId = activatedSearcherBoardEntity.id,
                    targetBoardEntityUId = targetBoardEntity.GetUId()
                };
                SubmitTurnAction();
            }
            else
            {
                Debug.LogError("Reveal attempt on not the first turn");
            }
        }
        else
        {
            Debug.LogError("Reveal atttempt by a ship that isn't a Searcher [" + activatedSearcherBoardEntity + "]");
        }
	}
    #endregion 


    #region END TURN LOGIC
    /// <summary>
    /// Sends the built action into turn processing. AI games process it locally with animation
    /// right away. Multiplayer first runs an unanimated pass so the uploaded state contains the
    /// action, then reacts to the server's answer.
    /// </summary>
    public void SubmitTurnAction()
    {
        Debug.Log("SubmitTurnAction");
        if(settings.type == Type.AI){
           FinaliseSubmitTurnAction();
        }
        else {
            //need to submit before we start to check move validity
            var prevState = state ;
            // Snapshots of everything the unanimated pass can change, taken before it runs; the
            // response handler uses them to roll back.
            var prevBoardJSON = board.ExportBoard() ;
            var prevTurnPlayerId = currentTurnPlayerId ;
            var prevCurrentTurn = currentTurn != null ? currentTurn.Clone() : null;
            var prevCurrentTurnAction = currentTurnAction ;
            var prevTurnHistoryCount = turnHistory.Count ;

            // A coroutine started with StartCoroutine runs at once up to its first yield, and the
            // unanimated path of ProcessSubmitTurnAction contains no yield, so the action,
            // conflict resolution and possibly CompleteTurn have been applied before ConvertToJSON
            // is read below.
            GameRender.instance.StartCoroutine( ProcessSubmitTurnAction (false) );
            // Raised after the synchronous pass, whose ProcessTurnAction clears the flag when it
            // finishes, so the flag stays set while the server's answer is pending.
            isProcessingTurnAction = true ;

            // Multiplayer submit: the action is first applied locally without animation so the
            // uploaded state already contains it, then on the server's answer the board, turn
            // player, current turn, action and turn history are restored from the snapshots taken
            // above; on success the action is replayed with animation, on failure the state is
            // restored too and the turn goes on. Changing what is snapshotted before this call
            // breaks that rollback.
            HTTPRequest request = ServerManager.SubmitGameMove (
                DoomstarUser.me.id , multiplayerMatchId , ConvertToJSON() , GetCurrentTurnPlayer().doomstarUser.id, 
                state == State.FINISHED ? (winningPlayerId < 0 ? -1 : GetPlayerById(winningPlayerId).doomstarUser.id) : -2,
                (serverResponse) => {
                    // Restores the pre-submit board so the animated replay in
                    // FinaliseSubmitTurnAction starts from the same positions the unanimated
                    // pass started from (without this the action would be applied twice), and
                    // so a rejected submit leaves the game as it was before the action.
                    board.ImportBoard(new JSONWrapper(prevBoardJSON)) ;
                    currentTurnPlayerId = prevTurnPlayerId ;
                    currentTurn = prevCurrentTurn ;
                    currentTurnAction = prevCurrentTurnAction ;

                    // The unanimated pass may have run CompleteTurn, which appends exactly one
                    // history entry, so at most one entry is removed.
                    if (turnHistory.Count > prevTurnHistoryCount)
                        turnHistory.RemoveAt(turnHistory.Count - 1) ;

                    if (serverResponse.isSuccess)
                    {
                        // A game that was not yet IN_PROGRESS refreshes all entity renders before
                        // the animated replay.
                        if (prevState != State.IN_PROGRESS){
                            GameRender.instance.UpdateAllEntities () ;
                        }
                        FinaliseSubmitTurnAction ();
                    }else{
                        // Rejected by the server: the state is put back, the cache is cleared, the
                        // busy flag is dropped and the renders are redrawn, so the player can
                        // build the action again.
                        UpdateState(prevState) ;
                        ClearValidBoardEntitiesToActCache () ;
                        isProcessingTurnAction = false ;
                        GameRender.instance.UpdateAllEntities () ;
                        WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams(){
                            title = "GAME TURN ERROR" ,
                            message = serverResponse.message ,
                        });
                    }
                }
            ) ;
            request.Send() ;
        }
    }

    /// <summary>
    /// The single entry point to the animated pass; listeners hear about the submit first.
    /// </summary>
    void FinaliseSubmitTurnAction()
    {
        if (onSubmitTurnAction != null)
            onSubmitTurnAction();

        GameRender.instance.StartCoroutine(ProcessSubmitTurnAction(true));
    }


    /// <summary>
    /// Adds the current action to the turn and applies it. When the player has nothing left to do,
    /// or passed with no action, it resolves every stacked tile, checks for a mid-turn game over,
    /// and either completes the turn or lets the AI continue. With isAnimate false the nested
    /// coroutines are started without being awaited.
    /// </summary>
    public IEnumerator ProcessSubmitTurnAction (bool isAnimate)
	{
		GameRender.instance.ClearAllBoardTileRenderStates ();

		//in case they didn't actually move (for sake of turn JSON)
		bool isEmptyTurnAction = currentTurnAction == null;
		// A null action is a pass: nothing is added to the turn, and the branch below skips
		// straight to ending it.
		if (!isEmptyTurnAction)
		{
            if (currentTurn != null)
            {
				currentTurn.actions.Add (currentTurnAction);
			}
			else
			{
				// The first action of a turn creates the FullTurn and stores the board as it was
				// before that action; ReplayMove starts from this snapshot.
				currentTurn = new FullTurn()
				{
					boardData = board.ConvertToJSON(),
					playerId = currentTurnPlayerId,
					actions = new List<TurnAction>() { currentTurnAction },
				};
			}

			// The animated path waits for each action to finish; the unanimated path relies on it
			// running inline.
			if (isAnimate)
			{
				yield return GameRender.instance.StartCoroutine(ProcessTurnAction(currentTurn.playerId, currentTurnAction, isAnimate));
			}else{
                #pragma warning disable 4014 
                GameRender.instance.StartCoroutine(ProcessTurnAction(currentTurn.playerId, currentTurnAction, isAnimate));
                #pragma warning restore 4014 
            }
		}

		// Cleared before the valid-action query so that the next action starts from nothing.
		ClearCurrentTurnAction ();

        // The moving player's options are recomputed after the action.
        var validMoves = GetValidBoardEntitiesToAct(GetCurrentTurnPlayer());
        if (validMoves.Count == 0 || isEmptyTurnAction)
        {
			// Each stacked tile is resolved as its own PROCESS_CONFLICTS action appended to the
			// turn, so replays go through the same conflicts in the same order.
			var unresolvedConflictPositions = GetUnresolvedConflicts ();
            if (unresolvedConflictPositions.Count > 0)
            {
                for (int i = 0; i < unresolvedConflictPositions.Count; i++)
                {
                    var unresolvedConflictPosition = unresolvedConflictPositions[i];
					var newTurnSequence = new TurnAction()
					{
						type = TurnAction.Type.PROCESS_CONFLICTS,
						startPosition = unresolvedConflictPosition
					};
					currentTurn.actions.Add(newTurnSequence);

					if(isAnimate)
					{
						yield return GameRender.instance.StartCoroutine(ProcessTurnAction(currentTurn.playerId, newTurnSequence, isAnimate));
					}else{
                        #pragma warning disable 4014 
                        GameRender.instance.StartCoroutine(ProcessTurnAction(currentTurn.playerId, newTurnSequence, isAnimate));
                        #pragma warning restore 4014 
                    }
                }
            }

            // Checked after the conflicts because a conflict can destroy a command ship or a
            // side's last other entity.
            var isGameOver = CheckMidTurnGameOver();
            
            //Re-run the valid turn again check to see if any other ships now can move: E.G. the ship they were attacked now has another move
            ClearValidBoardEntitiesToActCache () ;
			var postValidTurnActions = GetValidBoardEntitiesToAct(GetCurrentTurnPlayer());

            // The turn ends when nothing else may act, the player passed, or one side is already
            // beaten; otherwise the same player keeps the turn.
            if (postValidTurnActions.Count == 0 || isEmptyTurnAction || isGameOver)
            {
				//Complete turn, switch control over to opponent
	            CompleteTurn();
            }
            else //POST Turn AutoRun, if opponent can still take move
            {
                // The AI keeps the turn after its own action, so its next decision is started
                // here.
                if (settings.type == Type.AI && GetCurrentTurnPlayer() == Player.me.GetOpponent())
				{
                    #pragma warning disable 4014 
                    GameRender.instance.StartCoroutine(ProcessAI(null) ) ;
                    #pragma warning restore 4014 
				}
            }
        }
        else //Pre Turn AutoRun, if opponent can still take move
        {
            // The AI still had options after its own action, so it is asked to move again.
            if (settings.type == Type.AI && GetCurrentTurnPlayer() == Player.me.GetOpponent())
			{
                #pragma warning disable 4014 
                GameRender.instance.StartCoroutine(ProcessAI(null) ) ;
                #pragma warning restore 4014 
			}
		}
    }

    /// <summary>
    /// Closes the current turn. It reveals fighters that moved together, hands the turn to the
    /// other player, stores the turn in history, updates AI bookkeeping and saves, then runs the
    /// end-of-turn game-over check before starting the next turn.
    /// </summary>
    void CompleteTurn()
    {
        ClearValidBoardEntitiesToActCache();

        var fightingMoveTurnActions = currentTurn != null ? currentTurn.actions.FindAll(_action => _action.type == TurnAction.Type.MOVE) : new List<TurnAction>();
        // More than one MOVE in a turn means entities moved together, and those entities become
        // known fighters.
        if (fightingMoveTurnActions.Count > 1)
        {
            for (int i = 0; i < fightingMoveTurnActions.Count; i++)
            {
                var turnAction = fightingMoveTurnActions[i];
                var boardEntity = turnAction.boardEntity;
                if (boardEntity == null)
                {
                    boardEntity = board.GetEntityById(currentTurn.playerId, turnAction.boardEntityId);
                }

                if (boardEntity != null)
                {
                    boardEntity.SetToKnownFighter();
                    GameRender.instance.GetBoardEntityRenderByEntity(boardEntity).UpdateFighterStatus();
                }
            }
        }

        // Turn ownership flips between the local player and their opponent; for example, with the
        // local player as id 0 and the opponent as id 1, the ids alternate 0, 1, 0.
        currentTurnPlayerId = currentTurnPlayerId == Player.me.id ? Player.me.GetOpponent().id : Player.me.id;

        if (currentTurn != null)
        {
            // The turn is cloned into previousTurn for ReplayLastMove and converted into a history
            // entry; currentTurn is cleared right after.
            previousTurn = currentTurn.Clone();
            turnHistory.Add(currentTurn.ConvertToTurn());

            if (settings.type == Type.AI)
            {
                // The turn is back with the local player, so a full round has passed: tieTurnCount
                // goes up and each local entity runs its per-round AI processing.
                if (currentTurnPlayerId == Player.me.id)
                {
                    tieTurnCount++;

                    var boardEntities = board.GetBoardEntitiesByPlayer(Player.me);
                    for (int i = 0, icount = boardEntities.Count; i < icount; ++i)
                    {
                        boardEntities[i].OnAIProcessTurn();
                    }
                }
                else
                {
                    AILogic.OnEndTurn();
                }
            }
        }
        else
        {
            previousTurn = null;
            // A turn without actions still adds a null entry, so the history length keeps counting
            // turns for the win achievements.
            turnHistory.Add(null);
        }

        currentTurn = null;

        if (onTurnProcessed != null)
        {
            onTurnProcessed(previousTurn);
        }

        //save after every turn
        if (settings.type == Type.AI)
        {
            // AI games are written to save slot 0 after every turn, before the game-over check, so
            // a saved finished game already holds its final board.
            SaveGame();
        }

        // When the game has ended, the next turn's render and the AI are not started.
        if (CheckAndProcessEndTurnGameOver())
        {
			//stop this turn switching
			return;
        }

        //start the next turn
		GameRender.instance.OnTurnStarted();

        // Only the AI opponent is started from here; in multiplayer the next turn arrives through
        // the server update handler.
        switch (settings.type)
        {
            case Type.AI:
                if (currentTurnPlayerId == Player.me.GetOpponent().id)
                {
                    #pragma warning disable 4014 
                    GameRender.instance.StartCoroutine(ProcessAI(null) );
                    #pragma warning restore 4014 
                }
                break;
            case Type.MULTIPLAYER:
                break;
        }
    }
    #endregion


    #region AI
    /// <summary>
    /// Lets AILogic work out its turn over several frames and logs how long that took. The move is
    /// confirmed only in Production builds; in other builds the calculated turn is left unconfirmed
    /// here. The player argument is not read.
    /// </summary>
    private IEnumerator ProcessAI(Player player = null)
    {
        float startMark = Time.realtimeSinceStartup;

        yield return AILogic.CalculateTurnSequenceCo();
        Debug.Log("---took:" + (Time.realtimeSinceStartup - startMark) + ", moves:" + AILogic.allPossibleTurnActions.Count);
        if (ResourceSingleton<DoomstarSettings>.Instance.buildType == DoomstarSettings.BuildType.Production) 
        {
            AILogic.ConfirmMove();
        }
    }
    #endregion


	/// <summary>
	/// Only logs the received turn; it does not apply it.
	/// </summary>
	private void OnReceiveMove(FullTurn move)
	{
        Debug.Log("OnReceiveMove - " + move.playerId + ", currentPlayerTurn:" + currentTurnPlayerId);
	}

    /// <summary>
    /// Applies a recorded turn action by action, waiting for each one, and marks every moved entity
    /// as moved by the AI. As in CompleteTurn, a turn with several moves reveals the moved entities
    /// as known fighters.
    /// </summary>
    public IEnumerator ProcessTurn(Turn turn, bool isAnimating)
	{
		List<BoardEntity> moveEntityList = new List<BoardEntity> ();

		for (int j = 0; j < turn.actions.Count; j++)
        {
			var seq = turn.actions[j];
			Debug.Log ("--seq:"+seq.type);
			if (seq.type == TurnAction.Type.MOVE)
			{
				var moveEntity = this.board.GetEntityById(turn.playerId, seq.boardEntityId);
				moveEntity.aiHasMoved = true;
				moveEntityList.Add (moveEntity);
			}
			yield return GameRender.instance.StartCoroutine(ProcessTurnAction(turn.playerId, seq, isAnimating));
        }

		if (moveEntityList.Count > 1)
		{
			for (int i = 0; i < moveEntityList.Count; i++) 
			{
				moveEntityList[i].SetToKnownFighter();
				GameRender.instance.GetBoardEntityRenderByEntity(moveEntityList[i]).UpdateFighterStatus();
			}
		}
    }

	/// <summary>
	/// Applies one action to the board and renders it. MOVE walks each step, revealing black holes
	/// and minefields on the way and preparing or resolving a conflict at the end tile;
	/// PROCESS_CONFLICTS fights out a stacked tile; ACTIVATE_ENTITY runs a Searcher scan;
	/// REVEAL_ENTITY uncovers the target. The busy flag is held and the valid-action cache is
	/// cleared at the end.
	/// </summary>
	public IEnumerator ProcessTurnAction(int playerId, TurnAction turnAction, bool isAnimating)
    {
        isProcessingTurnAction = true;

        var actingPlayer = this.GetPlayerById(playerId);
        var actingBoardEntity = board.GetEntityById(playerId, turnAction.boardEntityId);
        var actingBoardEntityRender = GameRender.instance.GetBoardEntityRenderByEntity(actingBoardEntity);
        switch (turnAction.type)
        {
            case TurnAction.Type.MOVE:
                for (int i = 0; i < turnAction.subMoves.Count; i++)
                {
                    var subMove = turnAction.subMoves[i];

                    TurnActionMove nextMove = null;
                    if (i < turnAction.subMoves.Count - 1)
                    {
                        nextMove = turnAction.subMoves[i + 1];
                    }

                    TurnActionMove prevMove = null;
                    if (i > 0)
                    {
                        prevMove = turnAction.subMoves[i - 1];
                    }

                    // A positive blackHoleUId marks a step that went through a black hole, so that
                    // black hole is revealed.
                    if (subMove.blackHoleUId > 0)
                    {
                        var blackHole = board.GetEntityByUId(subMove.blackHoleUId);
                        if (blackHole.Reveal())
                        {
                            GameRender.instance.GetBoardEntityRenderByEntity(blackHole).UpdateVisibility();
                        }
                    }

                    var origMovement = subMove.endPosition - actingBoardEntity.position;

                    // A jump of more than one tile on either axis shows what the entity is; for
                    // example, an offset of (0,3) marks it as a known fighter.
                    if (origMovement.x < -1 || origMovement.x > 1 || origMovement.y < -1 || origMovement.y > 1)
                    {
                        actingBoardEntity.SetToKnownFighter();
                        GameRender.instance.GetBoardEntityRenderByEntity(actingBoardEntity).UpdateFighterStatus();
                    }

                    var newDirection = origMovement.ToDirection();

                    //check for minefields and reveal it if so
                    var cyclePosition = actingBoardEntity.position;
                    // The walk checks every tile from the current position up to, but not
                    // including, the end tile, and reveals each minefield it finds; it stops after
                    // 50 tiles at most.
                    int safetyCount = 0;
                    while (cyclePosition != subMove.endPosition && safetyCount < 50)
                    {
                        var mineField = board.GetBoardEntitiesByPosition(cyclePosition).Find(ent => ent.IsMinefield());
                        if (mineField != null)
                        {
                            if (mineField.Reveal())
                            {
                                GameRender.instance.GetBoardEntityRenderByEntity(mineField).UpdateVisibility();
                            }
                        }
                        cyclePosition += newDirection;
                        safetyCount++;
                    }

                    if (safetyCount >= 40)
                    {
                        Debug.LogError("NOOOOPE, not working");
                    }

                    var endPos = subMove.endPosition;
                    var startPos = turnAction.startPosition;
                    // On the animated path, the logical move waits for the slide animation, which
                    // is given the next and previous step ends for shaping the path.
                    if (isAnimating)
                    {
                        actingBoardEntityRender.AnimateMove(subMove.endPosition, nextMove != null ? nextMove.endPosition : null, prevMove != null ? prevMove.endPosition : null);
                        while (actingBoardEntityRender.isAnimating)
                            yield return null;
                    }

                    //retrieve all the OPPOSITION entities on this tile
                    var oppEntities = board.GetBoardEntitiesByPosition(endPos).FindAll(ent => ent.owner.id != actingBoardEntity.owner.id );
                    //retrieve all the MY entities on this tile
                    var myEntities = board.GetBoardEntitiesByPosition(endPos).FindAll(ent => ent.owner.id == actingBoardEntity.owner.id);
                    //retrieve all the MY entities on starting tile
                    var myStartEntities = board.GetBoardEntitiesByPosition(startPos).FindAll(ent => ent.owner.id == actingBoardEntity.owner.id);

                    // The tile lists above were read before this move, so the acting entity only
                    // shows up in myEntities when it was already on the end tile.
                    actingBoardEntity.SetPosition(endPos);
                    actingBoardEntity.SetDirection(newDirection);
                    
                    if (oppEntities.Count == 0)
                    {
                        // Two own entities on the starting tile and no opponent at the end: the
                        // other entity there is animated and set back onto the starting tile.
                        if (myStartEntities.Count == 2)
                        {
                            var myOtherBoardEntity = myStartEntities.Find(ent => ent != actingBoardEntity) ;
							if (isAnimating)
							{
								var myOtherBoardEntityRender = GameRender.instance.GetBoardEntityRenderByEntity(myOtherBoardEntity) ;
								myOtherBoardEntityRender.AnimateMove(startPos, null, null);
								while (myOtherBoardEntityRender.isAnimating)
								yield return null;
							}
                            myOtherBoardEntity.SetPosition(startPos);
                        }
                    }
                    else
                    {
                        // The first opponent entity on the tile is the one that fights; a fighting
                        // move reveals both sides.
                        BoardEntity oppEntity = oppEntities[0];
                        BoardEntityRender oppEntityRender = GameRender.instance.GetBoardEntityRenderByEntity(oppEntity);

                        //if a fighting move, then reveal both entities (just speculative move reveals remaining)
                        if (actingBoardEntity.Reveal())
                        {
                            actingBoardEntityRender.UpdateVisibility();
                        }

                        if (oppEntity.Reveal())
                        {
                            oppEntityRender.UpdateVisibility();
                        }

                        // A light fighter entering a minefield is not fought out here. It plays
                        // its minefield animation and, when exactly one further step is possible
                        // and no replay is running, that step is taken automatically as a nested
                        // MOVE.
                        var isLightFighterMoveToMinefield = actingBoardEntity.type == BoardEntity.Type.LIGHT_FIGHTER && oppEntity.IsMinefield();
                        if (isLightFighterMoveToMinefield)
                        {
                            actingBoardEntityRender.AnimateIntoMinefield();
                            while (actingBoardEntityRender.isAnimating)
                                yield return null;

                            //retest all the shipts that can move
                            var possibleActions = actingBoardEntity.GetPossibleActionMoves(false, null, actingBoardEntity.position, false);
                            Debug.Log("-----(possibleActions.Count:" + possibleActions.Count);
                            //assume that the light fighter has the bip of just not being able to go anywhere
                            if (possibleActions.Count == 1 && ! isReplayingMove )
                            {
                                //AUTO MOVE when LightFighter moved into Minefield
                                var actionMoveToDo = possibleActions[possibleActions.Count - 1];
                                yield return GameRender.instance.StartCoroutine(ProcessTurnAction(playerId, new TurnAction()
                                {
                                    type = TurnAction.Type.MOVE,
                                    boardEntityId = actingBoardEntity.id,
                                    subMoves = new List<TurnActionMove>()
                                    {
                                        new TurnActionMove() { endPosition = actionMoveToDo.endPosition }
                                    }
                                }, isAnimating));
                            }
                        }
                        else if (myEntities.Count == 0)
                        {
                            // A lone attacker only prepares the conflict here; the fight itself
                            // happens later in a PROCESS_CONFLICTS action, except for the heavy
                            // fighter case below. Any minefield involvement uses prep code 11 on
                            // both sides.
                            if (isAnimating)
                            {
                                //special skip animation
                                if (actingBoardEntityRender.boardEntity.type == BoardEntity.Type.MINEFIELD || oppEntityRender.boardEntity.type == BoardEntity.Type.MINEFIELD)
                                {
                                    actingBoardEntityRender.AnimateConflictPrep(11);
                                    oppEntityRender.AnimateConflictPrep(11);
                                }
                                else
                                {
                                    actingBoardEntityRender.AnimateConflictPrep(0);
                                    oppEntityRender.AnimateConflictPrep(1);
                                }

                                // The loop ends as soon as either of the two animations has
                                // finished.
                                while (actingBoardEntityRender.isAnimating && oppEntityRender.isAnimating)
                                    yield return null;
                            }

                            // A heavy fighter entering a minefield is resolved at once instead of
                            // waiting for the conflict pass.
                            if (actingBoardEntity.type == BoardEntity.Type.HEAVY_FIGHTER && oppEntity.IsMinefield())
                            {
                                ProcessConflict(endPos, new List<BoardEntity> { actingBoardEntity }, oppEntity);
                                if (isAnimating)
                                {
                                    yield return GameRender.instance.StartCoroutine(AnimateConflict(new List<BoardEntity> { actingBoardEntity }, oppEntityRender));
                                }
                            }
                        }
                        else
                        {
                            //AUTO RESOLVE when a second Fighter arrives to attack 1 BoardEntity
							if (isAnimating)
                            {
								// A second own entity is already on the tile: only the
								// joint-attack prep animations play, and the fight is left to the
								// conflict pass.
								GameRender.instance.GetBoardEntityRenderByEntity(actingBoardEntity).AnimateConflictPrep(2);
								GameRender.instance.GetBoardEntityRenderByEntity(myEntities[0]).AnimateConflictPrep(3);
								oppEntityRender.AnimateConflictPrep(1);
                                while (oppEntityRender.isAnimating)
                                    yield return null;
                            }
                        }
                    }
                }
                break;
            // Every entity of the acting player on the tile attacks, and the first opponent entity
            // there defends; an empty side is logged and nothing is resolved.
            case TurnAction.Type.PROCESS_CONFLICTS:
                //get conflicting ship
                var boardEntitiesAtTile = board.GetBoardEntitiesByPosition(turnAction.startPosition);
                var attackingBoardEntities = boardEntitiesAtTile.FindAll(ent => ent.owner.id == playerId);
                if (attackingBoardEntities.Count == 0)
                {
                    Debug.LogError("Trying to resolve conflict at " + turnAction.startPosition + " but no attackers were found");
                }
                else
                {
                    var defensiveBoardEntities = boardEntitiesAtTile.FindAll(ent => ent.owner.id != playerId);
                    if (defensiveBoardEntities.Count == 0)
                    {
                        Debug.LogError("Trying to resolve conflict at " + turnAction.startPosition + " but no defenders were found");
                    }
                    else
                    {
                        var defensiveBoardEntity = defensiveBoardEntities[0];
                        var defensiveBoardEntityRender = GameRender.instance.GetBoardEntityRenderByEntity(defensiveBoardEntity);

                        ProcessConflict(turnAction.startPosition, boardEntitiesAtTile.FindAll(ent => ent.owner.id == playerId), defensiveBoardEntity);
						if (isAnimating)
						{
							yield return GameRender.instance.StartCoroutine(AnimateConflict(attackingBoardEntities, defensiveBoardEntityRender));
						}
                    }
                }
                break;
            // The activation animation plays first; a Searcher then reveals each opponent entity
            // within its search distance that ShouldRevealUnderSearch allows.
            case TurnAction.Type.ACTIVATE_ENTITY:
			actingBoardEntityRender.AnimateActivation();
			while (actingBoardEntityRender.isAnimating)yield return null;
                switch (actingBoardEntity.type)
                {
                    case BoardEntity.Type.SEARCHER:
                        var boardPositions = board.GetAllBoardPositions();
                        for (int i = 0; i < boardPositions.Count; i++)
                        {
                            var boardPosition = boardPositions[i];
                            if (BoardPosition.OrthogonalDistance(actingBoardEntity.position, boardPosition) <= actingBoardEntity.GetSearchDistance())
                            {
                                //in range, so see if there's any boardEntities here
                                var targetEntity = board.GetBoardEntityByPosition(boardPosition);
                                if (targetEntity != null && targetEntity.owner == GetOpponentOfPlayer (actingPlayer) && targetEntity.ShouldRevealUnderSearch())
                                {
                                    //if entity hidden, then reveal all closest boardentities
                                    if (targetEntity.Reveal())
                                    {
                                        GameRender.instance.GetBoardEntityRenderByEntity(targetEntity).UpdateVisibility();
                                    }
                                }
                            }
                        }
                        break;
                }
                break;
            // The acting entity is the Searcher that did the reveal; it is revealed along with the
            // target found by UId.
            case TurnAction.Type.REVEAL_ENTITY:
                if (actingBoardEntity.Reveal())
                {
                    GameRender.instance.GetBoardEntityRenderByEntity(actingBoardEntity).UpdateVisibility();
                }

                var targetBoardEntity = board.GetEntityByUId(turnAction.targetBoardEntityUId);
                if (targetBoardEntity != null)
                {
                    targetBoardEntity.Reveal();
                    GameRender.instance.GetBoardEntityRenderByEntity(targetBoardEntity).UpdateVisibility();
                }
                else
                {
                    Debug.LogError("Target ship of a Searcher Init reveal is null:" + currentTurnAction);
                }
                break;
        }

        // Every action can change who may act, so the cache is cleared before the busy flag drops.
        ClearValidBoardEntitiesToActCache () ;
        isProcessingTurnAction = false;
    }

	/// <summary>
	/// Settles a fight on one tile. A minefield defender destroys non-light-fighter attackers,
	/// except a Carrier, which destroys the minefield and takes the tile. Otherwise the attack
	/// powers are summed and compared with the defence power. For example, attacks of 2 and 3
	/// against a defence of 4 give 5 &gt; 4, so the defender is destroyed; 4 against 4 destroys
	/// both sides.
	/// </summary>
	internal void ProcessConflict (BoardPosition position, List<BoardEntity> attackEntities, BoardEntity defenceEntity)
    {
        string attackEntitiesStr = string.Empty;
        foreach (var attackEnt in attackEntities)
        {
            if (attackEntitiesStr.Length > 0)
                attackEntitiesStr += ",";
            attackEntitiesStr += attackEnt;
        }
        Debug.Log("ProcessConflict between " + attackEntitiesStr + " and " + defenceEntity + " at " + position);
        if (defenceEntity.IsMinefield())
        {
            //if attacking Minefield, then always destory the attackers
            foreach (var attackingEntity in attackEntities)
            {
                // Light fighters are skipped; their minefield handling takes place in
                // ProcessTurnAction.
                if (attackingEntity.type == BoardEntity.Type.LIGHT_FIGHTER)
                    continue;

                if (attackingEntity.type == BoardEntity.Type.CARRIER)
                {
                    DestroyEntity(defenceEntity, attackingEntity);
                    ProcessAIConflictDialogue(defenceEntity);
                    attackingEntity.SetPosition(position);
                }else {
                    // Destroyed directly rather than through DestroyEntity, so tieTurnCount,
                    // capture tracking, achievements and onEntitiesDestroyed are left unchanged
                    // for this loss.
                    attackingEntity.Destroy();
                }
            }
            return;
        }

        int attackPoints = 0;
        int defencePoints = defenceEntity.GetPower(BoardEntity.PowerType.DEFENCE);


        if (attackEntities.Count > 1)
        {
            foreach (var attackEnt in attackEntities)
            {
                attackPoints += attackEnt.GetPower(BoardEntity.PowerType.ATTACK);
            }
        }
        else
        {
            var attackEnt = attackEntities[0];
            attackPoints = attackEnt.GetPower(BoardEntity.PowerType.ATTACK);
        }

        // The attack wins: the defender goes first, then each attacker is placed according to its
        // index and type.
        if (attackPoints > defencePoints)
        {
            //check opposing defending ships as they may need to automatically relocate : i.e. Carriers and Negaspheres
            DestroyEntity(defenceEntity, attackEntities);
            ProcessAIConflictDialogue(defenceEntity);

			for (int i = 0; i < attackEntities.Count; i++) 
            {
                var attackEnt = attackEntities[i];

				// A Negasphere is destroyed together with the defender even when it wins.
				if (attackEnt.type == BoardEntity.Type.NEGASPHERE)
				{
					DestroyEntity(attackEnt, defenceEntity);
				} else if (i == 0)
				{
                    // The first attacker takes the won tile.
                    attackEnt.SetPosition(position) ;
				} else if (attackEnt.type == attackEntities[0].type && attackEnt.direction == attackEntities[0].direction )
				{
					// A later attacker with the same type and facing as the first one takes the
					// tile instead, and the first attacker is moved to the later one's first
					// possible move, so the list must not be empty.
					var possibleMoves = attackEnt.GetPossibleActionMoves(false);
                    Debug.Log("possibleMoves:" + possibleMoves.Count);
                    Debug.Log("possibleMoves:" + possibleMoves[0].endPosition);
                    attackEntities[0].SetPosition(possibleMoves[0].endPosition) ;
                    attackEnt.SetPosition(position);
				}
				else
				{
					//non winning attack ship has to stay still
				}
            }
        }
        else if (defencePoints > attackPoints)
        {
            // The defence wins: every attacker is destroyed, and the dialogue is based on the
            // first attacker.
            foreach (var attackEnt in attackEntities)
            {
                DestroyEntity(attackEnt, defenceEntity);
            }

            ProcessAIConflictDialogue(attackEntities[0]);
        }
        else
        {
            // Equal power: the defender and every attacker are destroyed.
            DestroyEntity(defenceEntity, attackEntities);
            foreach (var attackEnt in attackEntities)
            {
                DestroyEntity(attackEnt, defenceEntity);
            }
            ProcessAIConflictDrawDialogue();
        }
    }

	/// <summary>
	/// Plays the conflict animation after the outcome is already on the board. destroyedCount is a
	/// running total: each attacker receives the number of destroyed entities up to and including
	/// itself, and the defender receives the total. Post-conflict animations play only when no
	/// stacked tiles remain or there was a single attacker.
	/// </summary>
	private IEnumerator AnimateConflict(List<BoardEntity> attackingBoardEntities, BoardEntityRender defensiveBoardEntityRender)
    {
		Debug.Log ("[" + Time.realtimeSinceStartup + "] AnimateConflict");
         int destroyedCount = 0;
         foreach (var attackingBoardEntity in attackingBoardEntities)
         {
             if (attackingBoardEntity.state == BoardEntity.State.DESTROYED)
             {
                 destroyedCount++;
             }
             GameRender.instance.GetBoardEntityRenderByEntity(attackingBoardEntity).AnimateConflict(destroyedCount);
         }

         if (defensiveBoardEntityRender.boardEntity.state == BoardEntity.State.DESTROYED)
         {
             destroyedCount++;
         }
         defensiveBoardEntityRender.AnimateConflict(destroyedCount);

        while (defensiveBoardEntityRender.isAnimating) 
            yield return null ;

        //only play the post-conflict animations once no conflicts are left, or for a single attacker
        var unresolvedConflictPositions = GetUnresolvedConflicts ();
        
        if (unresolvedConflictPositions.Count == 0 || attackingBoardEntities.Count < 2)
        {
            foreach (var attackingBoardEntity in attackingBoardEntities)
            {
                GameRender.instance.GetBoardEntityRenderByEntity(attackingBoardEntity).AnimatePostConflict();
            }

            while (GameRender.instance.GetBoardEntityRenderByEntity(attackingBoardEntities[0]).isAnimating)
                yield return null ;

            defensiveBoardEntityRender.AnimatePostConflict();
            while (defensiveBoardEntityRender.isAnimating)
                yield return null ;
         
        }
    }
    #endregion 

    /// <summary>
    /// In AI games, a lost non-command-ship entity picks a dialogue line; the line types are named
    /// from the AI's side, so a local loss triggers ConflictWon.
    /// </summary>
    private void ProcessAIConflictDialogue(BoardEntity defeatedBoardEntity)
    {
        if (settings.type == Type.AI && defeatedBoardEntity.type != BoardEntity.Type.COMMAND_SHIP)
        {
            if (defeatedBoardEntity.owner.IsMe()) {
                AILogic.TriggerDialogue(Lexicon.CharacterTextType.ConflictWon, true);
            }else {
                AILogic.TriggerDialogue(Lexicon.CharacterTextType.ConflictLost, true);
            }
        }
    }

    private void ProcessAIConflictDrawDialogue()
    {
        if (settings.type == Type.AI) {
            AILogic.TriggerDialogue(Lexicon.CharacterTextType.ConflictDrawn, true);
        }
    }

	/// <summary>
	/// Single-attacker form of the overload below.
	/// </summary>
	private void DestroyEntity(BoardEntity boardEntity, BoardEntity attackingEntity)
	{
		DestroyEntity (boardEntity, new List<BoardEntity> (){attackingEntity}) ;
	}

	private void DestroyEntity(BoardEntity boardEntity, List<BoardEntity> attackingEntities)
	{
		// Any destruction restarts the stalemate count; -1 becomes 0 at the next increment in
		// CompleteTurn.
		tieTurnCount = -1 ;
		lastAttackCapturePlayerId = boardEntity.owner.GetOpponent().id ;

        // Achievements count only entities that don't belong to the local player; a command ship
        // counts for WIN_FIGHTER when any attacker is a fighter, and for WIN_DOOMSTAR otherwise
        // when a Doomstar took part.
        if (boardEntity.type == BoardEntity.Type.DOOMSTAR && boardEntity.owner != Player.me )
        {
            DoomstarAchievements.RecordAchievement(AchievementID.DESTROY_DOOMSTAR);
        }else
            if (boardEntity.IsMinefield() && boardEntity.owner != Player.me )
        {
            DoomstarAchievements.RecordAchievement(AchievementID.DESTROY_MINEFIELD);
        }

        if (boardEntity.type == BoardEntity.Type.COMMAND_SHIP && boardEntity.owner != Player.me )
        {
            if (attackingEntities.Exists(_ent => _ent.IsFighter()) )
            {
                DoomstarAchievements.RecordAchievement(AchievementID.WIN_FIGHTER);
            }else if (attackingEntities.Exists(_ent => _ent.type ==  BoardEntity.Type.DOOMSTAR) )
            {
                DoomstarAchievements.RecordAchievement(AchievementID.WIN_DOOMSTAR);
            }
        }

        //process command ship special mechanic
        if (settings.type == Type.AI && boardEntity.owner == AILogic.aiOpponent)
        {
            // The AI is told when it loses an entity.
            AILogic.OnEntityCaptured();
        }

        // The owner records the entity before it is destroyed and before listeners are notified.
        boardEntity.owner.SetLastAffectedBoardEntity(boardEntity);
		boardEntity.Destroy();
        if (onEntitiesDestroyed != null)
            onEntitiesDestroyed(boardEntity.owner, board.GetBoardEntitiesByPlayer(boardEntity.owner), new List<BoardEntity>() { boardEntity });
    }

    /// <summary>
    /// AI games with a scenarioId of 0 or above get the shorter limit; every other game,
    /// multiplayer included, uses 14.
    /// </summary>
    private int GetTieTurnLimit()
    {
        int tieTurnLimit = TIE_TURN_LIMIT_AI;
        if (settings.type == Type.AI && settings.scenarioId > -1)
        {
            tieTurnLimit = TIE_TURN_LIMIT_CAMPAIGN;
        }
        return tieTurnLimit;
    }
	
	/// <summary>
	/// Can go above the limit after a capture: for example, with a limit of 14 and tieTurnCount at
	/// -1, it returns 15.
	/// </summary>
	public int GetPlayersTurnsLeftUntilAutoDefeat()
	{
		return GetTieTurnLimit() - tieTurnCount;
	}

    #region REPLAY TURN
    /// <summary>
    /// Waits for any running replay, then shows a stored turn. currentTurn is set to the move so
    /// that ReplayLastMove and the cache see a turn in progress. The board is swapped for the
    /// turn's starting snapshot, the turn is animated, and then the live board is put back and
    /// currentTurn cleared.
    /// </summary>
    private IEnumerator ReplayMove(FullTurn move)
    {
        while (isReplayingMove)
        {
            yield return null;
        }

        isReplayingMove = true;
        currentTurn = move;

        // The live board is exported first because the replay applies the moves to the board
        // itself.
        string currentBoardState = board.ExportBoard();
        board.ImportBoard(new JSONWrapper(move.boardData));
        GameRender.instance.UpdateAllEntities();

        yield return GameRender.instance.StartCoroutine(ProcessTurn(move, true));

        // Restores the exact board from before the replay, discarding everything the replay
        // changed.
        board.ImportBoard(new JSONWrapper(currentBoardState));
        currentTurn = null;

        isReplayingMove = false;
    }

    /// <summary>
    /// Only replays when a finished turn exists and no turn is being built; replaying while
    /// currentTurn is set would swap the board mid-turn.
    /// </summary>
    public void ReplayLastMove()
    {
        if (previousTurn != null && currentTurn == null)
        {
            GameRender.instance.StartCoroutine(ReplayMove(previousTurn));
        }
    }
    #endregion


    #region SAVE LOAD

    /// <summary>
    /// Stores the full game JSON under "savedGame_" plus the slot number; CompleteTurn always uses
    /// slot 0.
    /// </summary>
    public void SaveGame(int slot = 0)
    {
        PlayerPrefs.SetString("savedGame_" + slot, ConvertToJSON());
    }
    #endregion


    #region GM FUNCTIONS
    /// <summary>
    /// Forces every opponent entity to be revealed or hidden, bypassing the normal reveal rules,
    /// and refreshes each render.
    /// </summary>
    public void ToggleEnemyVisibility(bool isReveal)
	{
		var boardEntities = board.GetBoardEntitiesByPlayer(Player.me.GetOpponent());
		foreach (var boardEntity in boardEntities)
		{
            if (isReveal)
            {
                boardEntity.CheatReveal();
            }
            else
            {
                boardEntity.CheatHide();
            }

			GameRender.instance.GetBoardEntityRenderByEntity(boardEntity).UpdateVisibility();
		}
	}
    #endregion

	/// <summary>
	/// Forces the turn to end through CompleteTurn, whatever actions remain.
	/// </summary>
	public void ChangeTurn()
	{
		CompleteTurn () ;
	}



    #region JSON encode decode
    /// <summary>
    /// Merges a server copy into this Game without replacing the Player objects or the Board. Known
    /// players are refreshed in place, so Player.me and the cache keys stay valid; an unknown
    /// player takes the players[1] slot and gets a cache entry. tieTurnCount and
    /// lastAttackCapturePlayerId are left unchanged.
    /// </summary>
    public void UpdateFromJSON(JSONWrapper json)
	{
        settings = json.Get<GameSettings>("settings");

		State newState = json.GetEnum<State>("state", State.PLACEMENT);
		finishState = json.GetEnum<FinishState>("finishState", FinishState.NONE);
		var newPlayers = json.GetList<Player>("players");

		for (int i = 0; i < newPlayers.Count; i++) {
			var player = players.Find(_player => _player.id == newPlayers[i].id );
			if (player != null){
				player.PopulateFromJSON(new JSONWrapper(newPlayers[i].ConvertToJSON())) ;
			}else{
				// A player id the client doesn't know is taken to be the opponent who has just
				// joined, which is why players[1] is replaced.
				players[ 1 ] = newPlayers[i] ;
				if ( ! cachedValidBoardEntityActions.ContainsKey( players[ 1 ] ) ){
					cachedValidBoardEntityActions.Add(players[ 1 ], null);
				}
			}
		}

		// Run before the board import so that Player.me and the match password match the refreshed
		// players.
		PostInit();

		// The board is imported into the existing Board object, so other code holding that object
		// sees the new positions.
		board.ImportBoard(json.GetJson("board"));
		previousTurn = json.Get<FullTurn>("previousTurn");
		currentTurn = json.Get<FullTurn>("currentTurn");
		turnHistory = json.GetList<Turn>("turnHistory");
		currentTurnPlayerId = json.GetInt("currentTurnPlayerId", 0);
		winningPlayerId = json.GetInt("winningPlayerId", -1);
        multiplayerMatchId = json.GetInt("multiplayerMatchId", -1);

        PostPopulateFromJSON();
		// The state change is applied last, so onStateChanged listeners see the fully loaded
		// match.
		UpdateState(newState);
	}

	/// <summary>
	/// Replaces everything wholesale from saved JSON, including new Player and Board objects; state
	/// is set directly, without raising onStateChanged, and the valid-action cache is not rebuilt
	/// for the new players.
	/// </summary>
	public virtual void PopulateFromJSON(JSONWrapper json)
	{
		Debug.Log ("PopulateFromJSON - json:" + json)  ;
        settings = json.Get<GameSettings>("settings");
        Debug.Log ("---settings.width:" + settings.boardWidth)  ;
		state = json.GetEnum<State>("state", State.PLACEMENT);
		finishState = json.GetEnum<FinishState>("finishState", FinishState.NONE);
		players = json.GetList<Player>("players");
		board = json.Get<Board>("board");
		previousTurn = json.Get<FullTurn>("previousTurn");
		currentTurn = json.Get<FullTurn>("currentTurn");
		turnHistory = json.GetList<Turn>("turnHistory");
		currentTurnPlayerId = json.GetInt("currentTurnPlayerId", 0);
		winningPlayerId = json.GetInt("winningPlayerId", -1);
        multiplayerMatchId = json.GetInt("multiplayerMatchId", -1);
        tieTurnCount = json.GetInt("tieTurnCount", 0);
        lastAttackCapturePlayerId = json.GetInt("lastAttackCapturePlayerId", -1);
        PostPopulateFromJSON();
	}

	private void PostPopulateFromJSON()
	{
		board.PostPopulateFromJSON();
	}

    /// <summary>
    /// Writes every field that PopulateFromJSON reads, under the same keys; enums are stored by
    /// name, which is how GetEnum reads them back.
    /// </summary>
    public virtual string ConvertToJSON()
    {
        var json = new JSONWrapper();
        json.Put("settings", settings);
        json.Put("state", state.ToString());
        json.Put("finishState", finishState.ToString());
        json.Put<Player>("players", players);
        json.Put("board", board);
        json.Put("previousTurn", previousTurn);
        json.Put("currentTurn", currentTurn);
        json.Put<Turn>("turnHistory", turnHistory);
        json.Put("currentTurnPlayerId", currentTurnPlayerId);
        json.Put("winningPlayerId", winningPlayerId);
        json.Put("multiplayerMatchId", multiplayerMatchId) ;
        json.Put("tieTurnCount", tieTurnCount);
        json.Put("lastAttackCapturePlayerId", lastAttackCapturePlayerId);
        return json.ConvertToJSON();
    }
    #endregion JSON encode decode
}
