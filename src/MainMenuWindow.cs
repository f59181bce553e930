/// <summary>
/// Main menu routing to single player, skirmish, multiplayer, options and quit. Each open resets
/// the multiplayer settings, refreshes the new-moves badge, sets the soundtrack, starts server
/// polling and shows the update popup if one is flagged. A quick-match path asks for a multiplayer
/// type, then fetches open games behind a loading overlay. It joins the newest game not hosted by
/// this user, or else closes to create a game. gameSettings is shared along that path, and
/// storedServerResponse is written by the fetch callback and read by ProcessFindGame.
/// </summary>
public class MainMenuWindow : DoomstarWindow
{
    /// <summary>
    /// Counts completed opens across all instances. It stays zero until the first ProcessOpen,
    /// which is what gives the first menu its longer opening animation.
    /// </summary>
    static int openCount = 0;

    public UnityEngine.UI.Button singlePlayerBtn;
    public UnityEngine.UI.Button skirmishBtn;
    public UnityEngine.UI.Button multiplayerBtn;
    public UnityEngine.UI.Button optionsBtn;
    public UnityEngine.UI.Button quitGameBtn;

    public UnityEngine.GameObject updatePop;

    public UnityEngine.GameObject newMovesInfo;
    public TMPro.TMP_Text newMovesLabel;
    public GameSettings gameSettings;
    private ServerResponse storedServerResponse;

    protected override void Awake()
    {
        if(openCount == 0)
        {
            // The 1.2-second animation applies only before the first open; ProcessOpen restores
            // the default length for later opens.
            animationLength = 1.2f;
        }
        base.Awake();
    }

    protected override void Enable()
    {
        base.Enable();
        singlePlayerBtn.onClick.AddListener(DoSinglePlayer);
        skirmishBtn.onClick.AddListener(DoSkirmish);
        multiplayerBtn.onClick.AddListener(DoMultiplayer);
        optionsBtn.onClick.AddListener(DoOptions);
        quitGameBtn.onClick.AddListener(DoQuitGame);
        DoomstarUser.onMultiplayerMatchesUpdated += Me_onMultiplayerMatchesUpdated;
    }

    private void Me_onMultiplayerMatchesUpdated(System.Collections.Generic.List<MultiplayerGameInfo> matches, System.Collections.Generic.List<MultiplayerGameInfo> updatedGames)
    {
        RefreshMultiplayerGames();
    }

    protected override void Disable()
    {
        base.Disable();
        singlePlayerBtn.onClick.RemoveListener(DoSinglePlayer);
        skirmishBtn.onClick.RemoveListener(DoSkirmish);
        multiplayerBtn.onClick.RemoveListener(DoMultiplayer);
        optionsBtn.onClick.RemoveListener(DoOptions);
        quitGameBtn.onClick.RemoveListener(DoQuitGame);
        DoomstarUser.onMultiplayerMatchesUpdated -= Me_onMultiplayerMatchesUpdated; ;

    }

    private void DoSinglePlayer()
    {
        MiroRix.UI.WindowManager.instance.OpenWindow<SinglePlayerMenuWindow>();
    }

    private void DoSkirmish()
    {
        MiroRix.UI.WindowManager.instance.OpenWindow<SkirmishMenuWindow>();
    }

    private void DoMultiplayer()
    {
        // Offline users get the offline window. Online users go to the multiplayer menu if logged
        // in, otherwise to registration.
        if(DoomstarUser.me.isOnline)
        {
            if (DoomstarUser.me.IsLoggedIn())
            {
                MiroRix.UI.WindowManager.instance.OpenWindow<MultiplayerMenuWindow>();
            }
            else
            {
                MiroRix.UI.WindowManager.instance.OpenWindow<MultiplayerRegisterWindow>();
            }
        }
        else
        {
            SceneManager.instance.OpenOfflineWindow();
        }

    }

    private void OpenMultiplayerChoice()
    {
        // Reset so that InitiateMultiplayer proceeds unless the type window marks the shared
        // settings as cancelled.
        gameSettings.isCancelled = false;
        MiroRix.UI.WindowManager.instance.OpenWindowOverlay<MultiplayerTypeWindow>(new MultiplayerTypeWindowParams { gameSettings = gameSettings, closeFunc = InitiateMultiplayer });
    }


