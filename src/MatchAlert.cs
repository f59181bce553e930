using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiroRix.UI;
using TMPro;

public class MatchAlert : MonoBehaviour {

	public Button closeBtn;
	public Button goBtn;

	public TMP_Text messageLbl;

	MultiplayerGameInfo matchInfo;

	ServerResponse storedServerResponse;

	Coroutine fadeCo;

	private void Awake() {
		closeBtn.onClick.AddListener(CloseSelf);
		goBtn.onClick.AddListener(GoToMatch);
	}

	private void CloseSelf() {
		gameObject.SetActive(false);
	}

	private void GoToMatch() {
		gameObject.SetActive(false);

		// The response is stored by the callback and read in ProcessEnterGame when the loading
		// window closes. It must be set by then.
		BestHTTP.HTTPRequest httpRequest = ServerManager.LoadGame(matchInfo.id, string.Empty, (ServerResponse serverResponse) => {
			storedServerResponse = serverResponse;
		});

		WindowManager.instance.OpenWindowOverlay<MiniLoadingWindow>(new MiniLoadingWindowParams() {
			httpRequest = httpRequest,
			closeFunc = ProcessEnterGame,
		});
	}

	private void ProcessEnterGame() {
		if(storedServerResponse.isSuccess) {
			SceneManager.instance.LoadGame(storedServerResponse.json.GetJson("data"));
		} else {
			WindowManager.instance.OpenWindowOverlay<AlertWindow>(new AlertWindowParams() {
				title = "LOAD ERROR",
				message = storedServerResponse.message
			});
		}
	}

	public void Init(MultiplayerGameInfo matchInfo) {
		this.matchInfo = matchInfo;

		Refresh();

		AudioManager.instance.PlayOneShotById("UI_Notification");

		// Hide after fading time
		if(fadeCo != null) {
			// Runs on OverlayUIManager because a coroutine cannot start on an inactive object, and
			// deactivating this alert would stop its own coroutine. Stopping the old one restarts
			// the 5-second timer.
			OverlayUIManager.instance.StopCoroutine(fadeCo);
		}
		fadeCo = OverlayUIManager.instance.StartCoroutine(CoFade());
	}

	private IEnumerator CoFade() {
		yield return new WaitForSeconds(5);

		gameObject.SetActive(false);
	}

	private void Refresh() {
		// Ended shows game over. Any other status is reported as my turn.
		if(matchInfo.status == MultiplayerGameInfo.Status.Ended) {
			messageLbl.text = "Game over vs " + matchInfo.GetOpponentName();
		} else {
			messageLbl.text = "Your turn vs " + matchInfo.GetOpponentName();
		}
	}
}
