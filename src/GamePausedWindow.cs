/// <summary>
/// Pause menu for a match. On open it shows or hides each button based on the current game's type,
/// state and scenario and on the user's multiplayer games, and it keeps a badge counting matches
/// that wait on the user's move. Button handlers and the match-update handler are attached in
/// Enable and detached in Disable, so a disabled window holds no listeners. Restart and quit pass
/// their scene change to SetCloseFunc and then call CloseSelf, so the scene change is tied to this
/// window's close instead of running directly.
/// </summary>
public class GamePausedWindow : DoomstarWindow
{
    public UnityEngine.UI.Button closeBtn;
    public UnityEngine.UI.Button gamePasswordBtn;
    public UnityEngine.UI.Button myGamesBtn;
    public UnityEngine.UI.Button restartMissionBtn;
    public UnityEngine.UI.Button missionBriefingBtn;
    public UnityEngine.UI.Button helpBtn;
    public UnityEngine.UI.Button optionsBtn;
    public UnityEngine.UI.Button feedbackBtn;
    public UnityEngine.UI.Button quitGameBtn;

    public UnityEngine.GameObject newMovesInfo;
    public TMPro.TMP_Text newMovesLabel;

    protected override void Enable()
    {
        base.Enable();
        closeBtn.onClick.AddListener(DoClose);
        gamePasswordBtn.onClick.AddListener(DoGamePassword);
        myGamesBtn.onClick.AddListener(DoMyGames);
        restartMissionBtn.onClick.AddListener(DoRestartMission);
        missionBriefingBtn.onClick.AddListener(DoMissionBriefing);
        optionsBtn.onClick.AddListener(DoOptions);
        feedbackBtn.onClick.AddListener(DoFeedback);
        helpBtn.onClick.AddListener(DoHelp);
        quitGameBtn.onClick.AddListener(DoQuitGame);
        // Keeps the new-moves badge current while the menu is enabled. The matching unsubscribe in
        // Disable stops the static event from holding on to this window.
        DoomstarUser.onMultiplayerMatchesUpdated += Me_onMultiplayerMatchesUpdated;
    }

    protected override void Disable()
    {
        base.Disable();
        closeBtn.onClick.RemoveListener(DoClose);
        gamePasswordBtn.onClick.RemoveListener(DoGamePassword);
        myGamesBtn.onClick.RemoveListener(DoMyGames);
        restartMissionBtn.onClick.RemoveListener(DoRestartMission);
        missionBriefingBtn.onClick.RemoveListener(DoMissionBriefing);
        optionsBtn.onClick.RemoveListener(DoOptions);
        feedbackBtn.onClick.RemoveListener(DoFeedback);
        helpBtn.onClick.RemoveListener(DoHelp);
        quitGameBtn.onClick.RemoveListener(DoQuitGame);
        DoomstarUser.onMultiplayerMatchesUpdated -= Me_onMultiplayerMatchesUpdated;

    }

    private void Me_onMultiplayerMatchesUpdated(System.Collections.Generic.List<MultiplayerGameInfo> matches, System.Collections.Generic.List<MultiplayerGameInfo> updatedGames)
    {
        RefreshMultiplayerGames();
    }

    private void DoClose()
    {
        CloseSelf();
    }

    private void DoGamePassword()
    {
        // Passes the current match's password to the password window. The button that leads here
        // is only shown when that password is non-empty.
        MiroRix.UI.WindowManager.instance.OpenWindow<PrivateGamePasswordWindow>(new PrivateGamePasswordWindowParams { password = SceneManager.instance.game.multiplayerMatchPassword });
    }

	private void DoMyGames()
	{
		// Offline users get the offline window instead of the match list.
		if(DoomstarUser.me.isOnline)
		{
			MiroRix.UI.WindowManager.instance.OpenWindow<MyMultiplayerGamesWindow>();
		}
		else
		{
			SceneManager.instance.OpenOfflineWindow();
		}	
    }

    private void DoRestartMission()
    {
        // The replay is deferred to the close callback, so it starts only once this window's close
        // is under way.
        SetCloseFunc(() => {
            SceneManager.instance.ReplayGame();
        });
        CloseSelf();
    }

    private void DoMissionBriefing()
    {
        MiroRix.UI.WindowManager.instance.OpenWindow<ScenarioBriefWindow>(new ScenarioBriefWindowParams { scenario = Scenario.GetScenarioById(SceneManager.instance.game.settings.scenarioId) });
    }

    private void DoOptions()
    {
        MiroRix.UI.WindowManager.instance.OpenWindow<OptionsWindow>();
    }

    private void DoFeedback()
    {
        MiroRix.UI.WindowManager.instance.OpenWindow<FeedbackWindow>();
    }

    private void DoHelp()
    {

    }

    private void DoQuitGame()
    {
        SetCloseFunc(() => { 
            // Picks the return menu from the game type. Multiplayer goes to the multiplayer menu.
            // An AI game with a scenario id of 0 or more (say 3) goes to the campaign menu, and -1
            // goes to skirmish. Any other type only closes the window.
            if (SceneManager.instance.game.settings.type == Game.Type.MULTIPLAYER)
            {
                SceneManager.instance.ReturnToMultiplayerMenu();
            }
            else if (SceneManager.instance.game.settings.type == Game.Type.AI)
            {
                if(SceneManager.instance.game.settings.scenarioId > -1)
                {
                    SceneManager.instance.ReturnToCampaignMenu();
                }
                else
                {
                    SceneManager.instance.ReturnToSkirmishMenu();
                }
            }
        });
        CloseSelf();
    }

    private void RefreshMultiplayerGames()
    {
        // Hidden first, so the badge disappears when the count drops to zero or the user is not
        // logged in.
        newMovesInfo.SetActive(false);

        if (DoomstarUser.me.IsLoggedIn())
        {
            // Counts active matches whose turn belongs to this user. For example, two active
            // matches on the user's turn plus one finished match on the user's turn give a badge
            // of 2.
            int numMatches = DoomstarUser.me.multiplayerGames.FindAll(_game => _game.turnId == DoomstarUser.me.id && _game.status == MultiplayerGameInfo.Status.Active).Count;
            if (numMatches > 0)
            {
                newMovesInfo.SetActive(true);
                newMovesLabel.text = numMatches.ToString();
            }
        }
    }

    protected override System.Collections.IEnumerator ProcessOpen(MiroRix.UI.WindowParams parameters)
    {
        // Visibility rules: My Games needs at least one stored match, Restart needs an AI game,
        // Briefing needs a scenario id of 0 or more, and Password needs a game still waiting for
        // an opponent with a non-empty password.
        myGamesBtn.gameObject.SetActive(DoomstarUser.me.multiplayerGames.Count > 0);
        restartMissionBtn.gameObject.SetActive(SceneManager.instance.game.settings.type == Game.Type.AI);
        missionBriefingBtn.gameObject.SetActive(SceneManager.instance.game.settings.scenarioId >= 0);
        gamePasswordBtn.gameObject.SetActive(SceneManager.instance.game.state == Game.State.WAITING_FOR_OPPONENT_TO_JOIN && SceneManager.instance.game.multiplayerMatchPassword.Length > 0);
        RefreshMultiplayerGames();

        return base.ProcessOpen(parameters);
    }
}
