/*
 * Holds the current Game and wires it to rendering, UI, camera and audio. CreateGame, JoinGame and
 * the coroutine behind LoadGame each tear down any running game and build a new Game. Each fills
 * the players, calls the Game's lifecycle hooks in a fixed order and ends in SetupGame. The Return
 * methods delete the "savedGame" pref, tear down the game and open a menu window. EnterGame
 * fetches a match from the server and passes it to LoadGame.
 */
using BestHTTP;
using MiroRix.UI;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start rather than Awake, so it is null for any code that reads it before this
    /// component's Start has run.
    /// </summary>
    public static SceneManager instance
    {
        get;
        private set;
    }

    public CustomNetworkManager networkManager;
    public CameraManager cameraManager;
    public GameUIManager gameUIManager;
    public OverlayUIManager overlayUIManager;
    public RenderTextureShip renderTextureShip;

    public Game game;
    public GameRender gameRender;

    private ServerResponse storedServerResponse;

    private void Start()
    {
        instance = this;
        Application.targetFrameRate = 60;
        var logReporter = ResourceSingleton<LogReporter>.Instance;
        ResourceSingleton<SlackPoster>.Instance.isActive = true;
        ResourceSingleton<SlackPoster>.Instance.SetGetUserInfo(() => {
            return (DoomstarUser.me.IsLoggedIn() ? DoomstarUser.me.name : "Unregistered user") + " (" + Application.platform + ") v" + ResourceSingleton<DoomstarSettings>.Instance.version;
        });

        WindowManager.instance.OpenWindow<SplashWindow>();

        LocalizationManager.CurrentLanguage = "en";
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void CreateGame(GameSettings gameSettings)
    {
        // Clears the old game's UI, render and AI data before the new game is built.
        DestroyGame();

        game = new Game();

        var players = new List<Player> { new Player(), new Player() };
    
        switch (gameSettings.type)
        {               
            case Game.Type.AI:
                players[0].Init(DoomstarUser.me, Player.Type.Human, 0, "You", null);
                players[1].Init(null, Player.Type.AI, 1, gameSettings.ai.character.GetName(), gameSettings.ai);
                break;

            case Game.Type.MULTIPLAYER:
                players[0].Init(DoomstarUser.me, Player.Type.Human, 0, DoomstarUser.me.name);
                //other player is open, hasnt joined yet
                players[1].Init(null, Player.Type.Human, -1, string.Empty);
                break;

            default:
                break;
        }

        game.Init(gameSettings, players);
        game.OnCreate();
        game.PostInit();

        SetupGame();
    }

    public void JoinGame(JSONWrapper json)
    {
        DestroyGame();

        game = new Game();
        game.PopulateFromJSON(json);

        // The joining local user takes seat 1 with id 1, and OnPlayerJoin runs before PostInit and
        // OnLoad.
        game.players[1].Init(DoomstarUser.me, Player.Type.Human, 1, DoomstarUser.me.name);
        game.OnPlayerJoin();

        game.PostInit();
        game.OnLoad();

        SetupGame();
    }

    public void LoadGame(JSONWrapper json)
    {
        StartCoroutine(CoLoadGame(json));
    }

    private IEnumerator CoLoadGame(JSONWrapper json)
    {
        WindowManager.instance.CloseAllWindows();

        // Waits one frame at a time until the window manager reports no open windows, and only
        // then rebuilds the game.
        while (WindowManager.instance.GetCurrentWindows().Count > 0)
        {
            yield return null;
        }

        DestroyGame();

        game = new Game();
        game.PopulateFromJSON(json);

        //if this was a match we joined but didn't claim as yet
        if (game.players[1].id < 0 && game.players[0].doomstarUser.id != DoomstarUser.me.id)
        {
            // A negative id marks seat 1 as unclaimed. The local user takes it only when seat 0
            // belongs to someone else, with the same steps as JoinGame.
            game.players[1].Init(DoomstarUser.me, Player.Type.Human, 1, DoomstarUser.me.name);
            game.OnPlayerJoin();
        }

        game.PostInit();
        game.OnLoad();

        SetupGame();
    }

    private void SetupGame()
    {
        AudioManager.instance.UpdateMainSoundtrack(game.settings.ai != null ? AudioManager.Mode.AIGame : AudioManager.Mode.MultiplayerGame, game.settings.ai != null ? game.settings.ai.character : AI.Character.Admiral);

        gameRender.Init(game);
        gameUIManager.Init(game);

        // x is the board's centre column. z is -(length/2 + 0.5) for seat 0 and -(length/2 - 2)
        // for seat 1. With width 8 and length 10 that gives x = 3.5 and z = -5.5 or -3, each times
        // BOARD_SIZE_FACTOR.
        var anchorPos = new Vector3((game.board.width/2f - 0.5f) * GameRender.BOARD_SIZE_FACTOR, 0, -(game.board.length / 2f + (Player.me.id == 0 ? 0.5f : -2f)) * GameRender.BOARD_SIZE_FACTOR);
        cameraManager.InitCamPosition(game.state, anchorPos, Player.me.id, game.board.width, game.board.length);
    }

    private void DestroyGame()
    {
        // Does nothing when no game exists; otherwise the Game is destroyed before AI state, game
        // UI and render are cleared.
        if (game != null)
        {
            game.Destroy();
            game = null;

            AILogic.Clear();
            gameUIManager.Uninit();
            gameRender.Clear();
        }
    }

    public bool IsInGame()
    {
        return game != null;
    }

    public void ReturnToMainMenu()
    {
        PlayerPrefs.DeleteKey("savedGame");
        DestroyGame();
        WindowManager.instance.OpenWindow<MainMenuWindow>();
    }

    public void ReturnToMultiplayerMenu()
    {
        PlayerPrefs.DeleteKey("savedGame");
        DestroyGame();
        WindowManager.instance.OpenWindow<MultiplayerMenuWindow>();
    }

    public void ReturnToCampaignMenu()
    {
        PlayerPrefs.DeleteKey("savedGame");
        DestroyGame();
        WindowManager.instance.OpenWindow<SinglePlayerMenuWindow>();
    }

    public void ReturnToSkirmishMenu()
    {
        PlayerPrefs.DeleteKey("savedGame");
        DestroyGame();
        WindowManager.instance.OpenWindow<SkirmishMenuWindow>();
    }

    public void ReplayGame()
    {
        // game.settings is evaluated as the argument before CreateGame's DestroyGame sets game to
        // null, so the settings survive the rebuild. A current game is required.
        CreateGame(game.settings);
    }

    private void Update()
    {
        gameRender.CustomUpdate();
    }

    public void OpenOfflineWindow()
    {
        AlertWindowParams wparam = new AlertWindowParams();
        wparam.title = "OFFLINE";
        wparam.message = "Unable to connect to the network. Please check your connection or try again shortly.";
        WindowManager.instance.OpenWindowOverlay<AlertWindow>(wparam);
    }

    public void EnterGame(string steamSessionId)
    {
        // Asks for match id -1 along with the session id. The request is handed to the loading
        // window unsent, and ProcessEnterGame runs as its close function.
        var req = ServerManager.LoadGame(-1, steamSessionId, (serverResponse) => { storedServerResponse = serverResponse; });
        var wparam = new MiniLoadingWindowParams();
        wparam.httpRequest = req;
        wparam.closeFunc = ProcessEnterGame;

        WindowManager.instance.OpenWindowOverlay<MiniLoadingWindow>(wparam);
    }

    private void ProcessEnterGame()
    {
        // This relies on the response callback having set storedServerResponse before the window
        // closes. On success the "data" object is loaded; on failure an alert shows the server's
        // message and opens the main menu when it is dismissed.
        if (storedServerResponse.isSuccess)
        {
            LoadGame(storedServerResponse.json.GetJson("data"));
        }
        else
        {
            AlertWindowParams wparam = new AlertWindowParams();
            wparam.title = "LOAD ERROR";
            wparam.message = storedServerResponse.message;
            wparam.closeFunc = () => { WindowManager.instance.OpenWindow<MainMenuWindow>(); };
            WindowManager.instance.OpenWindowOverlay<AlertWindow>(wparam);
        }
    }
}
