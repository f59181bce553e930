/*
 * Multiplayer lobby that lists the user's games under three tabs (my turn, their turn, completed)
 * and offers quick match, creating or joining a private game, log out and back. Button listeners
 * and the DoomstarUser match-update event are attached in Enable and removed in Disable, and each
 * match update redraws the list. Quick match and entering a game share one pattern: the request
 * callback stores its ServerResponse in storedServerResponse, a MiniLoadingWindow overlay runs the
 * request, and its closeFunc reads that stored response. JoinGame instead sends its own request
 * and acts inside the callback. Actions that start a game register the scene change with
 * SetCloseFunc and then call CloseSelf.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using I2.Loc;
using MiroRix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MultiplayerMenuWindow : DoomstarWindow
{

	public Button backBtn;

	public TMP_Text myTurnLbl;
	public TMP_Text theirTurnLbl;
	public TMP_Text completedLbl;

	[Header("Existing Games")]
	public MultiplayerTab myTurnTab;
	public MultiplayerTab theirTurnTab;
	public MultiplayerTab completedTab;
	public ExistingGameRow existingGamePrefab;
	public Transform existingGameRowHolder;
	public TMP_Text emptyGamesLbl;

	[Header("New Game")]
	public Button findGameBtn;
	public Button startPrivateGameBtn;
	public Button joinPrivateGameBtn;

	[Header("Profile")]
	public TMP_Text usernameLbl;
	public Button logOutBtn;

	/// <summary>
	/// Rows currently placed under existingGameRowHolder; cleared and refilled on every
	/// RefreshExistingGames call.
	/// </summary>
	private List<ExistingGameRow> existingGameRows = new List<ExistingGameRow>();

	/// <summary>
	/// Written by request callbacks and read later by ProcessFindGame or ProcessEnterGame; both
	/// share this field, so only the latest response is kept.
	/// </summary>
	private ServerResponse storedServerResponse;

	/// <summary>
	/// Which tab's games the list shows; set by the ClickTab handlers and read by
	/// RefreshExistingGames.
	/// </summary>
	private MultiplayerGameInfo.ExistingGameMode currentExistingGamesMode;

	protected override void Enable()
	{
		base.Enable();

		backBtn.onClick.AddListener(DoBack);

		findGameBtn.onClick.AddListener(DoFindGame);

		logOutBtn.onClick.AddListener(DoLogOut);

		startPrivateGameBtn.onClick.AddListener(DoCreatePrivateGame);
		joinPrivateGameBtn.onClick.AddListener(DoJoinGame);

		DoomstarUser.onMultiplayerMatchesUpdated += Me_onMultiplayerMatchesUpdated;
	}



	protected override void Disable()
	{
		base.Disable();

		backBtn.onClick.RemoveListener(DoBack);

		findGameBtn.onClick.RemoveListener(DoFindGame);

		logOutBtn.onClick.RemoveListener(DoLogOut);

		startPrivateGameBtn.onClick.RemoveListener(DoCreatePrivateGame);
		joinPrivateGameBtn.onClick.RemoveListener(DoJoinGame);

		DoomstarUser.onMultiplayerMatchesUpdated -= Me_onMultiplayerMatchesUpdated;
	}

	/// <summary>
	/// Each tab handler only switches the mode and redraws, which also updates every tab's selected
	/// state and count.
	/// </summary>
	public void ClickTabYourTurn()
	{
		currentExistingGamesMode = MultiplayerGameInfo.ExistingGameMode.MyTurn;
		RefreshExistingGames();
	}

	public void ClickTabTheirTurn()
	{
		currentExistingGamesMode = MultiplayerGameInfo.ExistingGameMode.TheirTurn;
		RefreshExistingGames();
	}

	public void ClickTabCompleted()
	{
		currentExistingGamesMode = MultiplayerGameInfo.ExistingGameMode.Completed;
		RefreshExistingGames();
	}

	private void DoBack()
	{
		WindowManager.instance.OpenWindow<MainMenuWindow>();
	}

	private void DoLogOut()
	{
		DoomstarUser.me.Logout();
		WindowManager.instance.OpenWindow<MainMenuWindow>();

	}

	/// <summary>
	/// The open-games request is built first and the local open-game count checked afterwards; the
	/// request only reaches the loading overlay when fewer than two games are open.
	/// </summary>
	private void DoFindGame()
	{
		HTTPRequest req = ServerManager.FetchAllOpenGames(delegate (ServerResponse serverResponse)
		{
			storedServerResponse = serverResponse;
		});

		// With two open games the alert opens and the method returns, so ProcessFindGame is never
		// reached; with one, the overlay opens and calls ProcessFindGame when it closes.
		if (DoomstarUser.me.GetOpenGames().Count >= 2)
		{
			WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams()
			{
				title = ScriptLocalization.OpenGamesAlertTitle,
				message = ScriptLocalization.OpenGamesAlertMessage
			});
			return;
		}

		WindowManager.instance.OpenWindowOverlay<MiniLoadingWindow>(new MiniLoadingWindowParams()
		{
			httpRequest = req,
			closeFunc = ProcessFindGame
		});
	}

	/// <summary>
	/// Reads the response stored by DoFindGame's callback, so it expects that callback to have run
	/// by the time the overlay calls this.
	/// </summary>
	private void ProcessFindGame()
	{
		if (storedServerResponse.isSuccess)
		{
			List<MultiplayerGameInfo> matches = storedServerResponse.json.GetList<MultiplayerGameInfo>("matches");
			MultiplayerGameInfo gameToJoin = null;
			// Scans from the end and keeps the first match not created by this user. Example: [A
			// other, B mine, C other] gives i=2, C is chosen, and the check at the top stops the
			// loop at i=1.
			for (int i = matches.Count - 1; i >= 0; i--)
			{
				if (gameToJoin != null)
				{
					break;
				}

				MultiplayerGameInfo match = matches[i];
				if (match.player1Id != DoomstarUser.me.id)
				{
					gameToJoin = match;
				}
			}

			// No joinable match: the window closes with CreateGame as its close function, so a new
			// multiplayer intro game is started instead.
			if (gameToJoin == null)
			{
				SetCloseFunc(CreateGame);
				CloseSelf();
				return;
			}

			JoinGame(gameToJoin.id);
			// JoinGame has only sent its request at this point, so this log line is posted whether
			// or not the join later succeeds.
			ResourceSingleton<SlackPoster>.Instance.PostToSlack("doomstar_log", "has joined a multiplayer game against" + gameToJoin.player1Name);
			return;
		}

		// On failure, dismissing the alert goes back to the main menu rather than returning to
		// this window.
		WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams()
		{
			title = "SERVER ERROR",
			message = storedServerResponse.message,
			closeFunc = delegate ()
			{
				WindowManager.instance.OpenWindow<MainMenuWindow>();
			}
		});
	}

	private void CreateGame()
	{
		GameSettings gameSettings = new GameSettings();
		gameSettings.type = Game.Type.MULTIPLAYER;
		gameSettings.mode = Game.Mode.INTRO;
		SceneManager.instance.CreateGame(gameSettings);
	}

	/// <summary>
	/// On success the scene join is deferred until this window closes and is given the response's
	/// data object; on failure the JSON is logged and an alert opens while this window stays open.
	/// </summary>
	private void JoinGame(int gameId)
	{
		HTTPRequest req = ServerManager.JoinGame(DoomstarUser.me.id, gameId, delegate (ServerResponse serverResponse)
		{
			if (serverResponse.isSuccess)
			{
				SetCloseFunc(delegate ()
				{
					SceneManager.instance.JoinGame(serverResponse.json.GetJson("data"));
				});
				CloseSelf();
				return;
			}

			Debug.Log(serverResponse.json);
			WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams()
			{
				title = "JOIN ERROR",
				message = serverResponse.message
			});
		});
		req.Send();
	}

	private void Me_onMultiplayerMatchesUpdated(List<MultiplayerGameInfo> matches, List<MultiplayerGameInfo> updatedGames)
	{
		RefreshExistingGames();
	}

	/// <summary>
	/// All three lists are fetched every time so every tab's count is current, whichever tab is
	/// selected.
	/// </summary>
	private void RefreshExistingGames()
	{
		List<MultiplayerGameInfo> myTurnGames = DoomstarUser.me.GetGames(MultiplayerGameInfo.ExistingGameMode.MyTurn);
		List<MultiplayerGameInfo> theirTurnGames = DoomstarUser.me.GetGames(MultiplayerGameInfo.ExistingGameMode.TheirTurn);
		List<MultiplayerGameInfo> completedGames = DoomstarUser.me.GetGames(MultiplayerGameInfo.ExistingGameMode.Completed);

		myTurnTab.UpdateSelected(currentExistingGamesMode == MultiplayerGameInfo.ExistingGameMode.MyTurn, myTurnGames.Count);
		theirTurnTab.UpdateSelected(currentExistingGamesMode == MultiplayerGameInfo.ExistingGameMode.TheirTurn, theirTurnGames.Count);
		completedTab.UpdateSelected(currentExistingGamesMode == MultiplayerGameInfo.ExistingGameMode.Completed, completedGames.Count);

		// Rows are reset and the local list cleared before rows are taken again, by index, from
		// AssetsManager.existingGameRows.
		AssetsManager.instance.ResetExistingGameRows();
		existingGameRows.Clear();

		List<MultiplayerGameInfo> shownGames = DoomstarUser.me.GetGames(currentExistingGamesMode);
		// At most 100 rows are shown: 130 games give 100 rows, and 0 games give no rows and show
		// the empty label.
		int rowCount = Mathf.Min(shownGames.Count, 100);
		emptyGamesLbl.gameObject.SetActive(rowCount == 0);

		for (int i = 0; i < rowCount; i++)
		{
			MultiplayerGameInfo multiplayerGameInfo = shownGames[i];
			// Row i is the i-th entry of the shared AssetsManager list, reparented under this
			// window's holder with unit scale, so that list must hold at least rowCount rows.
			ExistingGameRow existingGameRow = AssetsManager.instance.existingGameRows[i];
			existingGameRow.transform.SetParent(existingGameRowHolder);
			existingGameRow.transform.localScale = Vector3.one;
			existingGameRow.Init(multiplayerGameInfo);
			existingGameRow.onClick += EnterGame;
			existingGameRows.Add(existingGameRow);
		}
	}

	/// <summary>
	/// Same stored-response and loading-overlay pattern as quick match, with ProcessEnterGame as
	/// the continuation.
	/// </summary>
	private void EnterGame(MultiplayerGameInfo gameInfo)
	{
		HTTPRequest req = ServerManager.LoadGame(gameInfo.id, string.Empty, delegate (ServerResponse serverResponse)
		{
			storedServerResponse = serverResponse;
		});

		WindowManager.instance.OpenWindowOverlay<MiniLoadingWindow>(new MiniLoadingWindowParams
		{
			httpRequest = req,

			closeFunc  = ProcessEnterGame
		});
	}

	private void ProcessEnterGame()
	{
		if (storedServerResponse.isSuccess)
		{
			// The lambda reads storedServerResponse when the close function runs, not when it is
			// registered.
			SetCloseFunc(() => SceneManager.instance.LoadGame(storedServerResponse.json.GetJson("data")));
			CloseSelf();
			return;
		}

		WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams()
		{
			title = "LOAD ERROR",
			message = storedServerResponse.message
		});
	}

	private void DoJoinGame()
	{
		WindowManager.instance.OpenWindow<JoinMultiplayerGameWindow>();
	}

	private void DoCreatePrivateGame()
	{
		WindowManager.instance.OpenWindow<CreatePrivateGameWindow>();
	}

	/// <summary>
	/// Every open refreshes the username, registers for notifications and redraws the list; the
	/// logout button and username are hidden for Steam users.
	/// </summary>
	protected override IEnumerator ProcessOpen(WindowParams parameters)
	{
		usernameLbl.text = DoomstarUser.me.name;
		DoomstarUser.me.RegisterForNotifications();
		RefreshExistingGames();
		logOutBtn.gameObject.SetActive(!DoomstarUser.me.IsSteamUser());
		usernameLbl.gameObject.SetActive(!DoomstarUser.me.IsSteamUser());
		return base.ProcessOpen(parameters);
	}

	public override void FinaliseDestroy()
	{
		// Releases the shared rows before destruction, the same reset that precedes each redraw.
		AssetsManager.instance.ResetExistingGameRows();
		base.FinaliseDestroy();
	}
}
