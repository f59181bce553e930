/*
 * Lists only the user's my-turn games and lets the player load one. The list is drawn on open and
 * redrawn on every DoomstarUser match update while enabled; rows are borrowed from
 * AssetsManager.existingGameRows and released on destroy. Loading a game stores the response in
 * the request callback, runs the request in a MiniLoadingWindow, and then ProcessEnterGame either
 * defers the scene load until this window closes or shows an alert.
 */
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using MiroRix.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MyMultiplayerGamesWindow : DoomstarWindow
{

	public Button backBtn;

	[Header("Existing Games")]
	public Transform existingGameRowHolder;
	public TMPro.TMP_Text emptyLbl;

	private ServerResponse storedServerResponse;

	private List<ExistingGameRow> currentGameRows = new List<ExistingGameRow>();

	protected override void Enable()
	{
		base.Enable();

		backBtn.onClick.AddListener(DoBack);

		DoomstarUser.onMultiplayerMatchesUpdated += Me_onMultiplayerMatchesUpdated;
	}

	protected override void Disable()
	{
		base.Disable();

		backBtn.onClick.RemoveListener(DoBack);

		DoomstarUser.onMultiplayerMatchesUpdated -= Me_onMultiplayerMatchesUpdated;
	}

	private void DoBack()
	{
		CloseSelf();
	}

	private void Me_onMultiplayerMatchesUpdated(List<MultiplayerGameInfo> matches, List<MultiplayerGameInfo> updatedGames)
	{
		DrawExistingGames();
	}

	private void DrawExistingGames()
	{
		Debug.Log("DrawExistingGames");
		List<MultiplayerGameInfo> myTurnGames = DoomstarUser.me.GetGames(MultiplayerGameInfo.ExistingGameMode.MyTurn);

		AssetsManager.instance.ResetExistingGameRows();

		// There is no 100-row cap here: each my-turn game takes the row at the same index, so
		// AssetsManager.existingGameRows must hold at least count rows.
		int count = myTurnGames.Count;
		emptyLbl.gameObject.SetActive(count == 0);

		for (int i = 0; i < count; i++)
		{
			MultiplayerGameInfo multiplayerGameInfo = myTurnGames[i];
			ExistingGameRow existingGameRow = AssetsManager.instance.existingGameRows[i];
			existingGameRow.transform.SetParent(existingGameRowHolder);
			existingGameRow.transform.localScale = Vector3.one;
			existingGameRow.Init(multiplayerGameInfo);
			existingGameRow.onClick += EnterGame;
		}
	}

	private void EnterGame(MultiplayerGameInfo multiplayerGameInfo)
	{
		HTTPRequest req = ServerManager.LoadGame(multiplayerGameInfo.id, string.Empty, delegate (ServerResponse serverResponse)
		{
			storedServerResponse = serverResponse;
		});

		WindowManager.instance.OpenWindowOverlay<MiniLoadingWindow>(new MiniLoadingWindowParams
		{
			httpRequest = req,

			closeFunc = ProcessEnterGame
		});
	}

	/// <summary>
	/// Reads the response stored by EnterGame's callback; on failure the alert opens over this
	/// window, which stays open.
	/// </summary>
	private void ProcessEnterGame()
	{
		if (storedServerResponse.isSuccess)
		{
			SetCloseFunc(delegate ()
			{
				SceneManager.instance.LoadGame(storedServerResponse.json.GetJson("data"));
			});
			CloseSelf();
			return;
		}

		WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams()
		{
			title = "LOAD ERROR",
			message = storedServerResponse.message
		});
	}

	/// <summary>
	/// Releases the shared rows before the window is destroyed.
	/// </summary>
	public override void FinaliseDestroy()
	{
		AssetsManager.instance.ResetExistingGameRows();
		base.FinaliseDestroy();
	}

	protected override IEnumerator ProcessOpen(WindowParams parameters)
	{
		DrawExistingGames();
		return base.ProcessOpen(parameters);
	}
}