    private void InitiateMultiplayer()
    {
        if(gameSettings.isCancelled)
        {
            return;
        }

        BestHTTP.HTTPRequest httpRequest = ServerManager.FetchAllOpenGames((ServerResponse serverResponse) =>
        {
            storedServerResponse = serverResponse;
        });

        MiroRix.UI.WindowManager.instance.OpenWindowOverlay<MiniLoadingWindow>(new MiniLoadingWindowParams
        {
            httpRequest = httpRequest,
            closeFunc = new System.Action(() =>
            {
                ProcessFindGame();
            })
        });
    }

    private void ProcessFindGame()
    {
        if (storedServerResponse.isSuccess)
        {
            System.Collections.Generic.List<MultiplayerGameInfo> multiplayerGames = storedServerResponse.json.GetList<MultiplayerGameInfo>("matches");

            MultiplayerGameInfo bestGame = null;
            // Scans from the end of the list and stops at the first game not hosted by this user.
            // With hosts [me, 7, me], it skips index 2 and picks index 1.
            for (int i = multiplayerGames.Count - 1; i >= 0 && bestGame == null; i--)
            {
                MultiplayerGameInfo game = multiplayerGames[i];
                if (game.player1Id != DoomstarUser.me.id)
                {
                    bestGame = game;
                }
            }
        
            if (bestGame != null)
            {
                JoinGame(bestGame.id);
            }
            else
            {
                // When no joinable game exists, creation is deferred to the close callback, so the
                // new game starts once this menu closes.
                SetCloseFunc(CreateGame);
                CloseSelf();
            }
        }
        else
        {
            MiroRix.UI.WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams { title = "SERVER ERROR", message = storedServerResponse.message });
        }
    }


    private void JoinGame(int gameId)
    {
        // Unlike the fetch, the join request is sent directly with no loading overlay, and its
        // result is handled inside the callback.
        BestHTTP.HTTPRequest httpRequest = ServerManager.JoinGame(DoomstarUser.me.id, gameId, (ServerResponse serverResponse) =>
        {
            if (serverResponse.isSuccess)
            {
                SetCloseFunc(() =>
                {
                    SceneManager.instance.JoinGame(serverResponse.json.GetJson("data"));
                });
                CloseSelf();
            }
            else
            {
                UnityEngine.Debug.Log(serverResponse.json);
                MiroRix.UI.WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams { title = "JOIN ERROR", message = serverResponse.message });
            }
        });

        httpRequest.Send();
    }

    private void CreateGame()
    {
        SceneManager.instance.CreateGame(gameSettings);
    }

    public void ClickUpdate()
    {
        UnityEngine.Application.OpenURL("https://studio.example/doomstar/community");
        // Opens an external page and then hides the popup, which also clears the update flag.
        ClickHideUpdate();
    }

    public void ClickHideUpdate()
    {
        // Clearing the flag keeps the popup hidden on later opens, since ProcessOpen reads it.
        ResourceSingleton<DoomstarSettings>.Instance.isUpdateAvailable = false;
        updatePop.SetActive(false);
    }

    private void DoOptions()
    {
        MiroRix.UI.WindowManager.instance.OpenWindow<OptionsWindow>();
    }

    private void DoQuitGame()
    {
        UnityEngine.Application.Quit();
    }

    private void RefreshMultiplayerGames()
    {
        newMovesInfo.SetActive(false);

        if (DoomstarUser.me.IsLoggedIn())
        {
            // Counts active matches on this user's turn. The badge stays hidden when there are
            // none or when the user is not logged in.
            int numMatches = DoomstarUser.me.multiplayerGames.FindAll(_game => _game.turnId == DoomstarUser.me.id && _game.status == MultiplayerGameInfo.Status.Active ).Count;
            if(numMatches > 0)
            {
                newMovesInfo.SetActive(true);
                newMovesLabel.text = numMatches.ToString();
            }
        }
    }


    protected override System.Collections.IEnumerator ProcessOpen(MiroRix.UI.WindowParams parameters)
    {
        // Builds a fresh settings object on each open, so a cancelled or altered choice from a
        // previous visit does not carry over.
        gameSettings = new GameSettings { type = Game.Type.MULTIPLAYER, mode = Game.Mode.INTRO };
        RefreshMultiplayerGames();
        AudioManager.instance.UpdateMainSoundtrack(AudioManager.Mode.MainMenu, AI.Character.Admiral);

        ServerManager.instance.StartPolling();

        updatePop.SetActive(ResourceSingleton<DoomstarSettings>.Instance.isUpdateAvailable);

        animationLength = DEFAULT_ANIM_LENGTH;

        openCount++;

        return base.ProcessOpen(parameters);
    }
}
